/*
 * Serves the authorized sweep charges API: it reads charge types, frequencies, review status and
 * audit names, and saves a sweep charge configuration. Most endpoints create a
 * SweepChargesMasterOrclBAL, return its result through Ok, and on failure log through
 * CommanCls.logerrors and rethrow. A save runs in a fixed order. Flat range rows are first turned
 * into XML on the model. For charge method "6", account-wise settings are sent in batches to the
 * insertForAccountWiseRange procedure. SaveSweepChargesDetails then runs and its "id~message"
 * reply is copied back. The account-wise read builds two account trees, an original one and an
 * edited one, from four Oracle procedures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using LMSBankApi.Models;
using LMSBankApi.OracleServices;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web;
using System.Data;
using LMSBankApi.Services;
using System.Data.SqlClient;
using LMSBankApi.DAL;
using Oracle.ManagedDataAccess.Client;
using System.Security;
using System.Security.Claims;
using System.Text;


namespace LMSBankApi.Controllers
{
    /// <summary>
    /// All routes sit under the api/SweepChsrgesMasterApi prefix, and the Authorize attribute
    /// rejects unauthenticated callers before any action runs. No field is declared, so no state
    /// carries over between requests; each action makes its own BAL or OracleCommand objects.
    /// </summary>
    [RoutePrefix("api/SweepChsrgesMasterApi")]
    [Authorize]
    public class SweepChsrgesMasterApiController : ApiController
    {
       
        /// <summary>
        /// Returns the charge type list from the BAL. Ok is reached only after the BAL call
        /// succeeds, because the catch block rethrows.
        /// </summary>
        [Route("GetChargeTypeData")]
        [HttpGet]
        public IHttpActionResult GetChargeTypeData()
        {
            // Starts as an empty list, but the BAL result replaces it before it is returned.
            List<SweepChargesModel> _chargesModel = new List<SweepChargesModel>();
            try
            {
                // A new BAL instance is made per request, as in every action here; nothing is
                // cached between calls.
                SweepChargesMasterOrclBAL _sweepCharges = new SweepChargesMasterOrclBAL();
                _chargesModel = _sweepCharges.GetChargeTypedata();
            }
            catch(Exception ex)
            {
                // The log call runs before the rethrow so the failure is recorded even though the
                // caller still gets the error.
                CommanCls.logerrors("SweepChsrgesMasterApiController", "GetChargeTypeData", ex);
                throw;
            }
            return Ok(_chargesModel);
        }


        /// <summary>
        /// Looks up one charge configuration. All four query values are passed unchanged to the
        /// BAL, which does the lookup and shapes the result.
        /// </summary>
        [Route("GetChargeTypeById")]
        [HttpGet]
        public IHttpActionResult GetChargeTypeById(string chargeTypeId, string customerId,int isPayments,int isInterest)
        {
            try
            {
                // This empty instance is overwritten by the BAL result on the next call.
                SweepChargesClass _chargesModel = new SweepChargesClass();
                SweepChargesMasterOrclBAL _sweepCharges = new SweepChargesMasterOrclBAL();
                _chargesModel = _sweepCharges.GetChargeTypeById(chargeTypeId,customerId,isPayments,isInterest);
                return Ok(_chargesModel);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChsrgesMasterApiController", "GetChargeTypeById", ex);
                throw;
            }
        }
        /// <summary>
        /// Saves one sweep charge configuration and echoes the same model back. When the save
        /// reports a positive id, SweepChargeId and Message on the model hold that id and text.
        /// ChargesMethod is compared as a string ("1" to "6"), and each value chooses which of the
        /// save branches below runs.
        /// </summary>
        [Route("fnSaveSweepCharges")]
        [HttpPost]
        public IHttpActionResult fnSaveSweepCharges(SweepChargesClass _sweepCharges)
        {
            // Any exception in the steps below, including those from the XML builders and the BAL
            // save, is logged and rethrown.
            try
            {
                // Declared but not read again in this method.
                string returnMsg = "";
                SweepChargesMasterOrclBAL _sweepChargeBal = new SweepChargesMasterOrclBAL();
                // Flat ranges are turned into XML only for method "2" with at least one row. The
                // XML goes in xmlFlatRange so the BAL receives the ranges as a single string.
                if (_sweepCharges.SweepCharges.ChargesMethod == "2" && _sweepCharges.sweepChargeLsts.Count() > 0)
                {
                    // For example, a single row 0 to 1000 with total 25 gives "<FlatRange><Rows>
                    // <FromRange>0</FromRange><ToRange>1000</ToRange><Total>25</Total></Rows></FlatRange>".
                    string chargeLst = GetXmlPath(_sweepCharges.sweepChargeLsts);
                    _sweepCharges.SweepCharges.xmlFlatRange = chargeLst;
                }
                // Any method other than "6" replaces the account-wise details with an empty list,
                // so per-account rows in the request are not passed on to the save.
                if(_sweepCharges.SweepCharges.ChargesMethod != "6")
                {
                    _sweepCharges.AccSweepChargesDetails = new List<AccSweepCharges>();
                }
                else
                {
                    // For method "6" the account-wise rows are written to Oracle here, before
                    // SaveSweepChargesDetails runs. They use the SweepChargeId that came in the
                    // request.
                    GetXmlPathAccountWiseConfig(_sweepCharges.SweepCharges.SweepChargeId, _sweepCharges.AccSweepChargesDetails);
                }
                // This block saves when the list has rows. When method is "2" and the list is
                // empty, it stops the save and returns -1 with a prompt.
                if (_sweepCharges.SweepCharges.ChargesMethod != null)
                {                     if (_sweepCharges.SweepCharges.ChargesMethod.ToString() == "2" || _sweepCharges.sweepChargeLsts.Count() > 0)
                        if (_sweepCharges.sweepChargeLsts.Count() > 0)
                        {
                            // The BAL returns "id~message". The part before the first '~' must
                            // parse as an integer or Convert.ToInt32 throws.
                            string res = _sweepChargeBal.SaveSweepChargesDetails(_sweepCharges);
                            string[] newRes = res.Split('~');
                            // Only a positive id updates the model. Otherwise SweepChargeId and
                            // Message keep the values sent by the client.
                            if (Convert.ToInt32(newRes[0]) > 0)
                            {
                                _sweepCharges.SweepCharges.SweepChargeId = Convert.ToInt32(newRes[0]);
                                _sweepCharges.SweepCharges.Message = newRes[1];
                            }
                        }
                        else {
                            // -1 marks a method "2" request that had no flat range rows. The
                            // client gets the message instead of a save.
                            _sweepCharges.SweepCharges.SweepChargeId = -1;
                            _sweepCharges.SweepCharges.Message = "Add Record For Flat Range Fee.";
                        }
                }
                // Methods "1", "3", "4", "5" and "6" are saved in this block. Method "2" is saved
                // only by the block above.
                if (_sweepCharges.SweepCharges.ChargesMethod != null)
                {
                    if (_sweepCharges.SweepCharges.ChargesMethod.ToString() == "1" || _sweepCharges.SweepCharges.ChargesMethod.ToString() == "3" || _sweepCharges.SweepCharges.ChargesMethod.ToString() == "4" || _sweepCharges.SweepCharges.ChargesMethod.ToString() == "5" || _sweepCharges.SweepCharges.ChargesMethod.ToString() == "6")
                    {
                        // The reply has the same "id~message" shape as above. For example,
                        // "15~Saved" sets SweepChargeId to 15 and Message to "Saved".
                        string res = _sweepChargeBal.SaveSweepChargesDetails(_sweepCharges);
                        string[] newRes = res.Split('~');
                        if (Convert.ToInt32(newRes[0]) > 0)
                        {
                            _sweepCharges.SweepCharges.SweepChargeId = Convert.ToInt32(newRes[0]);
                            _sweepCharges.SweepCharges.Message = newRes[1];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChsrgesMasterApiController", "fnSaveSweepCharges", ex);
                throw;
            }
            // The model returns to the client with any id and message set above, plus xmlFlatRange
            // when it was built.
            return Ok(_sweepCharges);
        }

        /// <summary>
        /// Builds one FlatRange XML document with one Rows element per entry, in list order. An
        /// empty list gives "&lt;FlatRange&gt;&lt;/FlatRange&gt;".
        /// </summary>
        public string GetXmlPath(List<SweepChargeLst> flatLst)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<FlatRange>");
                foreach (var lst in flatLst)
                {
                    // FromRange and ToRange are written with ToString, while Total goes through
                    // EscapeXml, so reserved characters in the total cannot break the markup.
                    sb.Append("<Rows> <FromRange>" + lst.FromRange.ToString() + "</FromRange><ToRange>" + lst.ToRange.ToString() + "</ToRange><Total>" + EscapeXml(lst.Total) + "</Total></Rows>");
                }
                sb.Append("</FlatRange>");
                return sb.ToString();
            }
            catch (Exception ex)
            {
                 // Errors are logged under this method's name and rethrown to fnSaveSweepCharges.
                 CommanCls.logerrors("SweepChsrgesMasterApiController", "GetXmlPath", ex);
                 throw;
            }
        }

        /// <summary>
        /// Maps null to an empty string. Any other value is turned into a string and escaped with
        /// SecurityElement.Escape, so "A&amp;B" becomes "A&amp;amp;B".
        /// </summary>
        private static string EscapeXml(object value)
        {
            return value == null ? string.Empty : SecurityElement.Escape(value.ToString());
        }

        /// <summary>
        /// Writes account-wise charge rows to Oracle through insertForAccountWiseRange. It builds
        /// two XML lists side by side: sb holds one row per account or credit account, and accsb
        /// holds the flat range rows. A range row is tied to its account row by sharing the same
        /// JoinId and joinid2 values. A batch is sent whenever the running row count hits a
        /// multiple of 10 or reaches the expected total.
        /// </summary>
        public void GetXmlPathAccountWiseConfig(int SweepChargeId , List<AccSweepCharges> accList)
        {
            try
            {
                // One timestamp string is shared by every row in this call, so all batches from
                // one save carry the same joinid2.
                string joinId2 = DateTime.Now.ToString("yyyyMMddhhmmss");
                StringBuilder sb = new StringBuilder();
                StringBuilder accsb = new StringBuilder();
                // CustomerId in each entry goes through enc.DecryptStringAES before it is written
                // into the XML.
                clsEncr enc = new clsEncr();
                sb.Append("<accList>");
                accsb.Append("<accList>");
                // joinId counts the account rows written so far. It is never reset, so JoinId
                // values keep rising across batches.
                int joinId = 0;
                int countRecord = 0;
                // countRecord is the total number of account rows this call will write. An entry
                // whose ChargeType is not 6 adds 1. A ChargeType 6 entry adds 1 for itself plus 1
                // per credit account. For example, two plain entries and one type 6 entry with
                // three credits give 2 + 1 + 3 = 6.
                foreach (var lst in accList)
                {
                    if(lst.ChargeType != 6)
                    {
                        countRecord++;
                    }
                    else
                    {
                        countRecord++;
                        foreach (var acc in lst.CreditAccChargeDetails)
                        {
                            countRecord++;
                        }
                    }
                }

                foreach (var lst in accList)
                {
                    // Type 2 entries keep their flat ranges and send Rate as "0". Every other type
                    // drops its ranges, so no range rows are written for it. This change is made
                    // on the caller's list objects.
                    if (lst.ChargeType == 2)
                    {
                        lst.Rate = "0";
                    }
                    else
                    {
                        lst.accFlatRangeDetails = new List<accFlatRangeDetail>();
                    }
                    // A non-6 entry writes one account row with empty credit fields. Its range
                    // rows, if any, share that row's JoinId.
                    if (lst.ChargeType != 6)
                    {
                        sb.Append("<Rows> <AccSweepChargesId>" + lst.AccSweepChargesId.ToString() + "</AccSweepChargesId><SweepChargeId>" + lst.SweepChargeId.ToString() + "</SweepChargeId><AccountId>" + lst.AccountId.ToString() + "</AccountId><CreditAccountId></CreditAccountId><AccountNumber>" + EscapeXml(lst.AccountNumber) + "</AccountNumber><CreditAccountNumber></CreditAccountNumber><CustomerId>" + EscapeXml(enc.DecryptStringAES(lst.CustomerId)) + "</CustomerId><ChargeType>" + lst.ChargeType.ToString() + "</ChargeType><Rate>" + EscapeXml(lst.Rate) + "</Rate><Frequency>" + lst.Frequency.ToString() + "</Frequency><Type>" + lst.Type.ToString() + "</Type><RangeType>" + lst.RangeType.ToString() + "</RangeType><ChargeAccountNumber>" + EscapeXml(lst.ChargeAccountNumber) + "</ChargeAccountNumber><JoinId>" + joinId.ToString() + "</JoinId>" + "<joinid2>"+ joinId2 + "</joinid2></Rows>");
                        foreach(var val in lst.accFlatRangeDetails)
                        {
                            accsb.Append("<Rows> <AccFlatRangeId>" + val.AccFlatRangeId.ToString() + "</AccFlatRangeId><AccSweepChargesId>" + val.AccSweepChargesId.ToString() + "</AccSweepChargesId><FromRange>" + val.FromRange.ToString() + "</FromRange><ToRange>" + val.ToRange.ToString() + "</ToRange><Rate>" + EscapeXml(val.Rate) + "</Rate><JoinId>" + joinId.ToString() + "</JoinId>" + "<joinid2>" + joinId2 + "</joinid2></Rows>");
                        }
                        // joinId moves on only after the range rows are written, so they carry the
                        // same JoinId as their account row.
                        joinId++;
                    }
                    else
                    {
                        // A type 6 entry first writes its own row, then one row per credit account
                        // below it.
                        sb.Append("<Rows> <AccSweepChargesId>" + lst.AccSweepChargesId.ToString() + "</AccSweepChargesId><SweepChargeId>" + lst.SweepChargeId.ToString() + "</SweepChargeId><AccountId>" + lst.AccountId.ToString() + "</AccountId><CreditAccountId></CreditAccountId><AccountNumber>" + EscapeXml(lst.AccountNumber) + "</AccountNumber><CreditAccountNumber></CreditAccountNumber><CustomerId>" + EscapeXml(enc.DecryptStringAES(lst.CustomerId)) + "</CustomerId><ChargeType>" + lst.ChargeType.ToString() + "</ChargeType><Rate>" + EscapeXml(lst.Rate) + "</Rate><Frequency>" + lst.Frequency.ToString() + "</Frequency><Type>" + lst.Type.ToString() + "</Type><RangeType>" + lst.RangeType.ToString() + "</RangeType><ChargeAccountNumber>" + EscapeXml(lst.ChargeAccountNumber) + "</ChargeAccountNumber><JoinId>" + joinId.ToString() + "</JoinId>" + "<joinid2>" + joinId2 + "</joinid2></Rows>");
                        joinId++;
                        // Each credit row takes the parent's account, number and customer, and its
                        // own charge fields and ranges. The credit's flat ranges are written even
                        // though only the parent's ranges were cleared above.
                        foreach(var acc in lst.CreditAccChargeDetails)
                        {
                            sb.Append("<Rows> <AccSweepChargesId>" + lst.AccSweepChargesId.ToString() + "</AccSweepChargesId><SweepChargeId>" + lst.SweepChargeId.ToString() + "</SweepChargeId><AccountId>" + lst.AccountId.ToString() + "</AccountId><CreditAccountId>" + acc.AccountId.ToString() + "</CreditAccountId><AccountNumber>" + EscapeXml(lst.AccountNumber) + "</AccountNumber><CreditAccountNumber>" + acc.AccountId.ToString() + "</CreditAccountNumber><CustomerId>" + EscapeXml(enc.DecryptStringAES(lst.CustomerId)) + "</CustomerId><ChargeType>" + acc.ChargeType.ToString() + "</ChargeType><Rate>" + EscapeXml(acc.Rate) + "</Rate><Frequency>" + acc.Frequency.ToString() + "</Frequency><Type>" + acc.Type.ToString() + "</Type><RangeType>" + acc.RangeType.ToString() + "</RangeType><ChargeAccountNumber>" + EscapeXml(acc.ChargeAccountNumber) + "</ChargeAccountNumber><JoinId>" + joinId.ToString() + "</JoinId>" + "<joinid2>" + joinId2 + "</joinid2></Rows>");
                            foreach (var val in acc.accFlatRangeDetails)
                            {
                                accsb.Append("<Rows> <AccFlatRangeId>" + val.AccFlatRangeId.ToString() + "</AccFlatRangeId><AccSweepChargesId>" + val.AccSweepChargesId.ToString() + "</AccSweepChargesId><FromRange>" + val.FromRange.ToString() + "</FromRange><ToRange>" + val.ToRange.ToString() + "</ToRange><Rate>" + EscapeXml(val.Rate) + "</Rate><JoinId>" + joinId.ToString() + "</JoinId>" + "<joinid2>" + joinId2 + "</joinid2></Rows>");
                            }
                            joinId++;
                        }
                    }
                    // The flush check runs once per outer entry. With 12 plain entries, a batch of
                    // 10 rows is sent after the tenth entry, then a batch of 2 when joinId reaches
                    // countRecord at 12.
                    if(joinId % 10 == 0 || joinId == countRecord)
                    {
                        // Both lists are closed before sending, so every batch is a complete XML
                        // document.
                        accsb.Append("</accList>");
                        sb.Append("</accList>");
                        OracleCommand dq = new OracleCommand();
                        // Each batch sends the sweep charge id and both XML lists as CLOB
                        // parameters.
                        dq.Parameters.Add("v_SweepChargesId", OracleDbType.Int32).Value = SweepChargeId;
                        dq.Parameters.Add("v_xmlAccountWise", OracleDbType.Clob).Value = sb.ToString();
                        dq.Parameters.Add("v_xmlAccountWiseRange", OracleDbType.Clob).Value = accsb.ToString();
                        ClsOracleDataBase.GetDataTable("insertForAccountWiseRange", dq);
                        // New builders with fresh opening tags start the next batch. Rows already
                        // sent are not sent again.
                        sb = new StringBuilder();
                        accsb = new StringBuilder();
                        sb.Append("<accList>");
                        accsb.Append("<accList>");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged under the GetXmlPath label and rethrown to fnSaveSweepCharges.
                CommanCls.logerrors("SweepChsrgesMasterApiController", "GetXmlPath", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the frequency and type lookup data from the BAL in one object.
        /// </summary>
        [Route("GetFrequencyAndTypeData")]
        [HttpGet]
        public IHttpActionResult GetFrequencyAndTypeData()
        {
            FrequencyTypecls _freqTyplst  = new FrequencyTypecls();
            try
            {
                SweepChargesMasterOrclBAL _sweepCharges = new SweepChargesMasterOrclBAL();
                _freqTyplst = _sweepCharges.GetFrequencyAndTypeData();
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChsrgesMasterApiController", "GetFrequencyAndTypeData", ex);
                throw;
            }
            return Ok(_freqTyplst);
        }



        /// <summary>
        /// Returns the review status string for a charge. The BAL receives chargesid and both flags
        /// as given, and its result is sent back through Ok.
        /// </summary>
        [Route("GetPaymentsChargesReviewStatus")]
        [HttpGet]
        public IHttpActionResult GetPaymentsChargesReviewStatus(int chargesid, int isPayments,int isInterest)
        {
            string status = "";
            try
            {
                SweepChargesMasterOrclBAL _sweepCharges = new SweepChargesMasterOrclBAL();
                status = _sweepCharges.GetPaymentsChargesReviewStatus(chargesid, isPayments, isInterest);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChsrgesMasterApiController", "GetPaymentsChargesReviewStatus", ex);
                throw;
            }
            return Ok(status);
        }


        /// <summary>
        /// Like GetChargeTypeById, but reads the edited copy of the configuration through the BAL's
        /// edited lookup.
        /// </summary>
        [Route("fnGetEditedSweepChargeTypeById")]
        [HttpGet]
        public IHttpActionResult fnGetEditedSweepChargeTypeById(string chargeTypeId, string customerId, int isPayments, int isInterest)
        {
            try
            {
                SweepChargesClass _chargesModel = new SweepChargesClass();
                SweepChargesMasterOrclBAL _sweepCharges = new SweepChargesMasterOrclBAL();
                _chargesModel = _sweepCharges.fnGetEditedSweepChargeTypeById(chargeTypeId, customerId, isPayments, isInterest);
                return Ok(_chargesModel);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("SweepChsrgesMasterApiController", "fnGetEditedSweepChargeTypeById", ex);
                throw;
            }
        }


        /// <summary>
        /// Returns up to two entries: the creator's name and created date, then the last updater's
        /// name and updated date. An entry is left out when its result set is empty.
        /// </summary>
        [Route("GetCreatedNUpatedDateOfSweepMaster")]
        [HttpGet]
        public IHttpActionResult GetCreatedNUpatedDateOfSweepMaster(string sweepID)
        {
            DataSet ds;

            List<BranchCreatedUpdated> BranchCreatedUpdated = new List<BranchCreatedUpdated>();
            try
            {
                clsEncr enc = new clsEncr();
                // The id comes in encrypted and is decrypted here. It must then parse as an
                // integer, or Convert.ToInt32 throws.
                sweepID = enc.DecryptStringAES(sweepID);
                OracleCommand dqv = new OracleCommand();
                dqv.Parameters.Add("v_BranchId", OracleDbType.Int32).Value =Convert.ToInt32(sweepID);
                // The procedure returns two ref cursors. GetDataSet puts them in Tables[0] and
                // Tables[1] in the order they are declared.
                dqv.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dqv.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                ds = ClsOracleDataBase.GetDataSet("GetCreatedNUpatedDateOfSweepMaster", dqv);
                // Only the first row of each cursor is used. The name is FirstName, a space
                // character and LastName joined together.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    BranchCreatedUpdated.Add(new BranchCreatedUpdated
                    {
                        UserName = ds.Tables[0].Rows[0]["FirstName"].ToString() + ' ' + ds.Tables[0].Rows[0]["LastName"].ToString(),
                        CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString(),
                    });
                }
                if (ds.Tables[1].Rows.Count > 0)
                {
                    BranchCreatedUpdated.Add(new BranchCreatedUpdated
                    {
                        UserName = ds.Tables[1].Rows[0]["FirstName"].ToString() + ' ' + ds.Tables[1].Rows[0]["LastName"].ToString(),
                        UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString(),
                    });
                }
                // The list may be empty, hold the creator only, the updater only, or both.
                return Ok(BranchCreatedUpdated);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("BranchMasterApiController", "GetCreatedNUpatedDateOfBranchMaster", ex);
                throw ex;
            }
        }



        /// <summary>
        /// Builds the account-wise charge trees for one customer and sweep charge. The "origList"
        /// tree comes from the saved procedures and the "editList" tree from the "Edited"
        /// procedures. Both are built the same way, and the edited ranges get AccFlatRangeId 0.
        /// Both values are simple types, so Web API binds them from the query string even though
        /// this is a POST.
        /// </summary>
        [HttpPost]
        [Route("GetAccountWiseSweepChargesConfig")]
        public IHttpActionResult GetAccountWiseSweepChargesConfig(string CustomerId , int sweepChargeId)
        {
            try
            {
                clsEncr enc = new clsEncr();
                OracleCommand dqv = new OracleCommand();
                // CustomerId arrives encrypted and is decrypted to an integer for each procedure
                // call.
                dqv.Parameters.Add("p_customerId", OracleDbType.Int32).Value = Convert.ToInt32( enc.DecryptStringAES(CustomerId));
                dqv.Parameters.Add("p_sweepChargeId", OracleDbType.Int32).Value = sweepChargeId;
                // One table holds account rows and the other holds flat range rows. They are
                // matched through AccSweepChargesId.
                DataTable dt = ClsOracleDataBase.GetDataTable("GetAccountWiseSweepChargesConfig", dqv);
                OracleCommand dqv1 = new OracleCommand();
                dqv1.Parameters.Add("p_customerId", OracleDbType.Int32).Value = Convert.ToInt32(enc.DecryptStringAES(CustomerId));
                dqv1.Parameters.Add("p_sweepChargeId", OracleDbType.Int32).Value = sweepChargeId;
                DataTable dt1 = ClsOracleDataBase.GetDataTable("GetAccountWiseSweepChargesRange", dqv1);
                List<AccSweepCharges> accList = new List<AccSweepCharges>();
                foreach (DataRow dr in dt.Rows)
                {
                    AccSweepCharges objAcc = new AccSweepCharges();
                    // An empty column value (DBNull gives "") becomes "0" before it is converted
                    // to an integer.
                    objAcc.AccSweepChargesId = Convert.ToInt32(dr["AccSweepChargesId"].ToString() == "" ? "0" : dr["AccSweepChargesId"].ToString());
                    objAcc.SweepChargeId = Convert.ToInt32(dr["SweepChargeId"].ToString() == "" ? "0" : dr["SweepChargeId"].ToString());
                    objAcc.AccountId = Convert.ToInt32(dr["AccountId"].ToString() == "" ? "0" : dr["AccountId"].ToString());
                    // CustomerId from the database goes through EncryptStringAES before it is
                    // returned to the client.
                    objAcc.CustomerId = enc.EncryptStringAES(dr["CustomerId"].ToString());
                    objAcc.AccountNumber = dr["AccountNumber"].ToString();
                    objAcc.ChargeAccountNumber = dr["ChargeAccountNumber"].ToString();
                    objAcc.ChargeType = Convert.ToInt32(dr["ChargeType"].ToString() == "" ? "0" : dr["ChargeType"].ToString());
                    objAcc.Rate = dr["Rate"].ToString();
                    objAcc.Frequency = Convert.ToInt32(dr["Frequency"].ToString() == "" ? "0" : dr["Frequency"].ToString());
                    objAcc.Type = Convert.ToInt32(dr["Type"].ToString() == "" ? "0" : dr["Type"].ToString());
                    objAcc.RangeType = Convert.ToInt32(dr["RangeType"].ToString() == "" ? "0" : dr["RangeType"].ToString());
                    objAcc.accFlatRangeDetails = new List<accFlatRangeDetail>();
                    // Picks the range rows for this account row. For example, AccSweepChargesId 42
                    // gives the filter "AccSweepChargesId = 42".
                    DataRow[] fldremp = dt1.Select("AccSweepChargesId = " + objAcc.AccSweepChargesId.ToString());
                    foreach (DataRow orow in fldremp)
                    {
                        accFlatRangeDetail objAccRange = new accFlatRangeDetail();
                        objAccRange.AccFlatRangeId = Convert.ToInt32(orow["AccFlatRangeId"]);
                        objAccRange.AccSweepChargesId = Convert.ToInt32(orow["AccSweepChargesId"]);
                        objAccRange.FromRange = Convert.ToInt32(orow["FromRange"]);
                        objAccRange.ToRange = Convert.ToInt32(orow["ToRange"]);
                        objAccRange.Rate = Convert.ToString(orow["Rate"]);
                        objAcc.accFlatRangeDetails.Add(objAccRange);
                    }
                    // A row with no CreditAccountId is a top-level account entry.
                    if (dr["CreditAccountId"].ToString() == "")
                    {
                        accList.Add(objAcc);
                    }
                    else
                    {
                        AccSweepCharges objAccCredit = new AccSweepCharges();
                        // A credit row is attached to the first earlier entry that has the same
                        // debit AccountId. The lookup only sees entries added by earlier rows, so
                        // the grouping follows the order in which the procedure returns rows.
                        List<AccSweepCharges> accLrst1 = accList.Where(o => o.AccountId == objAcc.AccountId).ToList();
                        if(accLrst1.Count() > 0)
                        {
                            objAccCredit = accLrst1.FirstOrDefault();
                        }
                        else
                        {
                            // When no entry exists yet, the parent is built from this row's
                            // debit-side columns and has no rate, frequency or ranges of its own.
                            objAccCredit.AccSweepChargesId = Convert.ToInt32(dr["AccSweepChargesId"].ToString() == "" ? "0" : dr["AccSweepChargesId"].ToString());
                            objAccCredit.SweepChargeId = Convert.ToInt32(dr["SweepChargeId"].ToString() == "" ? "0" : dr["SweepChargeId"].ToString());
                            objAccCredit.AccountId = Convert.ToInt32(dr["AccountId"].ToString() == "" ? "0" : dr["AccountId"].ToString());
                            objAccCredit.CustomerId = enc.EncryptStringAES(dr["CustomerId"].ToString());
                            objAccCredit.AccountNumber = dr["AccountNumber"].ToString();
                            objAccCredit.ChargeAccountNumber = dr["ChargeAccountNumber"].ToString();
                            objAccCredit.ChargeType = Convert.ToInt32(dr["ChargeType"].ToString() == "" ? "0" : dr["ChargeType"].ToString());
                        }         
                        // The row object itself becomes the credit child. Its AccountId and
                        // AccountNumber are switched to the credit side, and an empty credit
                        // number shows as "Other".
                        objAcc.AccountId = Convert.ToInt32(dr["CreditAccountId"].ToString() == "" ? "0" : dr["CreditAccountId"].ToString());
                        objAcc.AccountNumber = dr["CreditAccountNumber"].ToString() == "" ? "Other" : dr["CreditAccountNumber"].ToString();
                        objAccCredit.CreditAccChargeDetails.Add(objAcc);
                        // A newly built parent is added only once, after its first child is
                        // attached.
                        if(accLrst1.Count() == 0)
                        {
                            accList.Add(objAccCredit);
                        }
                        
                    }
                }
                // Every entry whose ChargeType is not 6 gets placeholder credit children: first
                // one "Other" entry, then one blank entry for each other account in the list. For
                // example, with A(type 1), B(type 1) and C(type 6), A gets Other, B and C; B gets
                // Other, A and C; C gets none.
                foreach (var lst in accList)
                {
                    if(lst.ChargeType != 6)
                    {
                        List<AccSweepCharges> accLrst = new List<AccSweepCharges>();
                        bool isNoCreditFound = false;
                        foreach(var lst2 in accList)
                        {
                            // The flag makes the "Other" placeholder be added once per parent, on
                            // the first pass of the inner loop, so it copies the ids of the first
                            // entry in the list.
                            if(isNoCreditFound == false)
                            {
                                AccSweepCharges objAcc = new AccSweepCharges();
                                objAcc.AccSweepChargesId = lst2.AccSweepChargesId;
                                objAcc.SweepChargeId = lst2.SweepChargeId;
                                // 999999999 is the AccountId given to the "Other" placeholder.
                                objAcc.AccountId = 999999999;
                                objAcc.CustomerId = lst2.CustomerId;
                                objAcc.AccountNumber = "Other";
                                objAcc.ChargeAccountNumber = null;
                                objAcc.ChargeType = 0;
                                objAcc.Rate = null;
                                objAcc.Frequency = 0;
                                objAcc.Type = 0;
                                objAcc.RangeType = 0;
                                objAcc.CreditAccChargeDetails = new List<AccSweepCharges>();
                                lst.CreditAccChargeDetails.Add(objAcc);
                                isNoCreditFound = true;
                            }
                            // Skips the parent itself so an account is never listed as its own
                            // credit target. The placeholders have zeroed charge fields and null
                            // rate.
                            if(lst2.AccountId != lst.AccountId)
                            {
                                AccSweepCharges objAcc = new AccSweepCharges();
                                objAcc.AccSweepChargesId = lst2.AccSweepChargesId;
                                objAcc.SweepChargeId = lst2.SweepChargeId;
                                objAcc.AccountId = lst2.AccountId;
                                objAcc.CustomerId = lst2.CustomerId;
                                objAcc.AccountNumber = lst2.AccountNumber;
                                objAcc.ChargeAccountNumber = null;
                                objAcc.ChargeType = 0;
                                objAcc.Rate = null;
                                objAcc.Frequency = 0;
                                objAcc.Type = 0;
                                objAcc.RangeType = 0;
                                objAcc.CreditAccChargeDetails = new List<AccSweepCharges>();
                                lst.CreditAccChargeDetails.Add(objAcc);
                            }
                        }
                    }
                }


                // The same two lookups are repeated against the edited procedures to build the
                // second tree.
                OracleCommand dqv12 = new OracleCommand();
                dqv12.Parameters.Add("p_customerId", OracleDbType.Int32).Value = Convert.ToInt32(enc.DecryptStringAES(CustomerId));
                dqv12.Parameters.Add("p_sweepChargeId", OracleDbType.Int32).Value = sweepChargeId;
                DataTable dt12 = ClsOracleDataBase.GetDataTable("GetAccountWiseSweepChargesConfigEdited", dqv12);
                OracleCommand dqv112 = new OracleCommand();
                dqv112.Parameters.Add("p_customerId", OracleDbType.Int32).Value = Convert.ToInt32(enc.DecryptStringAES(CustomerId));
                dqv112.Parameters.Add("p_sweepChargeId", OracleDbType.Int32).Value = sweepChargeId;
                DataTable dt112 = ClsOracleDataBase.GetDataTable("GetAccountWiseSweepChargesRangeEdited", dqv112);
                List<AccSweepCharges> accList2 = new List<AccSweepCharges>();
                foreach (DataRow dr in dt12.Rows)
                {
                    AccSweepCharges objAcc = new AccSweepCharges();
                    objAcc.AccSweepChargesId = Convert.ToInt32(dr["AccSweepChargesId"].ToString() == "" ? "0" : dr["AccSweepChargesId"].ToString());
                    objAcc.SweepChargeId = Convert.ToInt32(dr["SweepChargeId"].ToString() == "" ? "0" : dr["SweepChargeId"].ToString());
                    objAcc.AccountId = Convert.ToInt32(dr["AccountId"].ToString() == "" ? "0" : dr["AccountId"].ToString());
                    objAcc.CustomerId = enc.EncryptStringAES(dr["CustomerId"].ToString());
                    objAcc.AccountNumber = dr["AccountNumber"].ToString();
                    objAcc.ChargeAccountNumber = dr["ChargeAccountNumber"].ToString();
                    objAcc.ChargeType = Convert.ToInt32(dr["ChargeType"].ToString() == "" ? "0" : dr["ChargeType"].ToString());
                    objAcc.Rate = dr["Rate"].ToString();
                    objAcc.Frequency = Convert.ToInt32(dr["Frequency"].ToString() == "" ? "0" : dr["Frequency"].ToString());
                    objAcc.Type = Convert.ToInt32(dr["Type"].ToString() == "" ? "0" : dr["Type"].ToString());
                    objAcc.RangeType = Convert.ToInt32(dr["RangeType"].ToString() == "" ? "0" : dr["RangeType"].ToString());
                    objAcc.accFlatRangeDetails = new List<accFlatRangeDetail>();
                    DataRow[] fldremp = dt112.Select("AccSweepChargesId = " + objAcc.AccSweepChargesId.ToString());
                    foreach (DataRow orow in fldremp)
                    {
                        accFlatRangeDetail objAccRange = new accFlatRangeDetail();
                        // Edited ranges always get AccFlatRangeId 0, unlike the original tree,
                        // which keeps the stored id.
                        objAccRange.AccFlatRangeId = 0;
                        objAccRange.AccSweepChargesId = Convert.ToInt32(orow["AccSweepChargesId"]);
                        objAccRange.FromRange = Convert.ToInt32(orow["FromRange"]);
                        objAccRange.ToRange = Convert.ToInt32(orow["ToRange"]);
                        objAccRange.Rate = Convert.ToString(orow["Rate"]);
                        objAcc.accFlatRangeDetails.Add(objAccRange);
                    }
                    // The grouping rules match the original tree: plain rows become entries, and
                    // credit rows attach to the first earlier entry with the same AccountId.
                    if (dr["CreditAccountId"].ToString() == "")
                    {
                        accList2.Add(objAcc);
                    }
                    else
                    {
                        AccSweepCharges objAccCredit = new AccSweepCharges();
                        List<AccSweepCharges> accLrst1 = accList2.Where(o => o.AccountId == objAcc.AccountId).ToList();
                        if(accLrst1.Count() > 0)
                        {
                            objAccCredit = accLrst1.FirstOrDefault();
                        }
                        else
                        {                            
                            objAccCredit.AccSweepChargesId = Convert.ToInt32(dr["AccSweepChargesId"].ToString() == "" ? "0" : dr["AccSweepChargesId"].ToString());
                            objAccCredit.SweepChargeId = Convert.ToInt32(dr["SweepChargeId"].ToString() == "" ? "0" : dr["SweepChargeId"].ToString());
                            objAccCredit.AccountId = Convert.ToInt32(dr["AccountId"].ToString() == "" ? "0" : dr["AccountId"].ToString());
                            objAccCredit.CustomerId = enc.EncryptStringAES(dr["CustomerId"].ToString());
                            objAccCredit.AccountNumber = dr["AccountNumber"].ToString();
                            objAccCredit.ChargeAccountNumber = dr["ChargeAccountNumber"].ToString();
                            objAccCredit.ChargeType = Convert.ToInt32(dr["ChargeType"].ToString() == "" ? "0" : dr["ChargeType"].ToString());
                        }        
                        objAcc.AccountId = Convert.ToInt32(dr["CreditAccountId"].ToString() == "" ? "0" : dr["CreditAccountId"].ToString());
                        objAcc.AccountNumber = dr["CreditAccountNumber"].ToString() == "" ? "Other" : dr["CreditAccountNumber"].ToString();
                        objAccCredit.CreditAccChargeDetails.Add(objAcc);
                        if(accLrst1.Count() == 0)
                        {
                            accList2.Add(objAccCredit);
                        }
                    }
                }
                // Placeholder credits are added to the edited tree with the same rules as for the
                // original tree.
                foreach (var lst in accList2)
                {
                    if(lst.ChargeType != 6)
                    {
                        List<AccSweepCharges> accLrst = new List<AccSweepCharges>();
                        bool isNoCreditFound = false;
                        foreach(var lst2 in accList2)
                        {
                            if (isNoCreditFound == false)
                            {
                                AccSweepCharges objAcc = new AccSweepCharges();
                                objAcc.AccSweepChargesId = lst2.AccSweepChargesId;
                                objAcc.SweepChargeId = lst2.SweepChargeId;
                                objAcc.AccountId = 999999999;
                                objAcc.CustomerId = lst2.CustomerId;
                                objAcc.AccountNumber = "Other";
                                objAcc.ChargeAccountNumber = null;
                                objAcc.ChargeType = 0;
                                objAcc.Rate = null;
                                objAcc.Frequency = 0;
                                objAcc.Type = 0;
                                objAcc.RangeType = 0;
                                objAcc.CreditAccChargeDetails = new List<AccSweepCharges>();
                                lst.CreditAccChargeDetails.Add(objAcc);
                                isNoCreditFound = true;
                            }
                            if(lst2.AccountId != lst.AccountId)
                            {
                                AccSweepCharges objAcc = new AccSweepCharges();
                                objAcc.AccSweepChargesId = lst2.AccSweepChargesId;
                                objAcc.SweepChargeId = lst2.SweepChargeId;
                                objAcc.AccountId = lst2.AccountId;
                                objAcc.CustomerId = lst2.CustomerId;
                                objAcc.AccountNumber = lst2.AccountNumber;
                                objAcc.ChargeAccountNumber = null;
                                objAcc.ChargeType = 0;
                                objAcc.Rate = null;
                                objAcc.Frequency = 0;
                                objAcc.Type = 0;
                                objAcc.RangeType = 0;
                                objAcc.CreditAccChargeDetails = new List<AccSweepCharges>();
                                lst.CreditAccChargeDetails.Add(objAcc);
                            }
                        }
                    }
                }
                // Both trees are returned in one anonymous object, as origList and editList.
                return Ok(new {origList = accList , editList = accList2});
            }
            catch (Exception ex)
            {
                // Failures are logged with these labels and rethrown to the caller.
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }
    }
}
