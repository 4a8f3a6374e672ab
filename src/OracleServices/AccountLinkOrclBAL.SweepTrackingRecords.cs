/*
 * Sends the SweepId of each account row as one XML CLOB to the Oracle call
 * DeleteSweepTrackingRecords through ClsOracleDataBase.GetDataTable.
 */
using LMSBankApi.DAL;
using System.Data;
using System.Text;

namespace LMSBankApi.OracleServices
{
    public partial class AccountLinkOrclBAL
    {
        private void DeleteSweepTrackingRecords(DataTable dtAccountlist)
        {
            // Replaces the shared cmd field, so only this parameter is sent with the call.
            cmd = new Oracle.ManagedDataAccess.Client.OracleCommand();

            cmd.Parameters.Add("p_SweepIdList", Oracle.ManagedDataAccess.Client.OracleDbType.Clob).Value = GetXmlPathForSweepId(dtAccountlist);
            var dt = ClsOracleDataBase.GetDataTable("DeleteSweepTrackingRecords", cmd, "AccountMaster");
        }

        private string GetXmlPathForSweepId(DataTable dtAccountlist)
        {
            StringBuilder strXmlDt = new StringBuilder();
            strXmlDt.Append("<rows>");

            // Each row needs a SweepId column; an empty table yields "<rows></rows>", and ids 5
            // and 7 give two SweepIdList elements in row order.
            foreach (DataRow dr in dtAccountlist.Rows)
            {
                strXmlDt.Append("<SweepIdList> <SweepId>" + dr["SweepId"].ToString() + "</SweepId></SweepIdList>");
            }

            strXmlDt.Append("</rows>");
            return strXmlDt.ToString();
        }

    }
}
