/*
 * Two Web API endpoints each run an Oracle stored procedure through ClsOracleDataBase.GetDataTable
 * and reshape the returned rows into lists of dynamic objects. Identifiers arrive AES-encrypted
 * and are decrypted with clsEncr before binding, and identifier columns in the results are
 * encrypted again before being returned. GetWorkOrderList filters work orders by type, scheme,
 * sub-scheme, user, ULB and child id, and GetSubSchemeList lists the sub-schemes of one scheme.
 * Both log numbered progress steps through CommanCls; on any exception they log it and rethrow.
 */
using LMSBankApi.DAL;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Http;

namespace LMSBankApi.Controllers
{
    public partial class PaymentsApiController : ApiController
    {
        #region MIVIVO Payements API

        /// <summary>
        /// This API was used in Created MIVIVO Bill Page 
        /// </summary>
        [HttpGet]
        [Route("GetWorkOrderList")]
        public IHttpActionResult GetWorkOrderList(string WorkOrderType, string SchemeId, string SubSchemeId, string userId, string ulbid, string childId)
        {             
            // The bare throw in the catch keeps the original stack trace, so the caller sees the
            // same failure after it has been logged.
            try
            {
                CommanCls.informationLog("PaymentsApiController", "GetWorkOrderList", "Get Work Order List", "Step 1");

                DataTable dtResults = default(DataTable);

                // One clsEncr instance both decrypts the query inputs and encrypts the WORKORDERID
                // values on the way out.
                clsEncr objClsEncr = new clsEncr();

                // Unless GetDataTable sets BindByName, ODP.NET binds parameters by position, so
                // the order of these Add calls must match the procedure's argument order.
                OracleCommand cmd = new OracleCommand();
                // The first four inputs are decrypted before binding, while ulbid and childId
                // below are bound exactly as received.
                cmd.Parameters.Add("v_WorkOrderType", OracleDbType.Varchar2).Value = objClsEncr.DecryptStringAES(WorkOrderType); 
                cmd.Parameters.Add("v_SchemeId", OracleDbType.Varchar2).Value = objClsEncr.DecryptStringAES(SchemeId);
                cmd.Parameters.Add("v_SubSchemeId", OracleDbType.Varchar2).Value = objClsEncr.DecryptStringAES(SubSchemeId);
                cmd.Parameters.Add("v_UserId", OracleDbType.Int64).Value = objClsEncr.DecryptStringAES(userId);
                cmd.Parameters.Add("v_UserULBID", OracleDbType.Int64).Value = ulbid;
                cmd.Parameters.Add("v_selectedChildId", OracleDbType.Int64).Value = childId;
                // The rows come back through this output ref cursor, which GetDataTable receives
                // along with the other parameters on cmd.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;

                CommanCls.informationLog("PaymentsApiController","GetWorkOrderList","SP GETWorkOrderList exe","Step 2");

                dtResults = ClsOracleDataBase.GetDataTable("GETWorkOrderList", cmd, "");
                List<dynamic> WorkorderList = new List<dynamic>();
                // Each row becomes an ExpandoObject, so the response carries these property names
                // as keys. Only WorkOrderId is encrypted; the other columns are sent as plain
                // strings.
                foreach (DataRow r in dtResults.Rows)
                {
                    dynamic WorkorederValues = new System.Dynamic.ExpandoObject();
                    WorkorederValues.WorkOrderId = objClsEncr.EncryptStringAES(r["WORKORDERID"].ToString());
                    WorkorederValues.WorkOrderNumber = r["WORKORDERNUMBER"].ToString();
                    WorkorederValues.Amount = r["AMOUNT"].ToString();
                    WorkorederValues.ULBName = r["ULBNAME"].ToString();
                    WorkorederValues.ISSHGAPPLICABLE = r["ISSHGAPPLICABLE"].ToString();
                    WorkorederValues.SHGReserve = r["SHGReserve"].ToString();
                    WorkorederValues.WoUtilized = r["WoUtilized"].ToString();
                    WorkorderList.Add(WorkorederValues);
                }

                CommanCls.informationLog("PaymentsApiController", "GetWorkOrderList", "Successfully retrive Work Order List", "Step 3 End");
                // When the procedure returns no rows, the loop adds nothing and an empty list is
                // returned with OK.
                return Ok(WorkorderList);
            }

            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetWorkOrderList", ex);
                throw;
            }
        }

        /// <summary>
        /// This Api was used in Sub Scheme ddl List
        /// </summary>
        [HttpPost]
        [Route("GetSubSchemeList")]
        public IHttpActionResult GetSubSchemeList(string sid)
        {
            try
            {
                CommanCls.informationLog("PaymentsApiController","GetSubSchemeList","Get Sub Scheme List","Step 1");


                DataTable dtResults = default(DataTable);

                clsEncr objClsEncr = new clsEncr();

                OracleCommand cmd = new OracleCommand();
                // A decrypted value that is not an integer makes Convert.ToInt32 throw
                // FormatException, which is logged and rethrown by the catch below.
                cmd.Parameters.Add("p_schemeId", OracleDbType.Int32).Value = Convert.ToInt32(objClsEncr.DecryptStringAES(sid));
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;

                CommanCls.informationLog("PaymentsApiController", "SP GETSUBSCHEMELIST Exe", "Get Sub Scheme List","Step 2");

                dtResults = ClsOracleDataBase.GetDataTable("GETSUBSCHEMELIST", cmd, "");
                List<dynamic> SubschemeList = new List<dynamic>();
                foreach (DataRow r in dtResults.Rows)
                {
                    dynamic SubScheme = new System.Dynamic.ExpandoObject();
                    // Both ids are encrypted with the same clsEncr, so a client can send
                    // subSchemeId back as GetWorkOrderList's SubSchemeId, where it is decrypted
                    // again.
                    SubScheme.schemeId = objClsEncr.EncryptStringAES(r["schemeid"].ToString());
                    SubScheme.subSchemeId = objClsEncr.EncryptStringAES(r["limitheadcomponentid"].ToString());
                    SubScheme.subSchemeName = r["headcomponent"].ToString();
                    SubschemeList.Add(SubScheme);
                }

                CommanCls.informationLog("PaymentsApiController", "GetSubSchemeList", "Successfully Retrieve Sub Scheme List", "Step 3 End");

                return Ok(SubschemeList);
            }

            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetSubSchemeList", ex);
                throw;
            }
        }
        #endregion
    }
}
