using LMSBankApi.DAL;
using Microsoft.CSharp.RuntimeBinder;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
/// <summary>
/// <module>OracleAccountLink Interface BAL Layer</module>
/// <desc>
/// This SL class contains all the AccountLink Interface Invoke methods 
/// to populate AccLink Files from AccountLink Tables
/// </desc>
/// <date>15-June-2016</date>
/// </summary>
namespace LMSBankApi.OracleServices
{
    public partial class AccountLinkOrclBAL
    {
        /// <summary>
        /// Writes sweep outcomes through the caller's connection and transaction, so nothing here
        /// commits or rolls back; the caller decides whether these updates persist.
        /// </summary>
        private void UpdateSweepTrackingBulkAfterTTUM(List<dynamic> lstFinacleSweep, OracleConnection sqlConnection, OracleTransaction sqlTransaction){
            {
                var stringData = new StringBuilder();
                int i = 0;
                // Each payload sent to the procedure is one rows element wrapping xmldata
                // children, one per sweep record.
                stringData.Append("<rows>");
                foreach (var rows in lstFinacleSweep){
                    // The sweep message is XML-escaped, other values are appended as their plain
                    // text form, and the element names must match what the stored procedure reads.
                    stringData.Append("<xmldata> <transactionId>" + rows.TransactionId + "</transactionId>" +
                                                "<batchId>" + rows.batchId + "</batchId>" +
                                                "<SWEEPMESSAGE>" + System.Security.SecurityElement.Escape(Convert.ToString(rows.SWEEPMESSAGE)) + "</SWEEPMESSAGE>" +
                                                "<POSTING_STATUS>" + rows.POSTING_STATUS + "</POSTING_STATUS>" +
                                                "<TRANSACTIONSTATUS>" + rows.TRANSACTIONSTATUS + "</TRANSACTIONSTATUS>" +
                                                "<BALANCETRANSFER>" + rows.txnAmount + "</BALANCETRANSFER>" +
                                                "<REFNO>" + rows.refNo + "</REFNO>" +
                                        "</xmldata>");
                    if (i % 1000 == 0 || i == lstFinacleSweep.Count){
                        stringData.Append("</rows>");

                        // A fresh command per flush keeps each call to a single CLOB parameter.
                        cmd = new OracleCommand();
                        cmd.Transaction = sqlTransaction;
                        cmd.Connection = sqlConnection;
                        // Clob lets the payload grow beyond the size limit of a varchar2
                        // parameter.
                        var xdoc = new OracleParameter("p_XMLData", OracleDbType.Clob);
                        xdoc.Value = stringData.ToString();
                        cmd.Parameters.Add(xdoc);
                        ClsOracleDataBase.GetDataTableTransaction("UpdateSweepTrackingBulkAfterTTUM", cmd, "");
                        // The buffer restarts with the opening tag so the next payload is again
                        // well formed.
                        stringData = new StringBuilder();
                        stringData.Append("<rows>");
                    }
                }
            }
        }
    }
}
