/*
 * Serves the customer master and digital-signatory screens by turning encrypted request values
 * into Oracle stored-procedure calls and mapping the returned rows into CustomerModel, signatories
 * and lookup lists. Each public method decrypts its string inputs with clsEncr, builds a new
 * OracleCommand, runs a named procedure through ClsOracleDataBase, and encrypts key columns such
 * as ids, account numbers, mobiles and emails before returning them. Saves follow a maker-checker
 * scheme in which a Status and ReviewStatus pair picks the message shown to the user.
 * SaveDscDetails ties the rest together: it stores signatories as XML, reloads the customer
 * through GetEditedCustomerMasterValues, writes an enrollment XML file from templates, registers
 * it through insertIntoFileRegisterMIVIVO and starts its workflow through
 * getApproveRejectWorkflow. Most list methods catch errors and return a list holding one model
 * with ErrorMsg set, while the DSC and lookup methods rethrow.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using Oracle.ManagedDataAccess.Client;
using static System.Net.Mime.MediaTypeNames;
using System.Security.Cryptography.X509Certificates;
using LMSBankApi.Controllers;
namespace LMSBankApi.OracleServices
{
    /// <summary>
    /// Instance state is shared by all methods. Most methods assign the cmd field a new command at
    /// the start. objCustomer is the one object that catch blocks add as the error entry, so two
    /// failures on the same instance add the same object.
    /// </summary>
    public class CustomerMasterOrclBAL
    {
        /// <summary>
        /// Error carrier for the list methods. Catch blocks set its ErrorMsg and add it to the
        /// returned list, so callers learn of a failure from an entry whose ErrorMsg is set rather
        /// than from an exception.
        /// </summary>
        CustomerModel objCustomer = new CustomerModel();
        /// <summary>
        /// Used in both directions. DecryptStringAES runs on incoming ids and filters, and
        /// EncryptStringAES runs on ids and personal columns going out, so these values travel
        /// between the client and these methods in encrypted form.
        /// </summary>
        clsEncr decrypt = new clsEncr();
        /// <summary>
        /// Most methods assign this field a new command before adding their parameters. Each
        /// parameter list must keep matching the stored procedure it is sent to, so adding,
        /// removing or reordering entries has to follow the procedure.
        /// </summary>
        private OracleCommand cmd;

        string Date = null;
        static string seqfortheday = null;
        static string filefortheday = null;
        #region Methods 
        #region Customer Master

        /// <summary>
        /// Returns one page of customers for the grid. Every argument arrives encrypted, and the
        /// user, customer, page number and page size must decrypt to integers. The procedure fills
        /// two cursors: the rows of the page and a one-row total count. That count is copied into
        /// CustomerListCount of every model so the client can size its pager from any row.
        /// </summary>
        public List<CustomerModel> GetCustomerMaster(string Userid, string editCustomerId, string PageNo, string PageSize, string CustomerName, string GSTIN, string CorpCode, string StateId, string CityId, string CreatedBy, DateTime? CreateDate, string requestType, string status, string SortOrder)
        {
            Userid = decrypt.DecryptStringAES(Userid);
            editCustomerId = decrypt.DecryptStringAES(editCustomerId);
            PageNo = decrypt.DecryptStringAES(PageNo);
            PageSize = decrypt.DecryptStringAES(PageSize);
            CustomerName = decrypt.DecryptStringAES(CustomerName);
            GSTIN = decrypt.DecryptStringAES(GSTIN);
            CorpCode = decrypt.DecryptStringAES(CorpCode);
            StateId = decrypt.DecryptStringAES(StateId);
            CityId = decrypt.DecryptStringAES(CityId);
            CreatedBy = decrypt.DecryptStringAES(CreatedBy);
            requestType = decrypt.DecryptStringAES(requestType);
            status = decrypt.DecryptStringAES(status);
            SortOrder = decrypt.DecryptStringAES(SortOrder);


            List<CustomerModel> lstCustomer = new List<CustomerModel>();
            try
            {
                cmd = new OracleCommand();
                // Convert.ToInt32 throws on text that is not a number. The catch then returns the
                // single error entry instead of a page.
                cmd.Parameters.Add("v_Userid", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(editCustomerId);
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                // A filter that decrypts to an empty string is sent as null. For example, a search
                // with only GSTIN filled sends null for name, corporation code, state, city,
                // creator, request type, status and sort order.
                cmd.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = CustomerName == "" ? null : CustomerName;
                cmd.Parameters.Add("v_GSTIN", OracleDbType.Varchar2).Value = GSTIN == "" ? null : GSTIN;
                cmd.Parameters.Add("v_CorporationCode", OracleDbType.Varchar2).Value = CorpCode == "" ? null : CorpCode;
                cmd.Parameters.Add("v_StateId", OracleDbType.Int32).Value = StateId == "" ? null : StateId;
                cmd.Parameters.Add("v_CityId", OracleDbType.Int32).Value = CityId == "" ? null : CityId;
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = CreatedBy == "" ? null : CreatedBy;
                // CreateDate is passed through as it is, so a null date means no date filter.
                cmd.Parameters.Add("v_CreateDate", OracleDbType.Date).Value = CreateDate;
                cmd.Parameters.Add("v_requestType", OracleDbType.Varchar2).Value = requestType == "" ? null : requestType;
                cmd.Parameters.Add("v_status", OracleDbType.Varchar2).Value = status == "" ? null : status;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = SortOrder == "" ? null : SortOrder;
                // Two output cursors in this order. The code reads the first table as the page
                // rows and the second as the one-row total.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet Customerdataset1 = ClsOracleDataBase.GetDataSet("GetCustomerMaster", cmd);
                DataTable dt = Customerdataset1.Tables[0];
                DataTable dt1 = Customerdataset1.Tables[1];
                // With no rows the list stays empty. The count table is read only inside the
                // mapping, so an empty page never touches dt1.
                if (dt.Rows.Count > 0)
                {
                    // Mapping rules: blank dates become "", and blank CreatedBy and ReviewStatus
                    // become 0. Country, state, city, sweep-charge id and sweep-charge status are
                    // converted directly, so a null in any of them throws into the catch. Created
                    // and updated times use dd-MM-yyyy hh:mm tt, so 14:05 shows as 02:05 PM, while
                    // DateCreated keeps the sortable yyyy-MM-dd form.
                    lstCustomer = (from DataRow dr in dt.Rows
                                   select new CustomerModel()
                                   {
                                       // CustPkId and CustomerId leave this method in plain form,
                                       // unlike most other list methods here, which encrypt the
                                       // id.
                                       CustPkId = dr["CustPkId"].ToString(),
                                       CustomerId = dr["CustomerId"].ToString(),
                                       BranchName = dr["BranchName"].ToString(),
                                       CustomerName = dr["CustomerName"].ToString(),
                                       GSTIN = dr["GSTIN"].ToString(),
                                       ContactPerson = dr["ContactPerson"].ToString(),
                                       CorporationCode = dr["CorporationCode"].ToString(),
                                       DateOfEshtablishment = (dr["DateOfEstablishment"].ToString()) != "" ? Convert.ToDateTime(dr["DateOfEstablishment"]).ToString("yyyy-MM-dd") : "",
                                       EmailId = dr["Email"].ToString(),
                                       MobileNumber = dr["MobileNumber"].ToString(),
                                       Address1 = dr["Address1"].ToString(),
                                       Address2 = dr["Address2"].ToString(),
                                       CountryId = Convert.ToInt32(dr["CountryId"].ToString()),
                                       StateId = Convert.ToInt32(dr["StateId"].ToString()),
                                       CityId = Convert.ToInt32(dr["CityId"].ToString()),
                                       Pincode = dr["Pincode"].ToString(),
                                       Description = dr["Description"].ToString(),
                                       Country = dr["Countryname"].ToString(),
                                       State = dr["StateName"].ToString(),
                                       City = dr["CityName"].ToString(),
                                       SweepChargeId = Convert.ToInt32(dr["SweepChargeId"]),
                                       SweepChargeType = dr["SweepChargeType"].ToString(),
                                       Rate = Convert.ToString(dr["Rate"]),
                                       Status = Convert.ToString(dr["statusValue"]),
                                       CreatedBy = Convert.ToInt32((dr["CreatedBy"].ToString() != "") ? dr["CreatedBy"].ToString() : "0"),
                                       CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                       CreatedName = dr["CreatedName"].ToString(),
                                       UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                       UpdatedName = dr["UpdatedName"].ToString(),
                                       DateCreated = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                                       IsCustomerDisable = false,
                                       ReviewStatus = dr["ReviewStatus"].ToString() != "" ? Convert.ToInt32(dr["ReviewStatus"]) : 0,
                                       SweepExecutionApproval = dr["sweepexecutionapproval"].ToString(),
                                       FundDisbursementApproval = dr["funddisbursementapproval"].ToString(),
                                       SweepChargereviewstatus = Convert.ToInt32(dr["SweepChargereviewstatus"]),
                                       SweepChargeStatus = dr["SweepChargeStatus"].ToString(),
                                       CustomerListCount = Convert.ToInt32(dt1.Rows[0]["count"].ToString()),
                                       RequestType = dr["RequestType"].ToString(),
                                   }).ToList();
                }
                return lstCustomer;
            }
            catch (Exception ex)
            {
                // ErrorFun's text stands in for the page: the result holds one model with ErrorMsg
                // set and every other field at its default.
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    objCustomer.ErrorMsg = objComm.ErrorFun();
                    lstCustomer.Add(objCustomer);
                }
                return lstCustomer;
            }
        }

        /// <summary>
        /// Dropdown source scoped by account and user. Both ids arrive encrypted and are bound as
        /// decrypted strings. Each CustPkId is encrypted again so the chosen value can be passed
        /// back to the methods that decrypt their id arguments. Status is passed through as the raw
        /// column value.
        /// </summary>
        public List<CustomerModel> GetCustomerListForDropdown(string accId, string UserId)
        {
            DataTable dt;
            List<CustomerModel> lstCustomer = new List<CustomerModel>();
            try
            {
                accId = decrypt.DecryptStringAES(accId);
                UserId = decrypt.DecryptStringAES(UserId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_accId", OracleDbType.Int32).Value = accId;
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = UserId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetCustomerListForDropdown", cmd, "CustomerMaster");
                if (dt.Rows.Count > 0)
                {
                    lstCustomer = (from DataRow dr in dt.Rows
                                   select new CustomerModel()
                                   {
                                       CustPkId = decrypt.EncryptStringAES(dr["CustPkId"].ToString()),
                                       CustomerName = dr["CustomerName"].ToString(),
                                       Status = dr["status"].ToString(),
                                   }).ToList();
                }
                return lstCustomer;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    objCustomer.ErrorMsg = objComm.ErrorFun();
                    lstCustomer.Add(objCustomer);
                }
                return lstCustomer;
            }
        }

        /// <summary>
        /// Returns up to two entries: the creator from the first cursor and the last updater from
        /// the second. Each entry joins the user's first and last name with a space, and only the
        /// first row of each table is read. On failure the error text is fetched but not stored, so
        /// the caller gets whatever entries were added before the failure.
        /// </summary>
        public List<CustomerCreatedUpdated> GetCreatedNUpatedDateOfCustomerMaster(string customerId)
        {
            List<CustomerCreatedUpdated> lstCustomerCreatedUpdated = new List<CustomerCreatedUpdated>();
            DataSet ds = new DataSet();
            customerId = decrypt.DecryptStringAES(customerId);
            try
            {
                cmd = new OracleCommand();
                // The parameter is declared Varchar2 but receives the integer parsed from the
                // decrypted id. A non-numeric id throws before any call is made.
                cmd.Parameters.Add("v_customerId", OracleDbType.Varchar2).Value = Convert.ToInt32(customerId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("V_update", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                ds = ClsOracleDataBase.GetDataSet("GetCreatedNUpatedDateCustomerMaster", cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    lstCustomerCreatedUpdated.Add(new CustomerCreatedUpdated()
                    {
                        UserName = ds.Tables[0].Rows[0]["FirstName"].ToString() + " " + ds.Tables[0].Rows[0]["LastName"].ToString(),
                        CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString(),
                    });
                }

                if (ds.Tables[1].Rows.Count > 0)
                {
                    lstCustomerCreatedUpdated.Add(new CustomerCreatedUpdated()
                    {
                        UserName = ds.Tables[1].Rows[0]["FirstName"].ToString() + " " + ds.Tables[1].Rows[0]["LastName"].ToString(),
                        UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()
                    });
                }


                return lstCustomerCreatedUpdated;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    string ErrorMsg = objComm.ErrorFun();
                }
                return lstCustomerCreatedUpdated;
            }
        }
        /// <summary>
        /// Inserts or updates a customer through InsertUpdateCustomerMaster. Only LoggedInUser is
        /// decrypted here, so CustPkId and the other fields must already be plain. The approval
        /// flags must parse as integers. On success CustPkId is replaced by the encrypted currentId
        /// from the first result row.
        /// </summary>
        public CustomerModel SaveCustomerMasterDetails(CustomerModel objcustomer)
        {
            try
            {
                objcustomer.LoggedInUser = decrypt.DecryptStringAES(objcustomer.LoggedInUser);
                cmd = null;
                cmd = new OracleCommand();

                cmd.Parameters.Add("v_CustPkId", OracleDbType.Int32).Value = objcustomer.CustPkId;
                cmd.Parameters.Add("v_CustomerId", OracleDbType.Varchar2).Value = objcustomer.CustomerId;
                cmd.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = objcustomer.BranchName;
                cmd.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = objcustomer.CustomerName;
                cmd.Parameters.Add("v_GSTIN", OracleDbType.Varchar2).Value = objcustomer.GSTIN;
                cmd.Parameters.Add("v_ContactPerson", OracleDbType.Varchar2).Value = objcustomer.ContactPerson;
                cmd.Parameters.Add("v_CorporationCode", OracleDbType.Varchar2).Value = objcustomer.CorporationCode;
                cmd.Parameters.Add("v_DateOfEshtablishment", OracleDbType.Varchar2).Value = objcustomer.DateOfEshtablishment;
                cmd.Parameters.Add("v_Email", OracleDbType.Varchar2).Value = objcustomer.EmailId;
                cmd.Parameters.Add("v_Mobile", OracleDbType.Varchar2).Value = objcustomer.MobileNumber;
                cmd.Parameters.Add("v_Address1", OracleDbType.Varchar2).Value = objcustomer.Address1;
                cmd.Parameters.Add("v_Address2", OracleDbType.Varchar2).Value = objcustomer.Address2;
                cmd.Parameters.Add("v_CountryId", OracleDbType.Int32).Value = objcustomer.CountryId;
                cmd.Parameters.Add("v_StateId", OracleDbType.Int32).Value = objcustomer.StateId;
                cmd.Parameters.Add("v_CityId", OracleDbType.Int32).Value = objcustomer.CityId;
                cmd.Parameters.Add("v_Pincode", OracleDbType.Varchar2).Value = objcustomer.Pincode;
                cmd.Parameters.Add("v_Description", OracleDbType.Varchar2).Value = objcustomer.Description;
                cmd.Parameters.Add("v_createdBy", OracleDbType.Varchar2).Value = objcustomer.LoggedInUser;
                cmd.Parameters.Add("v_updtedBy", OracleDbType.Varchar2).Value = objcustomer.LoggedInUser;
                cmd.Parameters.Add("v_isActive", OracleDbType.Int32).Value = objcustomer.Status;
                // The ReviewStatus sent is fixed at 10 whatever the caller supplied. The caller's
                // ReviewStatus only decides the message chosen below.
                cmd.Parameters.Add("v_REVIEWSTATUS", OracleDbType.Int32).Value = 10;
                cmd.Parameters.Add("v_loggedInUser", OracleDbType.Int32).Value = Convert.ToInt32(objcustomer.LoggedInUser);
                cmd.Parameters.Add("v_SweepExecutionApproval", OracleDbType.Int32).Value = Convert.ToInt32(objcustomer.SweepExecutionApproval);
                cmd.Parameters.Add("v_FundDisbursementApproval", OracleDbType.Int32).Value = Convert.ToInt32(objcustomer.FundDisbursementApproval);
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dtCustomer = ClsOracleDataBase.GetDataTable("InsertUpdateCustomerMaster", cmd, "CustomerMaster");
                // Message table, where && binds tighter than || so each pair is its own case.
                // Status 2 gives the checker message. Status 1 with ReviewStatus 2 or 5, or Status
                // 0 with 8, gives verified. Status 1 with 6 or 9, or Status 0 with 3, gives
                // rejected. Any other pair, such as Status 1 with 10, leaves msg as the caller
                // sent it.
                if (objcustomer.Status == "2")
                {
                    objcustomer.msg = "Customer information has been sent to checker for review";
                }
                else if (objcustomer.Status == "1" && objcustomer.ReviewStatus == 2 || (objcustomer.Status == "1" && objcustomer.ReviewStatus == 5) || (objcustomer.Status == "0" && objcustomer.ReviewStatus == 8))
                {
                    objcustomer.msg = "Customer verified Successfully";
                }
                else if (objcustomer.Status == "1" && objcustomer.ReviewStatus == 6 || (objcustomer.Status == "0" && objcustomer.ReviewStatus == 3) || (objcustomer.Status == "1" && objcustomer.ReviewStatus == 9))
                {
                    objcustomer.msg = "Customer Rejected Successfully";
                }


                // currentId is the id the procedure reports for the saved row. Returning it
                // encrypted lets the client pass it straight to GetEditedCustomerMasterValues or
                // SaveCustomerMasterDetailsGlms, which decrypt their id argument.
                if (dtCustomer.Rows.Count > 0)
                {
                    objcustomer.CustPkId = decrypt.EncryptStringAES(dtCustomer.Rows[0]["currentId"].ToString());
                }
                return objcustomer;
            }
            catch (Exception ex)
            {
                // The error is logged before ErrorFun is called. The model is returned with
                // ErrorMsg set instead of throwing, so callers must check ErrorMsg.
                CommanCls.logerrors("CustomerMasterOrclBAL", "SaveCustomerMasterDetails", ex);
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    objcustomer.ErrorMsg = objComm.ErrorFun();
                }
                return objcustomer;
            }

        }
        /// <summary>
        /// Runs the DeleteCustomer procedure and turns its result code into a user message. Code 0
        /// means deleted, 4 means sent to the checker, and 1, 2, 3 and 5 mean the customer is still
        /// referenced in the masters named in the messages. Any other code returns an empty string.
        /// </summary>
        public string DeleteCustomer(string customerId, string LoggedInUser)
        {
            var msg = string.Empty;
            try
            {
                customerId = decrypt.DecryptStringAES(customerId);
                LoggedInUser = decrypt.DecryptStringAES(LoggedInUser);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_CustPkId", OracleDbType.Int32).Value = Convert.ToInt32(customerId);
                cmd.Parameters.Add("v_LoggedInUser", OracleDbType.Int32).Value = Convert.ToInt32(LoggedInUser);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Convert.ToInt32 gives 0 for a null object, which is the deleted case. It throws
                // for DBNull or non-numeric text, and the catch turns that into ErrorFun's
                // message.
                var res = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("DeleteCustomer", cmd));

                if (res == 4)
                {
                    msg = "Deleted Customer has been sent for checker review.";
                }
                if (res == 1)		                                    //1- acnt & acnt link m
                {
                    msg = "You cannot delete the customer because it is in use in Account Master and Account Link Master.";
                }
                if (res == 2)		                                    //2- acnt m
                {
                    msg = "You cannot delete the customer because it is in use in Account Master.";
                }
                if (res == 3)		                                    // 3- acnt_link m
                {
                    msg = "You cannot delete the customer because it is in use in Account Link Master.";
                }
                if (res == 5)		                                    // 5- user m
                {
                    msg = "You cannot delete the customer because it is in use in User Master.";
                }
                if (res == 0)
                {
                    msg = "Customer deleted successfully.";
                }
                return msg;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    msg = objComm.ErrorFun();
                }
                return msg;
            }
        }

        /// <summary>
        /// Returns the scalar from UDPCheckCorporationCodeExists for a code and a customer id, both
        /// decrypted first. Parameters are added by value, so the provider infers their types. Any
        /// failure, including an id that does not parse, returns 0.
        /// </summary>
        public int CheckCorporationCodeExists(string Code, string Id)
        {
            int result = 0;
            cmd = new OracleCommand();

            try
            {
                Code = decrypt.DecryptStringAES(Code);
                Id = decrypt.DecryptStringAES(Id);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("v_Code", Code);
                cmd.Parameters.Add("v_CustPkId", Convert.ToInt32(Id));
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                result = Convert.ToInt32(ClsOracleDataBase.ExecuteScalar("UDPCheckCorporationCodeExists", cmd));
                return result;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    string ErrorMsg = objComm.ErrorFun();
                }
                return result;
            }
        }

        /// <summary>
        /// Unfiltered id and name list with encrypted ids. It takes no arguments, so nothing is
        /// decrypted.
        /// </summary>
        public List<CustomerModel> GetCustomerMasterList()
        {
            DataTable dt;
            List<CustomerModel> lstCustomer = new List<CustomerModel>();

            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetCustomerMasterList", cmd, "CustomerMaster");
                if (dt.Rows.Count > 0)
                {
                    lstCustomer = (from DataRow dr in dt.Rows
                                   select new CustomerModel()
                                   {
                                       CustPkId = decrypt.EncryptStringAES(dr["CustPkId"].ToString()),
                                       CustomerName = dr["CustomerName"].ToString(),
                                   }).ToList();

                }

                return lstCustomer;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    objCustomer.ErrorMsg = objComm.ErrorFun();
                    lstCustomer.Add(objCustomer);
                }
                return lstCustomer;
            }
        }

        /// <summary>
        /// Loads one customer for the edit form and for SaveDscDetails, which reads the scheme,
        /// party, account and mandate fields from it. CustPkId, CustomerId and accountNumber come
        /// back encrypted, so callers decrypt them before use, as SaveDscDetails does. If the first
        /// cursor is empty the model keeps its defaults. Unlike the list methods, a failure is
        /// logged, written into objCustomer.ErrorMsg and then rethrown.
        /// </summary>
        public CustomerModel GetEditedCustomerMasterValues(string CustomerId)
        {

            DataSet ds;


            DataTable dt;
            DataTable dt2;
            CustomerModel obj = new CustomerModel();
            try
            {

                CustomerId = decrypt.DecryptStringAES(CustomerId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_CUSTPKID", OracleDbType.Int32).Value = Convert.ToInt32(CustomerId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Two cursors: the customer row first, then the signatory row.
                ds = ClsOracleDataBase.GetDataSet("GetEditedcustomermasterById", cmd);
                dt = ds.Tables[0];
                dt2 = ds.Tables[1];
                if (dt.Rows.Count > 0)
                {
                    obj.CustPkId = decrypt.EncryptStringAES(dt.Rows[0]["CustPkId"].ToString());
                    obj.CustomerId = decrypt.EncryptStringAES(dt.Rows[0]["CustomerId"].ToString());
                    obj.BranchName = dt.Rows[0]["BranchName"].ToString();
                    obj.CustomerName = dt.Rows[0]["CustomerName"].ToString();
                    obj.GSTIN = dt.Rows[0]["GSTIN"].ToString();
                    obj.ContactPerson = dt.Rows[0]["ContactPerson"].ToString();
                    obj.CorporationCode = dt.Rows[0]["CorporationCode"].ToString();
                    obj.DateOfEshtablishment = (dt.Rows[0]["DateOfEstablishment"].ToString()) != "" ? Convert.ToDateTime(dt.Rows[0]["DateOfEstablishment"]).ToString("yyyy-MM-dd") : "";
                    obj.Description = dt.Rows[0]["Description"].ToString();
                    // Status codes become labels: 1 is Active, 2 is Pending, and anything else,
                    // including empty, is Inactive.
                    obj.Status = Convert.ToString(dt.Rows[0]["status"]) == "1" ? "Active" : Convert.ToString(dt.Rows[0]["status"]) == "2" ? "Pending" : "Inactive";
                    obj.ReviewStatus = dt.Rows[0]["ReviewStatus"].ToString() != "" ? Convert.ToInt32(dt.Rows[0]["ReviewStatus"]) : 0;




                    obj.CreatedBy = Convert.ToInt32(dt.Rows[0]["CreatedBy"]);
                    // A customer that was never updated reports its creator as UpdatedBy.
                    obj.UpdatedBy = Convert.ToInt32(dt.Rows[0]["UPDATEDBY"] == DBNull.Value ? dt.Rows[0]["CreatedBy"] : dt.Rows[0]["UPDATEDBY"]);
                    obj.uniqueMessageId = dt.Rows[0]["UNIQUEMESSAGEID"].ToString();
                    // MESSAGEDATETIME is parsed without an empty check. So are CreatedBy,
                    // NUMBEROFSIGNATORIES and the country, state and city ids. A null in any of
                    // these makes the whole load throw.
                    obj.messageDateTime = Convert.ToDateTime(dt.Rows[0]["MESSAGEDATETIME"].ToString());
                    obj.schemeCode = dt.Rows[0]["SCHEMECODE"].ToString();
                    obj.intiatingPartyName = dt.Rows[0]["INTIATINGPARTYNAME"].ToString();
                    obj.intiatingPartyId = dt.Rows[0]["INTIATINGPARTYID"].ToString();
                    obj.processId = dt.Rows[0]["PROCESSID"].ToString();
                    obj.transactionType = dt.Rows[0]["TRANSACTIONTYPE"].ToString();
                    obj.accountNumber = dt.Rows[0]["ACCOUNTNUMBER"].ToString() == "" ? "" : decrypt.EncryptStringAES(dt.Rows[0]["ACCOUNTNUMBER"].ToString());
                    obj.accountHolderName = dt.Rows[0]["ACCOUNTHOLDERNAME"].ToString();
                    obj.accountType = dt.Rows[0]["ACCOUNTTYPE"].ToString();
                    obj.financialInstitution = dt.Rows[0]["FINANCIALINSTITUTION"].ToString();
                    obj.iFSCCode = dt.Rows[0]["IFSCCODE"].ToString();
                    obj.mandateId = dt.Rows[0]["MANDATEID"].ToString();
                    obj.numberOfSignatories = Convert.ToInt32(dt.Rows[0]["NUMBEROFSIGNATORIES"].ToString());
                    obj.purposeEnrl = dt.Rows[0]["PURPOSEOFENROLLMENT"].ToString();
                    obj.memFld = dt.Rows[0]["MEMFLD"].ToString();
                    obj.CountryId = Convert.ToInt32(dt.Rows[0]["CountryId"].ToString());
                    obj.StateId = Convert.ToInt32(dt.Rows[0]["StateId"].ToString());
                    obj.CityId = Convert.ToInt32(dt.Rows[0]["CityId"].ToString());
                    obj.dbtMissionSchemeCode = dt.Rows[0]["dbtMissionSchemeCode"].ToString();
                    // Blank SchemeHeadId maps to 0, blank TransactionProcess to 1, and blank OTP
                    // or DSC flags to 0.
                    obj.SchemeHeadId = dt.Rows[0]["SchemeHeadId"].ToString() == "" ? 0 : Convert.ToInt32(dt.Rows[0]["SchemeHeadId"].ToString());
                    obj.CustomerType = dt.Rows[0]["CustomerType"].ToString();
                    obj.ModelType = dt.Rows[0]["ModelType"].ToString();
                    obj.TransactionProcess = Convert.ToInt32((dt.Rows[0]["TransactionProcess"].ToString()) == "" ? "1" : dt.Rows[0]["TransactionProcess"].ToString());

                    
                    obj.EnableOTP = dt.Rows[0]["ISOTPENABLED"].ToString() == "" ? 0 : Convert.ToInt32(dt.Rows[0]["ISOTPENABLED"].ToString());
                    obj.EnableDSC = dt.Rows[0]["ISDSCENABLED"].ToString() == "" ? 0 : Convert.ToInt32(dt.Rows[0]["ISDSCENABLED"].ToString());


                    // BODTime is stored as text such as "09:30" and split on the colon into hour
                    // "09" and minute "30". A blank value sets BODTime to null. A value with no
                    // colon has no second part, so indexing it throws.
                    string strBodTime = dt.Rows[0]["BODTime"].ToString();
                    if (strBodTime != "")
                    {
                        string[] BodTime = strBodTime.Split(':');

                        obj.BODTime.hour = BodTime[0].ToString();
                        obj.BODTime.minute = BodTime[1].ToString();
                    }
                    else
                    {
                        obj.BODTime = null;
                    }
                    // Same rule for EODTime: "18:00" gives hour "18" and minute "00", and blank
                    // gives null.
                    string strEodTime = dt.Rows[0]["EODTime"].ToString();
                    if (strEodTime != "")
                    {
                        string[] EodTime = strEodTime.Split(':');
                        obj.EODTime.hour = EodTime[0].ToString();
                        obj.EODTime.minute = EodTime[1].ToString();
                    }
                    else
                    {
                        obj.EODTime = null;
                    }

                    // A null or empty customertranstype maps to 0.
                    obj.customertranstype = !string.IsNullOrEmpty(dt.Rows[0]["customertranstype"].ToString()) ? Convert.ToInt32(dt.Rows[0]["customertranstype"].ToString()) : 0;
                }
                // Only the first signatory row is read. Mobile, email and customer id are
                // encrypted when non-empty, as in GetDsc.
                if (dt2.Rows.Count > 0)
                {
                    signatories signatories = new signatories();
                    signatories.partyName = dt2.Rows[0]["PARTYNAME"].ToString();

                    signatories.certificateNumber = dt2.Rows[0]["CERTIFICATENUMBER"].ToString();
                    signatories.certificateIssuer = dt2.Rows[0]["CERTIFICATEISSUER"].ToString();
                    signatories.certificateThumbPrint = dt2.Rows[0]["CERTIFICATETHUMBPRINT"].ToString();
                    // DuplicateCertificateThumbPrint starts as a copy of the stored thumbprint.
                    signatories.DuplicateCertificateThumbPrint = signatories.certificateThumbPrint;
                    signatories.aadharNumber = dt2.Rows[0]["AADHARNUMBER"].ToString();
                    signatories.panNumber = dt2.Rows[0]["PANNUMBER"].ToString();
                    signatories.designation = dt2.Rows[0]["DESIGNATION"].ToString();
                    signatories.department = dt2.Rows[0]["DEPARTMENT"].ToString();
                    signatories.subDepartment = dt2.Rows[0]["SUBDEPARTMENT"].ToString();
                    signatories.streetName = dt2.Rows[0]["STREETNAME"].ToString();
                    signatories.buildingNumber = dt2.Rows[0]["BUILDINGNUMBER"].ToString();
                    signatories.postalCode = dt2.Rows[0]["POSTALCODE"].ToString();
                    signatories.townName = dt2.Rows[0]["TOWNNAME"].ToString();
                    signatories.districtCensusCode = dt2.Rows[0]["DISTRICTCENSUSCODE"].ToString();
                    signatories.stateCensusCode = dt2.Rows[0]["STATECENSUSCODE"].ToString();
                    signatories.phoneNumber = dt2.Rows[0]["PHONENUMBER"].ToString();
                    signatories.mobileNumber = dt2.Rows[0]["MOBILENUMBER"].ToString() == "" ? "" : decrypt.EncryptStringAES(dt2.Rows[0]["MOBILENUMBER"].ToString());
                    signatories.emailAddress = dt2.Rows[0]["EMAILADDRESS"].ToString() == "" ? "" : decrypt.EncryptStringAES(dt2.Rows[0]["EMAILADDRESS"].ToString());
                    signatories.minAmtDbtTran = Convert.ToInt32(dt2.Rows[0]["MINAMTDBTTRAN"].ToString());
                    signatories.maxAmtDbtTran = Convert.ToInt32(dt2.Rows[0]["MAXAMTDBTTRAN"].ToString());

                    signatories.CustIdForDsc = dt2.Rows[0]["CUSTPKID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dt2.Rows[0]["CUSTPKID"].ToString());

                }
               
            }
            catch (Exception ex)
            {
                // Logs the error before fetching the error text. throw ex then rethrows the same
                // exception, but its stack trace restarts at this method.
                CommanCls.logerrors("CustomerMasterOrclBAL", "GetEditedCustomerMasterValues", ex);
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    objCustomer.ErrorMsg = objComm.ErrorFun();
                }
                throw ex;
                
            }

            return obj;
        }
        
        /// <summary>
        /// Paged list for the GLMS screens, with a third cursor holding signatory rows. Unlike
        /// GetCustomerMaster, the optional filters are decrypted only when not null, and the
        /// corporation code is fixed rather than taken from the caller. ModelType is sent without
        /// the blank-to-null mapping. Ids and account numbers are encrypted in the result.
        /// </summary>
        public List<CustomerModel> GetCustomerMasterGLMS(string Userid, string editCustomerId, string PageNo, string PageSize, string CustomerName, string GSTIN, string CorpCode, string ModelType, string CreatedBy, DateTime? CreateDate, string requestType, string status, string SortOrder)
        {

            System.Text.ASCIIEncoding objEncoder = new System.Text.ASCIIEncoding();
            Userid = decrypt.DecryptStringAES(Userid);
            editCustomerId = decrypt.DecryptStringAES(editCustomerId);
            PageNo = decrypt.DecryptStringAES(PageNo);
            PageSize = decrypt.DecryptStringAES(PageSize);
            if (CustomerName != null) { CustomerName = decrypt.DecryptStringAES(CustomerName); }
            if (GSTIN != null) { GSTIN = decrypt.DecryptStringAES(GSTIN); }
            if (CorpCode != null) { CorpCode = decrypt.DecryptStringAES(CorpCode); }
            if (ModelType != null) { ModelType = decrypt.DecryptStringAES(ModelType); }
            if (CreatedBy != null) { CreatedBy = decrypt.DecryptStringAES(CreatedBy); }
            if (requestType != null) { requestType = decrypt.DecryptStringAES(requestType); }
            if (status != null) { status = decrypt.DecryptStringAES(status); }
            if (SortOrder != null) { SortOrder = decrypt.DecryptStringAES(SortOrder); }

            List<CustomerModel> lstCustomer = new List<CustomerModel>();
            List<signatories> lstSignatory = new List<signatories>();
            try
            {
                
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(editCustomerId);
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                cmd.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = CustomerName == "" ? null : CustomerName;
                cmd.Parameters.Add("v_GSTIN", OracleDbType.Varchar2).Value = GSTIN == "" ? null : GSTIN;
                // A fixed literal. The caller's CorpCode is decrypted but not sent.
                cmd.Parameters.Add("v_CorporationCode", OracleDbType.Varchar2).Value = "MMNUP";
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = CreatedBy == "" ? null : CreatedBy;
                cmd.Parameters.Add("v_CreateDate", OracleDbType.Date).Value = CreateDate;
                cmd.Parameters.Add("v_ModelType", OracleDbType.Varchar2).Value = ModelType;
                cmd.Parameters.Add("v_requestType", OracleDbType.Varchar2).Value = requestType == "" ? null : requestType;
                cmd.Parameters.Add("v_status", OracleDbType.Varchar2).Value = status == "" ? null : status;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = SortOrder == "" ? null : SortOrder;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet Customerdataset1 = ClsOracleDataBase.GetDataSet("GetCustomerMasterGLMS", cmd);
                // Tables in cursor order: page rows, the one-row total count, then signatories.
                DataTable dt = Customerdataset1.Tables[0];
                DataTable dt1 = Customerdataset1.Tables[1];
                DataTable dt2 = Customerdataset1.Tables[2];
                if (dt.Rows.Count > 0)
                {

                    // Each row becomes one model, and the total from dt1 is copied into every
                    // model. CustomerId and accountNumber are encrypted only when non-empty.
                    foreach (DataRow dr in dt.Rows)
                    {
                        CustomerModel customer = new CustomerModel();
                        customer.CustPkId = decrypt.EncryptStringAES(dr["CustPkId"].ToString());
                        customer.CustomerId = dr["CustomerId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["CustomerId"].ToString());
                        customer.BranchName = dr["BranchName"].ToString();
                        customer.CustomerName = dr["CustomerName"].ToString();
                        customer.GSTIN = dr["GSTIN"].ToString();
                        customer.ContactPerson = dr["ContactPerson"].ToString();
                        customer.CorporationCode = dr["CorporationCode"].ToString();
                        customer.DateOfEshtablishment = (dr["DateOfEstablishment"].ToString()) != "" ? Convert.ToDateTime(dr["DateOfEstablishment"]).ToString("yyyy-MM-dd") : "";
                        customer.Description = dr["Description"].ToString();
                        customer.Status = Convert.ToString(dr["statusValue"]);
                        // Blank CreatedBy and UpdatedBy map to 0.
                        customer.CreatedBy = Convert.ToInt32((dr["CreatedBy"].ToString() != "") ? dr["CreatedBy"].ToString() : "0");
                        customer.UpdatedBy = Convert.ToInt32((dr["UpdatedBy"].ToString() != "") ? dr["UpdatedBy"].ToString() : "0");
                        customer.CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt");
                        customer.CreatedName = dr["CreatedName"].ToString();
                        customer.UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt");
                        customer.UpdatedName = dr["UpdatedName"].ToString();
                        customer.DateCreated = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd");
                        customer.IsCustomerDisable = false;
                        customer.ReviewStatus = dr["ReviewStatus"].ToString() != "" ? Convert.ToInt32(dr["ReviewStatus"]) : 0;


                        customer.SweepChargereviewstatus = Convert.ToInt32(dr["SweepChargereviewstatus"]);
                        customer.SweepChargeStatus = dr["SweepChargeStatus"].ToString();
                        customer.CustomerListCount = Convert.ToInt32(dt1.Rows[0]["count"].ToString());
                        customer.RequestType = dr["RequestType"].ToString();
                        customer.AddtlInf = dr["ReasonNarration"].ToString();
                        customer.CountryId = Convert.ToInt32(dr["CountryId"].ToString());
                        customer.StateId = Convert.ToInt32(dr["StateId"].ToString());
                        customer.CityId = Convert.ToInt32(dr["CityId"].ToString());
                        customer.Country = dr["Countryname"].ToString();
                        customer.State = dr["StateName"].ToString();
                        customer.City = dr["CityName"].ToString();
                        customer.Schemename = dr["Schemename"].ToString();
                        customer.DscStatus = dr["DscStatus"].ToString();
                        customer.DscReviewStatus = dr["DscReviewStatus"].ToString();
                        customer.CustomerType = dr["CustomerType"].ToString();
                        customer.ModelType = dr["ModelType"].ToString();
                        // TransactionProcess, SweepChargereviewstatus and numberOfSignatories are
                        // converted directly, so a null in any of them throws into the catch and
                        // yields the error entry.
                        customer.TransactionProcess = Convert.ToInt32(dr["TransactionProcess"]);



                        customer.intiatingPartyId = dr["intiatingPartyId"].ToString();
                        customer.intiatingPartyName = dr["intiatingPartyName"].ToString();
                        customer.accountNumber = dr["accountNumber"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["accountNumber"].ToString());
                        customer.accountHolderName = dr["accountHolderName"].ToString();
                        customer.accountType = dr["accountType"].ToString();
                        customer.financialInstitution = dr["financialInstitution"].ToString();
                        customer.iFSCCode = dr["iFSCCode"].ToString();
                        customer.purposeEnrl = dr["PURPOSEOFENROLLMENT"].ToString();
                        customer.mandateId = dr["mandateId"].ToString();
                        customer.numberOfSignatories = Convert.ToInt32(dr["numberOfSignatories"].ToString());


                        customer.customertranstype = !string.IsNullOrEmpty(dr["customertranstype"].ToString()) ? Convert.ToInt32(dr["customertranstype"].ToString()) : 0;

                        // Blank times become empty hour and minute strings here, not a null object
                        // as in GetEditedCustomerMasterValues. A present value is split on the
                        // colon, so "09:30" gives "09" and "30".
                        string strBodTime = dr["BODTime"].ToString();
                        if (strBodTime != "")
                        {
                            string[] BodTime = strBodTime.Split(':');

                            customer.BODTime.hour = BodTime[0].ToString();
                            customer.BODTime.minute = BodTime[1].ToString();
                        }
                        else
                        {
                            customer.BODTime.hour = "";
                            customer.BODTime.minute = "";
                        }
                        string strEodTime = dr["EODTime"].ToString();
                        if (strEodTime != "")
                        {
                            string[] EodTime = strEodTime.Split(':');
                            customer.EODTime.hour = EodTime[0].ToString();
                            customer.EODTime.minute = EodTime[1].ToString();
                        }
                        else
                        {
                            customer.EODTime.hour = "";
                            customer.EODTime.minute = "";
                        }

                        lstCustomer.Add(customer);
                    }
                }
                // Signatory rows are parsed with the same rules as GetDsc. Dates use yyyy-MM-dd,
                // blank debit limits become 0, and mobile, email and customer id are encrypted
                // when present.
                if (dt2.Rows.Count > 0)
                {
                     
                    foreach (DataRow dr in dt2.Rows)
                    {
                        signatories customerSign = new signatories();


                        customerSign.startDate = (dr["STARTDATE"].ToString()) != "" ? Convert.ToDateTime(dr["STARTDATE"]).ToString("yyyy-MM-dd") : "";
                        customerSign.endDate = (dr["ENDDATE"].ToString()) != "" ? Convert.ToDateTime(dr["ENDDATE"]).ToString("yyyy-MM-dd") : "";
                        customerSign.partyName = dr["PARTYNAME"].ToString();
                        customerSign.certificateNumber = dr["CERTIFICATENUMBER"].ToString();
                        customerSign.certificateIssuer = dr["CERTIFICATEISSUER"].ToString();
                        customerSign.certificateThumbPrint = dr["CERTIFICATETHUMBPRINT"].ToString() == "" ? "" : dr["CERTIFICATETHUMBPRINT"].ToString();
                        customerSign.DuplicateCertificateThumbPrint = dr["CERTIFICATETHUMBPRINT"].ToString() == "" ? "" : dr["CERTIFICATETHUMBPRINT"].ToString();
                        customerSign.aadharNumber = dr["AADHARNUMBER"].ToString();
                        customerSign.panNumber = dr["PANNUMBER"].ToString();
                        customerSign.designation = dr["DESIGNATION"].ToString();
                        customerSign.department = dr["DEPARTMENT"].ToString();
                        customerSign.subDepartment = dr["SUBDEPARTMENT"].ToString();
                        customerSign.streetName = dr["STREETNAME"].ToString();
                        customerSign.buildingNumber = dr["BUILDINGNUMBER"].ToString();
                        customerSign.postalCode = dr["POSTALCODE"].ToString();
                        customerSign.townName = dr["TOWNNAME"].ToString();
                        customerSign.districtCensusCode = dr["DISTRICTCENSUSCODE"].ToString();
                        customerSign.stateCensusCode = dr["STATECENSUSCODE"].ToString();
                        customerSign.phoneNumber = dr["PHONENUMBER"].ToString();
                        customerSign.mobileNumber = dr["MOBILENUMBER"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["MOBILENUMBER"].ToString());
                        customerSign.emailAddress = dr["EMAILADDRESS"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["EMAILADDRESS"].ToString());
                        customerSign.minAmtDbtTran = dr["MINAMTDBTTRAN"].ToString() == "" ? 0 : Convert.ToInt32(dr["MINAMTDBTTRAN"]);
                        customerSign.maxAmtDbtTran = dr["MAXAMTDBTTRAN"].ToString() == "" ? 0 : Convert.ToInt32(dr["MAXAMTDBTTRAN"]);
                        customerSign.CustIdForDsc = dr["CUSTPKID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["CUSTPKID"].ToString());


                        lstSignatory.Add(customerSign);
                    }
                }
                return lstCustomer;
            }
            catch (Exception ex)
            {
                // Logs the error, then adds the error entry as GetCustomerMaster does.
                CommanCls.logerrors("CustomerMasterOrclBAL", "GetCustomerMasterGLMS", ex);
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    objCustomer.ErrorMsg = objComm.ErrorFun();
                    lstCustomer.Add(objCustomer);
                }
                return lstCustomer;
                
            }

        }
        #region Customer Bulk Authorize
        /// <summary>
        /// Applies one authorize status to every customer in the list, making one
        /// BulkCustomerAuthorize call per customer with that customer's own ReviewStatus. CustPkId
        /// must arrive plain, while UserId arrives encrypted. Calls already made are not undone
        /// here if a later one throws, and the remaining customers are skipped. The result is empty
        /// on success and ErrorFun's text on failure.
        /// </summary>
        public string CustomerBulkAuthorize(List<CustomerModel> listCustomer, string UserId, string AuthorizeStatus)
        {
            string result = "";

            try
            {
                string UserIdD = decrypt.DecryptStringAES(UserId);



                if (listCustomer.Count > 0)
                {

                    for (int i = 0; i < listCustomer.Count; i++)
                    {

                        // This local command shadows the cmd field, so the loop leaves the field
                        // as it was.
                        OracleCommand cmd = new OracleCommand();
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("v_CustPkId", Convert.ToInt32(listCustomer[i].CustPkId));
                        cmd.Parameters.Add("v_ReviewStatus", listCustomer[i].ReviewStatus);
                        cmd.Parameters.Add("v_Status", Convert.ToInt32(AuthorizeStatus));
                        cmd.Parameters.Add("v_UserId", Convert.ToInt32(UserIdD));
                        DataTable dt = ClsOracleDataBase.GetDataTable("BulkCustomerAuthorize", cmd, "");

                    }
                }

                return result;
            }

            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    result = objComm.ErrorFun();

                }
                return result;
            }
        }
        #endregion

        #region Cutomer Master Audit Report

        /// <summary>
        /// Field-level audit trail of one customer for the logged-in user. Action code 1 maps to
        /// Edit, 2 to Delete, and anything else to Add. Errors are rethrown unchanged.
        /// </summary>
        public List<CustomerAuditReport> GetCustomerAuditHistory(string CustPKId, string loginUserId)
        {
            try
            {
                CustPKId = decrypt.DecryptStringAES(CustPKId);
                loginUserId = decrypt.DecryptStringAES(loginUserId);
                List<CustomerAuditReport> lstItems = new List<CustomerAuditReport>();
                cmd = new OracleCommand();
                // Quotes and backslashes are stripped before parsing. A decrypted value that still
                // carries JSON quoting, such as "42" with its quotes, therefore parses as 42.
                cmd.Parameters.Add("v_CustPKId", OracleDbType.Int32).Value = Convert.ToInt32(CustPKId.Replace("\"", "").Replace("\\", ""));
                cmd.Parameters.Add("v_userloginId", OracleDbType.Int32).Value = Convert.ToInt32(loginUserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("UDPGetCutomerAuditHistory", cmd, "CustomerAuditHistory");
                if (dt.Rows.Count > 0)
                {
                    lstItems = (from DataRow dr in dt.Rows
                                select new CustomerAuditReport()
                                {
                                    CustomerName = dr["CustomerName"].ToString(),
                                    fieldValue = dr["fieldName"].ToString(),
                                    oldValue = dr["oldValue"].ToString(),
                                    newValue = dr["newValue"].ToString(),
                                    action = dr["action"].ToString() == "1" ? "Edit" : dr["action"].ToString() == "2" ? "Delete" : "Add",
                                    createdDate = dr["createdDate"].ToString() == "" ? "" : Convert.ToDateTime(dr["createdDate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                    CreatedUser = dr["CreatedBy"].ToString(),
                                    DateCreated = Convert.ToDateTime(dr["createdDate"]).ToString("yyyy-MM-dd"),
                                }).ToList();
                }
                return lstItems;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Customer list for the account-link screens. moduleName is optional: null or empty skips
        /// decryption and is sent as null, and any other value is decrypted first. Ids are
        /// encrypted, and status codes become Active, Pending or Inactive.
        /// </summary>
        public List<CustomerModel> GetCustomerNameForACLINK(string Userid, string editCustomerId, string moduleName)
        {
            Userid = decrypt.DecryptStringAES(Userid);
            editCustomerId = decrypt.DecryptStringAES(editCustomerId);
            moduleName = moduleName == null || moduleName == "" ? "" : decrypt.DecryptStringAES(moduleName);

            DataTable dt;
            List<CustomerModel> lstCustomer = new List<CustomerModel>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(editCustomerId);
                cmd.Parameters.Add("v_moduleName", OracleDbType.Varchar2).Value = (moduleName == "") ?  null : moduleName;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GETCUSTOMERNAMEFORACLINK", cmd, "CustomerMaster");
                if (dt.Rows.Count > 0)
                {
                    lstCustomer = (from DataRow dr in dt.Rows
                                   select new CustomerModel()
                                   {
                                       CustPkId = decrypt.EncryptStringAES(dr["CustPkId"].ToString()),
                                       CustomerId = decrypt.EncryptStringAES(dr["CustomerId"].ToString()),
                                       CustomerName = dr["CustomerName"].ToString(),
                                       Status =  Convert.ToString(dr["status"]) == "1" ? "Active" : Convert.ToString(dr["status"]) == "2" ? "Pending" : "Inactive",
                                   }).ToList();
                }
                return lstCustomer;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterOrclBAL", "GetCustomerNameForACLINK", ex);
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    objCustomer.ErrorMsg = objComm.ErrorFun();
                    lstCustomer.Add(objCustomer);
                }
                return lstCustomer;
            }
        }

        /// <summary>
        /// Same shape as GetCustomerNameForACLINK plus the corporation code. It has no module
        /// filter and logs nothing on failure.
        /// </summary>
        public List<CustomerModel> GetCustomerCorporationCode(string Userid, string editCustomerId)
        {
            Userid = decrypt.DecryptStringAES(Userid);
            editCustomerId = decrypt.DecryptStringAES(editCustomerId);

            DataTable dt;
            List<CustomerModel> lstCustomer = new List<CustomerModel>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(editCustomerId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetCustomerCorporationCode", cmd, "CustomerMaster");
                if (dt.Rows.Count > 0)
                {
                    lstCustomer = (from DataRow dr in dt.Rows
                                   select new CustomerModel()
                                   {
                                       CustPkId = decrypt.EncryptStringAES(dr["CustPkId"].ToString()),
                                       CustomerId = decrypt.EncryptStringAES(dr["CustomerId"].ToString()),
                                       CustomerName = dr["CustomerName"].ToString(),
                                       CorporationCode = dr["corporationcode"].ToString(),
                                       Status = Convert.ToString(dr["status"]) == "1" ? "Active" : Convert.ToString(dr["status"]) == "2" ? "Pending" : "Inactive",
                                   }).ToList();
                }
                return lstCustomer;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    objCustomer.ErrorMsg = objComm.ErrorFun();
                    lstCustomer.Add(objCustomer);

                }
                return lstCustomer;
            }
        }

        /// <summary>
        /// Full, unpaged customer list for export. Compared with GetCustomerMaster it also encrypts
        /// ids, email and mobile, and it leaves CustomerListCount unset because no count cursor is
        /// requested.
        /// </summary>
        public List<CustomerModel> GetCustomerMasterExport(string Userid)
        {
            Userid = decrypt.DecryptStringAES(Userid);
            DataTable dt;
            List<CustomerModel> lstCustomer = new List<CustomerModel>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetCustomerMasterForExport", cmd, "CustomerMaster");
                if (dt.Rows.Count > 0)
                {
                    lstCustomer = (from DataRow dr in dt.Rows
                                   select new CustomerModel()
                                   {
                                       CustPkId = dr["CustPkId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["CustPkId"].ToString()),
                                       CustomerId = dr["CustomerId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["CustomerId"].ToString()),
                                       BranchName = dr["BranchName"].ToString(),
                                       CustomerName = dr["CustomerName"].ToString(),
                                       ContactPerson = dr["ContactPerson"].ToString(),
                                       CorporationCode = dr["CorporationCode"].ToString(),
                                       DateOfEshtablishment = (dr["DateOfEstablishment"].ToString()) != "" ? Convert.ToDateTime(dr["DateOfEstablishment"]).ToString("yyyy-MM-dd") : "",
                                       EmailId = dr["Email"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["Email"].ToString()),
                                       MobileNumber = dr["MobileNumber"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["MobileNumber"].ToString()),
                                       Address1 = dr["Address1"].ToString(),
                                       Address2 = dr["Address2"].ToString(),
                                       CountryId = Convert.ToInt32(dr["CountryId"].ToString()),
                                       StateId = Convert.ToInt32(dr["StateId"].ToString()),
                                       CityId = Convert.ToInt32(dr["CityId"].ToString()),
                                       Pincode = dr["Pincode"].ToString(),
                                       Description = dr["Description"].ToString(),
                                       Country = dr["Countryname"].ToString(),
                                       State = dr["StateName"].ToString(),
                                       City = dr["CityName"].ToString(),
                                       SweepChargeId = Convert.ToInt32(dr["SweepChargeId"]),
                                       SweepChargeType = dr["SweepChargeType"].ToString(),
                                       Rate = Convert.ToString(dr["Rate"]),
                                       Status = Convert.ToString(dr["statusValue"]),
                                       CreatedBy = Convert.ToInt32((dr["CreatedBy"].ToString() != "") ? dr["CreatedBy"].ToString() : "0"),
                                       CreatedDate = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                       CreatedName = dr["CreatedName"].ToString(),
                                       UpdatedDate = dr["updateddate"].ToString() == "" ? "" : Convert.ToDateTime(dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt"),
                                       UpdatedName = dr["UpdatedName"].ToString(),
                                       DateCreated = dr["sortdate"].ToString() == "" ? "" : Convert.ToDateTime(dr["sortdate"]).ToString("yyyy-MM-dd"),
                                       IsCustomerDisable = false,
                                       ReviewStatus = dr["ReviewStatus"].ToString() != "" ? Convert.ToInt32(dr["ReviewStatus"]) : 0,
                                       SweepExecutionApproval = dr["sweepexecutionapproval"].ToString(),
                                       FundDisbursementApproval = dr["funddisbursementapproval"].ToString(),
                                       SweepChargereviewstatus = Convert.ToInt32(dr["SweepChargereviewstatus"]),
                                       SweepChargeStatus = dr["SweepChargeStatus"].ToString(),
                                       RequestType = dr["RequestType"].ToString(),
                                   }).ToList();
                }
                return lstCustomer;
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    objCustomer.ErrorMsg = objComm.ErrorFun();
                    lstCustomer.Add(objCustomer);
                }
                return lstCustomer;
            }
        }

        /// <summary>
        /// Two-step save for GLMS customers. The encrypted fields are decrypted first.
        /// CheckCustomerGSTandId then checks the ids and GSTIN, and if it reports a message, that
        /// message is returned and nothing is saved. Otherwise SaveCustomerMasterDetailsGlms stores
        /// the full record, including BOD and EOD times as HH:mm text. The Status and ReviewStatus
        /// pair then chooses the user message, as in SaveCustomerMasterDetails.
        /// </summary>
        public CustomerModel SaveCustomerMasterDetailsGlms(CustomerModel objcustomer)
        {
            try
            {

                // msg is cleared first so the later check depends only on what
                // CheckCustomerGSTandId returns.
                objcustomer.msg = "";
                // Each field is null-guarded so an unset field stays null instead of being passed
                // to the decryptor.
                objcustomer.LoggedInUser = objcustomer.LoggedInUser == null ? null : decrypt.DecryptStringAES(objcustomer.LoggedInUser);
                objcustomer.CustPkId = objcustomer.CustPkId == null ? null : decrypt.DecryptStringAES(objcustomer.CustPkId);
                objcustomer.CustomerId = objcustomer.CustomerId == null ? null : decrypt.DecryptStringAES(objcustomer.CustomerId);
                objcustomer.accountNumber = objcustomer.accountNumber == null ? null : decrypt.DecryptStringAES(objcustomer.accountNumber);
                objcustomer.EmailId = objcustomer.EmailId == null ? null : decrypt.DecryptStringAES(objcustomer.EmailId);
                objcustomer.MobileNumber = objcustomer.MobileNumber == null ? null : decrypt.DecryptStringAES(objcustomer.MobileNumber);

                string strtime = "";
                string edtime = "";

                // A time counts as absent when the object is null or both parts are null. One null
                // part with the other set reaches .Length and throws into the catch.
                if (objcustomer.BODTime == null ||(objcustomer.BODTime.hour == null && objcustomer.BODTime.minute == null))
                {
                    strtime = "";
                }
                else
                {
                    // Single digits are zero-padded: hour "9" and minute "5" become "09:05".
                    // Two-digit parts pass unchanged.
                    objcustomer.BODTime.hour = objcustomer.BODTime.hour.Length == 1 ? "0" + objcustomer.BODTime.hour : objcustomer.BODTime.hour;
                    objcustomer.BODTime.minute = objcustomer.BODTime.minute.Length == 1 ? "0" + objcustomer.BODTime.minute : objcustomer.BODTime.minute;

                    strtime = objcustomer.BODTime.hour + ":" + objcustomer.BODTime.minute;
                }


                if (objcustomer.EODTime == null || (objcustomer.EODTime.hour == null && objcustomer.EODTime.minute == null))
                {
                    edtime = "";
                }
                else
                {
                    objcustomer.EODTime.hour = objcustomer.EODTime.hour.Length == 1 ? "0" + objcustomer.EODTime.hour : objcustomer.EODTime.hour;
                    objcustomer.EODTime.minute = objcustomer.EODTime.minute.Length == 1 ? "0" + objcustomer.EODTime.minute : objcustomer.EODTime.minute;

                    edtime = objcustomer.EODTime.hour + ":" + objcustomer.EODTime.minute;
                }

                cmd = new OracleCommand();
                cmd = new OracleCommand();

                // The pre-save check sends only the id, customer id and GSTIN, and returns its
                // answer in a message cursor.
                cmd.Parameters.Add("v_CustPkId", OracleDbType.Int32).Value = objcustomer.CustPkId;
                cmd.Parameters.Add("v_CustomerId", OracleDbType.Varchar2).Value = objcustomer.CustomerId;
                cmd.Parameters.Add("v_GSTIN", OracleDbType.Varchar2).Value = objcustomer.GSTIN;
                  
                    cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable dtcstVal = ClsOracleDataBase.GetDataTable("CheckCustomerGSTandId", cmd, "CustomerMaster");


                // If the first row's message is non-empty, it becomes msg, which skips the save
                // below and is returned to the caller.
                if (dtcstVal.Rows.Count > 0)
                {
                    objcustomer.msg = dtcstVal.Rows[0]["message"].ToString();
                }

                if (objcustomer.msg == "")
                {

                    // A new command for the save, because the check's parameters sit on the
                    // previous one.
                    cmd = null;
                    cmd = new OracleCommand();

                    cmd.Parameters.Add("v_CustPkId", OracleDbType.Int32).Value = objcustomer.CustPkId;
                    cmd.Parameters.Add("v_CustomerType", OracleDbType.Varchar2).Value = objcustomer.CustomerType;
                    cmd.Parameters.Add("v_CustomerId", OracleDbType.Varchar2).Value = objcustomer.CustomerId;
                    cmd.Parameters.Add("v_BranchName", OracleDbType.Varchar2).Value = objcustomer.BranchName;
                    cmd.Parameters.Add("v_CustomerName", OracleDbType.Varchar2).Value = objcustomer.CustomerName;
                    cmd.Parameters.Add("v_GSTIN", OracleDbType.Varchar2).Value = objcustomer.GSTIN;
                    cmd.Parameters.Add("v_ContactPerson", OracleDbType.Varchar2).Value = objcustomer.ContactPerson;
                    cmd.Parameters.Add("v_CorporationCode", OracleDbType.Varchar2).Value = objcustomer.CorporationCode;
                    cmd.Parameters.Add("v_DateOfEshtablishment", OracleDbType.Varchar2).Value = objcustomer.DateOfEshtablishment;
                    cmd.Parameters.Add("v_Description", OracleDbType.Varchar2).Value = objcustomer.Description;
                    cmd.Parameters.Add("v_createdBy", OracleDbType.Varchar2).Value = objcustomer.LoggedInUser;
                    cmd.Parameters.Add("v_updtedBy", OracleDbType.Varchar2).Value = objcustomer.LoggedInUser;
                    cmd.Parameters.Add("v_isActive", OracleDbType.Int32).Value = objcustomer.Status;
                    cmd.Parameters.Add("v_REVIEWSTATUS", OracleDbType.Int32).Value = objcustomer.ReviewStatus;
                    cmd.Parameters.Add("v_loggedInUser", OracleDbType.Int32).Value = Convert.ToInt32(objcustomer.LoggedInUser);
                    cmd.Parameters.Add("v_uniqueMessageId", OracleDbType.Varchar2).Value = objcustomer.uniqueMessageId;
                    cmd.Parameters.Add("v_messageDateTime", OracleDbType.Varchar2).Value = objcustomer.messageDateTime;
                    cmd.Parameters.Add("v_intiatingPartyName", OracleDbType.Varchar2).Value = objcustomer.intiatingPartyName;
                    cmd.Parameters.Add("v_intiatingPartyId", OracleDbType.Varchar2).Value = objcustomer.intiatingPartyId;
                    cmd.Parameters.Add("v_processId", OracleDbType.Varchar2).Value = objcustomer.processId;
                    cmd.Parameters.Add("v_transactionType", OracleDbType.Varchar2).Value = objcustomer.transactionType;
                    cmd.Parameters.Add("v_accountNumber", OracleDbType.Varchar2).Value = objcustomer.accountNumber;
                    cmd.Parameters.Add("v_accountHolderName", OracleDbType.Varchar2).Value = objcustomer.accountHolderName;
                    cmd.Parameters.Add("v_accountType", OracleDbType.Varchar2).Value = objcustomer.accountType;
                    cmd.Parameters.Add("v_financialInstitution", OracleDbType.Varchar2).Value = objcustomer.financialInstitution;
                    cmd.Parameters.Add("v_iFSCCode", OracleDbType.Varchar2).Value = objcustomer.iFSCCode;
                    cmd.Parameters.Add("v_numberOfSignatories", OracleDbType.Varchar2).Value = objcustomer.numberOfSignatories;
                    cmd.Parameters.Add("v_purposeEnrl", OracleDbType.Varchar2).Value = objcustomer.purposeEnrl;
                    cmd.Parameters.Add("v_mandateId", OracleDbType.Varchar2).Value = objcustomer.mandateId;
                    cmd.Parameters.Add("v_memFld", OracleDbType.Varchar2).Value = objcustomer.memFld;

                    cmd.Parameters.Add("v_CountryId", OracleDbType.Int32).Value = objcustomer.CountryId;
                    cmd.Parameters.Add("v_StateId", OracleDbType.Int32).Value = objcustomer.StateId;
                    cmd.Parameters.Add("v_CityId", OracleDbType.Int32).Value = objcustomer.CityId;
                    cmd.Parameters.Add("v_SchemeHeadId", OracleDbType.Int32).Value = objcustomer.SchemeHeadId;
                    cmd.Parameters.Add("v_dbtMissionSchemeCode", OracleDbType.Varchar2).Value = objcustomer.dbtMissionSchemeCode;
                    cmd.Parameters.Add("v_ModelType", OracleDbType.Int32).Value = objcustomer.ModelType;
                    cmd.Parameters.Add("v_TransactionProcess", OracleDbType.Varchar2).Value = objcustomer.TransactionProcess;


                    cmd.Parameters.Add("v_EnableOTP", Convert.ToInt32(objcustomer.EnableOTP));
                    cmd.Parameters.Add("v_EnableDSC", Convert.ToInt32(objcustomer.EnableDSC));


                    // Absent times are sent as empty strings.
                    cmd.Parameters.Add("v_BODTime", OracleDbType.NVarchar2).Value = strtime ?? "";
                    cmd.Parameters.Add("v_EODTime", OracleDbType.NVarchar2).Value = edtime ?? "";
                    cmd.Parameters.Add("v_customertranstype", OracleDbType.Int32).Value = objcustomer.customertranstype;
                    cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    DataTable dtCustomer = ClsOracleDataBase.GetDataTable("SaveCustomerMasterDetailsGlms", cmd, "CustomerMaster");
                    // Same Status and ReviewStatus table as SaveCustomerMasterDetails. Only Status
                    // 1 with ReviewStatus 5 has a side effect beyond the message.
                    if (objcustomer.Status == "2")
                    {
                        objcustomer.msg = "Customer information has been sent to checker for review";
                    }
                    else if (objcustomer.Status == "1" && objcustomer.ReviewStatus == 2 || (objcustomer.Status == "1" && objcustomer.ReviewStatus == 5) || (objcustomer.Status == "0" && objcustomer.ReviewStatus == 8))
                    {
                        objcustomer.msg = "Customer verified Successfully";
                        // On this approval, the DSC file stored for the saved customer is looked
                        // up. For ModelType 2 it is copied into an outgoing folder chosen by
                        // customer type: DBT under the BasePath setting, REAT under the other
                        // base-path setting, each followed by sourseSystemId and the
                        // DSCEnrollmentData subfolder. Other model or customer types copy nothing.
                        if (objcustomer.Status == "1" && objcustomer.ReviewStatus == 5)
                        {
                            OracleCommand newCMD = new OracleCommand();
                            // Uses currentId from the save result, so dtCustomer must have a row
                            // here. GetDSCDetailsForSFTP must also return at least one row.
                            newCMD.Parameters.Add("p_customeId", OracleDbType.Varchar2).Value = dtCustomer.Rows[0]["currentId"].ToString();
                            newCMD.Parameters.Add("p_Data", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                            DataTable dta2 = ClsOracleDataBase.GetDataTable("GetDSCDetailsForSFTP", newCMD, "CustomerMaster");

                            string filepath = dta2.Rows[0]["FILESTORAGEPATH"].ToString();

                            if (dta2.Rows[0]["MODELTYPE"].ToString() == "2" && dta2.Rows[0]["CUSTOMERTYPE"].ToString() == "DBT")
                            {
                                // File.Copy keeps the source file name and throws if the target
                                // already exists. That exception reaches the catch after the save
                                // has already run.
                                File.Copy(filepath, ConfigurationManager.AppSettings["BasePath"].ToString() +  ConfigurationManager.AppSettings["sourseSystemId"].ToString() +@"\DSCEnrollmentData\ToCPSMS\"+( Path.GetFileName(filepath)));

                            }
                            if (dta2.Rows[0]["MODELTYPE"].ToString() == "2" && dta2.Rows[0]["CUSTOMERTYPE"].ToString() == "REAT")
                            {
                                File.Copy(filepath, ConfigurationManager.AppSettings["BasePathMIVIVO"].ToString() + ConfigurationManager.AppSettings["sourseSystemId"].ToString() + @"\DSCEnrollmentData\ToMIVIVO\" + (Path.GetFileName(filepath)));


                            }
                        }

                    }
                    else if (objcustomer.Status == "1" && objcustomer.ReviewStatus == 6 || (objcustomer.Status == "0" && objcustomer.ReviewStatus == 3) || (objcustomer.Status == "1" && objcustomer.ReviewStatus == 9))
                    {
                        objcustomer.msg = "Customer Rejected Successfully";
                    }
                    // CustPkId is replaced by the encrypted currentId only when the save returned
                    // a row. If the check blocked the save, CustPkId stays decrypted.
                    if (dtCustomer.Rows.Count > 0)
                    {
                        objcustomer.CustPkId = decrypt.EncryptStringAES(dtCustomer.Rows[0]["currentId"].ToString());
                    }
                }
                return objcustomer;
            }
            catch (Exception ex)
            {
                // As in the other save, a failure is reported through ErrorMsg rather than by
                // throwing.
                CommanCls.logerrors("CustomerMasterOrclBAL", "SaveCustomerMasterDetailsGlms", ex);
                if (ex.Message != "")
                {
                    CommanCls objComm = new CommanCls();
                    objcustomer.ErrorMsg = objComm.ErrorFun();
                }
                return objcustomer;
            }

        }

        #region Signatory CreateXml
        /// <summary>
        /// Serialises signatories into a &lt;rows&gt;&lt;xmldata&gt;…&lt;/xmldata&gt;&lt;/rows&gt;
        /// document for the CLOB parameter of SaveDscDetails. Free-text fields go through
        /// SecurityElement.Escape, so characters such as &amp; and &lt; become entities. Ids,
        /// numbers, dates and codes are inserted as they are.
        /// </summary>
        public StringBuilder createSignatoriesXml(List<signatories> LstSignatories)
        {
            try
            {
                ASCIIEncoding objEncoder = new ASCIIEncoding();
                DataTable dtfiles = new DataTable();
                StringBuilder str = new StringBuilder();

                str.Append("<rows>");
                OracleCommand cmd = new OracleCommand();

                int i = 0;
                foreach (signatories objCust in LstSignatories)
                {
                    i++;

                    str.Append("<xmldata><DSCSIGNATORIESID>" + objCust.DSCsignatoriesId.ToString() + "</DSCSIGNATORIESID> <startDate>" + objCust.startDate + "</startDate> <endDate>" + objCust.endDate + "</endDate> <partyName>" + SecurityElement.Escape(objCust.partyName) + "</partyName> <certificateNumber>" + objCust.certificateNumber + "</certificateNumber> <certificateIssuer>" + SecurityElement.Escape(objCust.certificateIssuer) + "</certificateIssuer> <certificateThumbPrint>" + objCust.certificateThumbPrint + "</certificateThumbPrint> <aadharNumber>" + objCust.aadharNumber + "</aadharNumber> <panNumber>" + objCust.panNumber + "</panNumber> <designation>" + SecurityElement.Escape(objCust.designation) + "</designation> <department>" + SecurityElement.Escape(objCust.department) + "</department> <subDepartment>" + SecurityElement.Escape(objCust.subDepartment) + "</subDepartment> <streetName>" + SecurityElement.Escape(objCust.streetName) + "</streetName> <buildingNumber>" + SecurityElement.Escape(objCust.buildingNumber) + "</buildingNumber> <postalCode>" + objCust.postalCode + "</postalCode> <townName>" + SecurityElement.Escape(objCust.townName) + "</townName> <districtCensusCode>" + objCust.districtCensusCode + "</districtCensusCode> <stateCensusCode>" + objCust.stateCensusCode + "</stateCensusCode> <phoneNumber>" + objCust.phoneNumber + "</phoneNumber> <mobileNumber>" + objCust.mobileNumber + "</mobileNumber> <emailAddress>" + objCust.emailAddress + "</emailAddress> <minAmtDbtTran>" + objCust.minAmtDbtTran.ToString() + "</minAmtDbtTran> <maxAmtDbtTran>" + objCust.maxAmtDbtTran.ToString() + "</maxAmtDbtTran> <AddCanc>" + objCust.AddCanc + "</AddCanc> <ApprovalStatus>" + objCust.ApprovalStatus + "</ApprovalStatus> <canApproveRecord>" + objCust.canApproveRecord + "</canApproveRecord> </xmldata>");



                    // i counts entries, and </rows> is appended when i reaches a multiple of 1000
                    // or the list size. With 3 entries the tag is appended once, after the third.
                    // An empty list yields only the opening tag.
                    if ((i % 1000) == 0 || i == LstSignatories.Count)
                    {
                        str.Append("</rows>");
                    }
                }

                return str;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }
        #endregion
        #region InsertIntoFileRegisterMIVIVO

        /// <summary>
        /// Registers one generated file by sending a one-row XML as a CLOB to
        /// InsertIntoSftpFileRegister. The row holds the file name, type, affected id, batch id,
        /// local path and remote path. Values are inserted without escaping, so they must not
        /// contain XML markup characters. The result is merged into an empty table, and
        /// SaveDscDetails reads fileid from its first row.
        /// </summary>
        private DataTable insertIntoFileRegisterMIVIVO(string fileName, int id, string fileType, string batchId, string filepath, string sftppath)
        {
            DataTable dtfiles = new DataTable();
            StringBuilder str = new StringBuilder();

            str.Append("<rows>");
            OracleCommand cmd = new OracleCommand();
            int i = 0;
            i++;


            str.Append("<xmldata> <fileName>" + fileName + "</fileName><fileType>" + fileType + "</fileType><afftectedIds>" + id.ToString() + "</afftectedIds><batchid>" + batchId + "</batchid><filePath>" + filepath + "</filePath><sftpFilePath>" + sftppath + "</sftpFilePath></xmldata>");


            str.Append("</rows>");
            cmd = new OracleCommand();
            cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = str.ToString();
            dtfiles.Merge(ClsOracleDataBase.GetDataTable("InsertIntoSftpFileRegister", cmd, ""));

            return dtfiles;
        }
        #endregion
        /// <summary>
        /// Returns the xmlfile column of each row from getDatatoFetchDSCFile, in row order. Errors
        /// are rethrown.
        /// </summary>
        public List<string> getDatatoFetchDSCFile()
        {
            List<string> lstFile = new List<string>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("getDatatoFetchDSCFile", cmd, "AccountMaster");
                foreach (DataRow dr in dt.Rows)
                {
                    string xmlFile = dr["xmlfile"].ToString();
                    lstFile.Add(xmlFile);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lstFile;
        }
        /// <summary>
        /// Districts of one state. The state code arrives encrypted and must decrypt to an integer.
        /// Each row's id and code are parsed as integers, so a blank in either throws.
        /// </summary>
        public List<custdistrictlist> GetDistrictCodeList1(string statelgdcode)
        {
            try
            {
                DataTable dt;
                List<custdistrictlist> lstdist = new List<custdistrictlist>();
                statelgdcode = decrypt.DecryptStringAES(statelgdcode);

                // A local command, which leaves the cmd field untouched.
                var cmd = new OracleCommand();
                cmd.Parameters.Add("v_statelgdcode", OracleDbType.Int32).Value = Convert.ToInt32(statelgdcode);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GetDistrictCodeList", cmd, "");

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Id and LGD code are parsed from text, while the name is kept as text.
                        var obj = new custdistrictlist { districtlgdcodeid = Convert.ToInt32(dr["districtlgdcodeid"].ToString()), districtname = dr["districtname"].ToString(), districtlgdcode = Convert.ToInt32(dr["districtlgdcode"].ToString()) };
                        lstdist.Add(obj);
                    }
                }
                return lstdist;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// All states with id, name and code, parsed the same way as districts. It takes no
        /// arguments.
        /// </summary>
        public List<custstatelist> GetStateCodeList1()
        {
            try
            {
                DataTable Dt;
                List<custstatelist> lststate = new List<custstatelist>();

                var cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output; ;
                Dt = ClsOracleDataBase.GetDataTable("GetStateCodeList", cmd, "");
                if (Dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in Dt.Rows)
                    {
                        var obj = new custstatelist { statelgdcodeid = Convert.ToInt32(dr["statelgdcodeid"].ToString()), statename = dr["statename"].ToString(), statelgdcode = Convert.ToInt32(dr["statelgdcode"].ToString()) };
                        lststate.Add(obj);
                    }
                }
                return lststate;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Schemes for one customer. Unlike most methods here, custId is parsed directly, so it
        /// must arrive as a plain integer string.
        /// </summary>
        public List<Schemelist> GetSchemeNameList(string custId)
        {
            try
            {
                DataTable dt;
                List<Schemelist> lststate = new List<Schemelist>();

                var cmd = new OracleCommand();
                cmd.Parameters.Add("v_custId", OracleDbType.Int32).Value = Convert.ToInt32(custId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output; ;
                dt = ClsOracleDataBase.GetDataTable("GETALLSCHEMES", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        var obj = new Schemelist { SchemeHeadId = Convert.ToInt32(dr["SCHEMEHEADID"].ToString()), Schemename = dr["SCHEMENAME"].ToString() };
                        lststate.Add(obj);
                    }
                }
                return lststate;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads a certificate file into memory and returns X509Certificate2.Thumbprint, the
        /// uppercase hex SHA-1 hash of the certificate. The file must be in a format Import
        /// accepts. Errors are rethrown.
        /// </summary>
        public string RetrieveThumbprint(string fileName)
        {
            string strThumbprint = "";
            try
            {
                //Open file for read
                FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                int cert_length = (int)fs.Length;
                byte[] cert = new byte[(int)cert_length];


                cert_length = fs.Read(cert, 0, cert_length);
                fs.Close();
                X509Certificate2 myCert = new X509Certificate2();
                byte[] cert1 = cert;
                myCert.Import(cert1);
                strThumbprint = myCert.Thumbprint;
                return strThumbprint;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Saves a customer's DSC signatories and produces enrollment request files for the new and
        /// cancelled ones. First, every signatory is stored in one SaveDscDetails call as XML from
        /// createSignatoriesXml. The Add group and the Canc group are then handled the same way:
        /// get a daily sequence, reload the customer, build the request XML from templates, write
        /// and register the file, and send an initiate step to the workflow. Any failure is logged
        /// and returns "Error.".
        /// </summary>
        public string SaveDscDetails(List<signatories> objSign)
        {
            DataTable dtfiles = new DataTable();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_digitalSignatories", OracleDbType.Clob).Value = (objSign == null ? null : createSignatoriesXml(objSign).ToString());
                // The list must hold at least one signatory, whose CustIdForDsc supplies the plain
                // customer id.
                cmd.Parameters.Add("v_custpkid", OracleDbType.Int32).Value = Convert.ToInt32(objSign[0].CustIdForDsc);


                DataTable dt1 = ClsOracleDataBase.GetDataTable("SaveDscDetails", cmd, "CustomerMaster");



                // Only signatories marked Add go into this request. Those marked Canc are handled
                // in the second block, and any others are stored but produce no file.
                if (objSign.Where(o => o.AddCanc == "Add").Count() > 0)
                {


                    List<signatories> obj = objSign.Where(o => o.AddCanc == "Add").ToList();
                    //ProcessFile
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_moduleName", OracleDbType.Varchar2).Value = "DSCEnroll";
                    // The DSCEnroll sequence is read from the first cell of the first row and
                    // becomes the tail of the message id.
                    string strSeqOut = ClsOracleDataBase.GetDataTable("GetDailySeqKeyForModule", cmd, "").Rows[0][0].ToString();
                    // CustIdForDsc is plain here and is encrypted because
                    // GetEditedCustomerMasterValues decrypts its argument.
                    CustomerModel objcustomer = GetEditedCustomerMasterValues(decrypt.EncryptStringAES(objSign[0].CustIdForDsc));

                    string strProcessId = "";




                    // ModelType 1 uses the reatSourseSystemId setting, and any other model uses
                    // sourseSystemId.
                    string sourceSystemId = objcustomer.ModelType == "1" ? ConfigurationManager.AppSettings["reatSourseSystemId"] : ConfigurationManager.AppSettings["sourseSystemId"];


                    string Date = DateTime.Now.ToString("ddMMyyyy");
                    string fileDate = DateTime.Now.ToString("yyyyMMdd");
                    string timeStamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

                    // The process id and message id have the same form: sourceSystemId, then
                    // DSCENRREQ, then ddMMyyyy, then the sequence, joined without separators. With
                    // source AB and sequence 7, that is AB, DSCENRREQ, the eight date digits, then
                    // 7. The same string names the file and serves as the batch id.
                    strProcessId = sourceSystemId + "DSCENRREQ" + Date + strSeqOut;

                    StringBuilder sbrXML = new StringBuilder();
                    // The header template is read from the DscXmlTemplate path, and each bracketed
                    // placeholder is replaced with customer values. A placeholder that is not in
                    // the template leaves the text unchanged.
                    sbrXML.Append(File.ReadAllText(ConfigurationManager.AppSettings["DscXmlTemplate"]));
                    StringBuilder sbrSubXML = new StringBuilder();
                    string strMsgID = sourceSystemId + "DSCENRREQ" + Date + strSeqOut;
                    sbrXML = sbrXML.Replace("[MsgID]", strMsgID);
                    sbrXML = sbrXML.Replace("[CreDtTm]", timeStamp);
                    sbrXML = sbrXML.Replace("[SchmeCd]", objcustomer.schemeCode);
                    sbrXML = sbrXML.Replace("[IntiatingPartyName]", objcustomer.intiatingPartyName);
                    sbrXML = sbrXML.Replace("[IntiatingPartyId]", objcustomer.intiatingPartyId);
                    sbrXML = sbrXML.Replace("[PRcId]", "DSC");
                    sbrXML = sbrXML.Replace("[TxTp]", "ADDN");

                    // accountNumber comes back encrypted from GetEditedCustomerMasterValues and is
                    // decrypted again for the file. An empty value stays empty.
                    sbrXML = sbrXML.Replace("[BBAN]", objcustomer.accountNumber == "" ? "" : decrypt.DecryptStringAES(objcustomer.accountNumber));
                    sbrXML = sbrXML.Replace("[ANm]", objcustomer.accountHolderName);
                    sbrXML = sbrXML.Replace("[Tp]", objcustomer.accountType);
                    sbrXML = sbrXML.Replace("[BrnchId]", objcustomer.iFSCCode);
                    sbrXML = sbrXML.Replace("[FinInstnNm]", objcustomer.financialInstitution);


                    sbrXML = sbrXML.Replace("[mandateid]", objcustomer.mandateId);
                    sbrXML = sbrXML.Replace("[NumberOfSignatories]", objcustomer.numberOfSignatories.ToString());
                    sbrXML = sbrXML.Replace("[PMNT]", "PMNT");



                    StringBuilder str1 = new StringBuilder();

                    foreach (signatories varObjSign in obj)
                    {

                        // The signatory template is appended, then Replace runs over the whole
                        // builder. Earlier blocks have no placeholders left, so only the newly
                        // appended block is filled. For two signatories the builder ends with two
                        // filled blocks in list order.
                        str1.Append(File.ReadAllText(ConfigurationManager.AppSettings["SubDscXmlTemplate"]));

                        str1 = str1.Replace("[startDate]", varObjSign.startDate);
                        str1 = str1.Replace("[endDate]", varObjSign.endDate);
                        str1 = str1.Replace("[partyName]", SecurityElement.Escape(varObjSign.partyName));
                        str1 = str1.Replace("[certificateNumber]", varObjSign.certificateNumber);
                        str1 = str1.Replace("[certificateThumbPrint]", varObjSign.certificateThumbPrint);
                        str1 = str1.Replace("[certificateIssuer]", SecurityElement.Escape(varObjSign.certificateIssuer));
                        str1 = str1.Replace("[aadharNumber]", varObjSign.aadharNumber);
                        str1 = str1.Replace("[panNumber]", varObjSign.panNumber);
                        str1 = str1.Replace("[designation]", SecurityElement.Escape(varObjSign.designation));
                        str1 = str1.Replace("[department]", SecurityElement.Escape(varObjSign.department));
                        str1 = str1.Replace("[subDepartment]", SecurityElement.Escape(varObjSign.subDepartment));
                        str1 = str1.Replace("[streetName]", SecurityElement.Escape(varObjSign.streetName));
                        str1 = str1.Replace("[buildingNumber]", SecurityElement.Escape(varObjSign.buildingNumber));
                        str1 = str1.Replace("[postalCode]", varObjSign.postalCode);
                        str1 = str1.Replace("[townName]", SecurityElement.Escape(varObjSign.townName));
                        str1 = str1.Replace("[districtCensusCode]", varObjSign.districtCensusCode);
                        str1 = str1.Replace("[stateCensusCode]", varObjSign.stateCensusCode);
                        str1 = str1.Replace("[phoneNumber]", varObjSign.phoneNumber);
                        str1 = str1.Replace("[mobileNumber]", varObjSign.mobileNumber);
                        str1 = str1.Replace("[emailAddress]", varObjSign.emailAddress);
                        str1 = str1.Replace("[minAmtDbtTran]", varObjSign.minAmtDbtTran.ToString());
                        str1 = str1.Replace("[maxAmtDbtTran]", varObjSign.maxAmtDbtTran.ToString());

                    }
                    // All signatory blocks go into the single [LoopData] slot of the header.
                    sbrXML = sbrXML.Replace("[LoopData]", str1.ToString());
                    string filepath="";

                    // The local path depends on model and customer type. DBT uses the
                    // sftpReplicaFolderModelTwo root and REAT the sftpReplicaFolder root. Model 1
                    // puts reatSourseSystemId in the path, and model 2 puts sourseSystemId. Any
                    // other combination leaves the path empty.
                    if (objcustomer.ModelType == "1"&&objcustomer.CustomerType.ToString()=="DBT")
                    {

                        filepath = ConfigurationManager.AppSettings["sftpReplicaFolderModelTwo"] + ConfigurationManager.AppSettings["reatSourseSystemId"] + @"/DSCEnrollmentData/ToCPSMS/" + strProcessId + @".xml";
                    }
                    else if (objcustomer.ModelType == "1" && objcustomer.CustomerType.ToString() == "REAT")
                    {

                        filepath = ConfigurationManager.AppSettings["sftpReplicaFolder"] + ConfigurationManager.AppSettings["reatSourseSystemId"] + @"/DSCEnrollmentData/ToMIVIVO/" + strProcessId + @".xml";
                    }
                    else if (objcustomer.ModelType == "2" && objcustomer.CustomerType.ToString() == "DBT")
                    {

                        filepath = ConfigurationManager.AppSettings["sftpReplicaFolderModelTwo"] + ConfigurationManager.AppSettings["sourseSystemId"] + @"/DSCEnrollmentData/ToCPSMS/" + strProcessId + @".xml";
                    }
                    else if (objcustomer.ModelType == "2" && objcustomer.CustomerType.ToString() == "REAT")
                    {

                        filepath = ConfigurationManager.AppSettings["sftpReplicaFolder"] + ConfigurationManager.AppSettings["sourseSystemId"] + @"/DSCEnrollmentData/ToMIVIVO/" + strProcessId + @".xml";
                    }
                    // ModelType 9 skips writing and registering the file, but the signatories
                    // still receive their MessageID below.
                    if (objcustomer.ModelType != "9")
                    {
                        if (!File.Exists(filepath))
                        {
                            using (TextWriter writer = new StreamWriter(filepath))
                            {
                                writer.WriteLine(sbrXML.ToString());
                            }
                        }
                        else
                        {
                            using (StreamWriter writer = new StreamWriter(filepath, true))
                            {
                                writer.WriteLine(sbrXML.ToString());
                            }
                        }
                        File.WriteAllText(filepath, sbrXML.ToString());
                    }


                    // The remote folder recorded with the file follows the same model and
                    // customer-type choice as the local path, under a root per customer type.
                    string sftppath = "";
                    if (objcustomer.ModelType == "1"&&objcustomer.CustomerType=="DBT")
                    {

                        sftppath = "/CPSMS/" + ConfigurationManager.AppSettings["reatSourseSystemId"] + @"/DSCEnrollmentData/ToCPSMS/"; // path to download created files
                    }
                    else if (objcustomer.ModelType == "1" && objcustomer.CustomerType == "REAT")
                    {

                        sftppath = "/MIVIVO/" + ConfigurationManager.AppSettings["reatSourseSystemId"] + @"/DSCEnrollmentData/ToMIVIVO/"; // path to download created files
                    }
                    else if (objcustomer.ModelType == "2" && objcustomer.CustomerType == "DBT")
                    {

                        sftppath = "/CPSMS/" + ConfigurationManager.AppSettings["sourseSystemId"] + @"/DSCEnrollmentData/ToCPSMS/"; // path to download created files
                    }
                    else if (objcustomer.ModelType == "2" && objcustomer.CustomerType == "REAT")
                    {

                        sftppath = "/MIVIVO/" + ConfigurationManager.AppSettings["sourseSystemId"] + @"/DSCEnrollmentData/ToMIVIVO/"; // path to download created files
                    }
                    if (obj != null && objcustomer.ModelType != "9")
                    {

                        // The customer id comes back encrypted from the reload, so it is decrypted
                        // for the register. The returned fileid keys the workflow entry.
                        dtfiles = insertIntoFileRegisterMIVIVO(strProcessId, Convert.ToInt32(decrypt.DecryptStringAES(objcustomer.CustPkId)), "DSCEnroll", strProcessId, filepath, sftppath);
                        long ffileId = Convert.ToInt64(dtfiles.Rows[0]["fileid"].ToString());

                        ///APPROVED SECTION
                        List<approveRejectWorkflow> appRejWorkflow = new List<approveRejectWorkflow>();
                        // One initiate entry ("I") for module DSCEnroll, keyed by the file id. The
                        // user id comes from the first signatory and is decrypted. The returned
                        // workFlowStageName is passed to ImportOracBAL.updateSftpdetailsDsc
                        // together with the same file id.
                        var ar = new approveRejectWorkflow();
                        ar.aproveReject = "I";
                        ar.moduleName = "DSCEnroll";
                        ar.modulePrimaryKey = ffileId;
                        ar.userId = Convert.ToInt32(decrypt.DecryptStringAES(objSign[0].UserId));
                        ar.customerId = Convert.ToInt32(objSign[0].CustIdForDsc);
                        appRejWorkflow.Add(ar);
                        ImportOracBAL obk = new ImportOracBAL();
                        var dtimppayappr = getApproveRejectWorkflow(appRejWorkflow, "appRej");
                        obk.updateSftpdetailsDsc(dtimppayappr.Rows[0]["workFlowStageName"].ToString(), ffileId);

                    }

                    // The filtered list holds the caller's own objects, so every Add signatory in
                    // the caller's list carries the message id afterwards.
                    foreach (signatories varObjsign in obj)
                    {
                        varObjsign.MessageID = strMsgID;
                    }

                }
                // Cancellations repeat the Add steps with three differences: the sequence comes
                // from GETDAILYSEQKEYFORDSC with no module argument, the transaction type is CANC,
                // and the signatory blocks are built in str2.
                if (objSign.Where(o => o.AddCanc == "Canc").Count() > 0)
                {
                    List<signatories> objsign = objSign.Where(o => o.AddCanc == "Canc").ToList();
                    //ProcessFile
                    cmd = new OracleCommand();
                    string strSeqOut = ClsOracleDataBase.GetDataTable("GETDAILYSEQKEYFORDSC", cmd, "").Rows[0][0].ToString();
                    CustomerModel objcustomer = GetEditedCustomerMasterValues(decrypt.EncryptStringAES(objSign[0].CustIdForDsc));

                    string strProcessId = "";

                    string sourceSystemId = objcustomer.ModelType == "1" ? ConfigurationManager.AppSettings["reatSourseSystemId"] : ConfigurationManager.AppSettings["sourseSystemId"];




                    string Date = DateTime.Now.ToString("ddMMyyyy");
                    string fileDate = DateTime.Now.ToString("yyyyMMdd");
                    string timeStamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

                    strProcessId = sourceSystemId + "DSCENRREQ" + Date + strSeqOut;

                    StringBuilder sbrXML = new StringBuilder();
                    sbrXML.Append(File.ReadAllText(ConfigurationManager.AppSettings["DscXmlTemplate"]));
                    StringBuilder sbrSubXML = new StringBuilder();
                    string strMsgID = sourceSystemId + "DSCENRREQ" + Date + strSeqOut;
                    sbrXML = sbrXML.Replace("[MsgID]", strMsgID);
                    sbrXML = sbrXML.Replace("[CreDtTm]", timeStamp);
                    sbrXML = sbrXML.Replace("[SchmeCd]", objcustomer.schemeCode);
                    sbrXML = sbrXML.Replace("[IntiatingPartyName]", objcustomer.intiatingPartyName);
                    sbrXML = sbrXML.Replace("[IntiatingPartyId]", objcustomer.intiatingPartyId);
                    sbrXML = sbrXML.Replace("[PRcId]", "DSC");
                    sbrXML = sbrXML.Replace("[TxTp]", "CANC");

                    sbrXML = sbrXML.Replace("[BBAN]", objcustomer.accountNumber == "" ? "" : decrypt.DecryptStringAES(objcustomer.accountNumber));
                    sbrXML = sbrXML.Replace("[ANm]", objcustomer.accountHolderName);
                    sbrXML = sbrXML.Replace("[Tp]", objcustomer.accountType);
                    sbrXML = sbrXML.Replace("[BrnchId]", objcustomer.iFSCCode);
                    sbrXML = sbrXML.Replace("[FinInstnNm]", objcustomer.financialInstitution);


                    sbrXML = sbrXML.Replace("[mandateid]", objcustomer.mandateId);
                    sbrXML = sbrXML.Replace("[NumberOfSignatories]", objcustomer.numberOfSignatories.ToString());
                    sbrXML = sbrXML.Replace("[PMNT]", "PMNT");

                    StringBuilder str2 = new StringBuilder();
                    foreach (signatories varObjSign in objsign)
                    {


                        str2.Append(File.ReadAllText(ConfigurationManager.AppSettings["SubDscXmlTemplate"]));
                        str2 = str2.Replace("[startDate]", varObjSign.startDate);
                        str2 = str2.Replace("[endDate]", varObjSign.endDate);
                        str2 = str2.Replace("[partyName]", SecurityElement.Escape(varObjSign.partyName));
                        str2 = str2.Replace("[certificateNumber]", varObjSign.certificateNumber);
                        str2 = str2.Replace("[certificateThumbPrint]", varObjSign.certificateThumbPrint);
                        str2 = str2.Replace("[certificateIssuer]", SecurityElement.Escape(varObjSign.certificateIssuer));
                        str2 = str2.Replace("[aadharNumber]", varObjSign.aadharNumber);
                        str2 = str2.Replace("[panNumber]", varObjSign.panNumber);
                        str2 = str2.Replace("[designation]", SecurityElement.Escape(varObjSign.designation));
                        str2 = str2.Replace("[department]", SecurityElement.Escape(varObjSign.department));
                        str2 = str2.Replace("[subDepartment]", SecurityElement.Escape(varObjSign.subDepartment));
                        str2 = str2.Replace("[streetName]", SecurityElement.Escape(varObjSign.streetName));
                        str2 = str2.Replace("[buildingNumber]", SecurityElement.Escape(varObjSign.buildingNumber));
                        str2 = str2.Replace("[postalCode]", varObjSign.postalCode);
                        str2 = str2.Replace("[townName]", SecurityElement.Escape(varObjSign.townName));
                        str2 = str2.Replace("[districtCensusCode]", varObjSign.districtCensusCode);
                        str2 = str2.Replace("[stateCensusCode]", varObjSign.stateCensusCode);
                        str2 = str2.Replace("[phoneNumber]", varObjSign.phoneNumber);
                        str2 = str2.Replace("[mobileNumber]", varObjSign.mobileNumber);
                        str2 = str2.Replace("[emailAddress]", varObjSign.emailAddress);
                        str2 = str2.Replace("[minAmtDbtTran]", varObjSign.minAmtDbtTran.ToString());
                        str2 = str2.Replace("[maxAmtDbtTran]", varObjSign.maxAmtDbtTran.ToString());

                    }
                    sbrXML = sbrXML.Replace("[LoopData]", str2.ToString());
                    string filepath = "";

                    // Same path rules as the Add block.
                    if (objcustomer.ModelType == "1" && objcustomer.CustomerType.ToString() == "DBT")
                    {

                        filepath = ConfigurationManager.AppSettings["sftpReplicaFolderModelTwo"] + ConfigurationManager.AppSettings["reatSourseSystemId"] + @"/DSCEnrollmentData/ToCPSMS/" + strProcessId + @".xml";
                    }
                    else if (objcustomer.ModelType == "1" && objcustomer.CustomerType.ToString() == "REAT")
                    {

                        filepath = ConfigurationManager.AppSettings["sftpReplicaFolder"] + ConfigurationManager.AppSettings["reatSourseSystemId"] + @"/DSCEnrollmentData/ToMIVIVO/" + strProcessId + @".xml";
                    }
                    else if (objcustomer.ModelType == "2" && objcustomer.CustomerType.ToString() == "DBT")
                    {

                        filepath = ConfigurationManager.AppSettings["sftpReplicaFolderModelTwo"] + ConfigurationManager.AppSettings["sourseSystemId"] + @"/DSCEnrollmentData/ToCPSMS/" + strProcessId + @".xml";
                    }
                    else if (objcustomer.ModelType == "2" && objcustomer.CustomerType.ToString() == "REAT")
                    {

                        filepath = ConfigurationManager.AppSettings["sftpReplicaFolder"] + ConfigurationManager.AppSettings["sourseSystemId"] + @"/DSCEnrollmentData/ToMIVIVO/" + strProcessId + @".xml";
                    }
                    if (objcustomer.ModelType != "9")
                    {
                        if (!File.Exists(filepath))
                        {
                            using (TextWriter writer = new StreamWriter(filepath))
                            {
                                writer.WriteLine(sbrXML.ToString());
                            }
                        }
                        else
                        {
                            using (StreamWriter writer = new StreamWriter(filepath, true))
                            {
                                writer.WriteLine(sbrXML.ToString());
                            }
                        }
                        File.WriteAllText(filepath, sbrXML.ToString());
                    }


                    string sftppath = "";
                    if (objcustomer.ModelType == "1" && objcustomer.CustomerType == "DBT")
                    {

                        sftppath = "/CPSMS/" + ConfigurationManager.AppSettings["reatSourseSystemId"] + @"/DSCEnrollmentData/ToCPSMS/"; // path to download created files
                    }
                    else if (objcustomer.ModelType == "1" && objcustomer.CustomerType == "REAT")
                    {

                        sftppath = "/MIVIVO/" + ConfigurationManager.AppSettings["reatSourseSystemId"] + @"/DSCEnrollmentData/ToMIVIVO/"; // path to download created files
                    }
                    else if (objcustomer.ModelType == "2" && objcustomer.CustomerType == "DBT")
                    {

                        sftppath = "/CPSMS/" + ConfigurationManager.AppSettings["sourseSystemId"] + @"/DSCEnrollmentData/ToCPSMS/"; // path to download created files
                    }
                    else if (objcustomer.ModelType == "2" && objcustomer.CustomerType == "REAT")
                    {

                        sftppath = "/MIVIVO/" + ConfigurationManager.AppSettings["sourseSystemId"] + @"/DSCEnrollmentData/ToMIVIVO/"; // path to download created files
                    }
                    // Registration and workflow match the Add block. A call with both groups
                    // therefore produces two files, two register rows and two workflow entries.
                    if (objsign != null && objcustomer.ModelType != "9")
                    {

                        dtfiles = insertIntoFileRegisterMIVIVO(strProcessId, Convert.ToInt32(decrypt.DecryptStringAES(objcustomer.CustPkId)), "DSCEnroll", strProcessId, filepath, sftppath);
                        long ffileId = Convert.ToInt64(dtfiles.Rows[0]["fileid"].ToString());

                        ///APPROVED SECTION
                        List<approveRejectWorkflow> appRejWorkflow = new List<approveRejectWorkflow>();
                        var ar = new approveRejectWorkflow();
                        ar.aproveReject = "I";
                        ar.moduleName = "DSCEnroll";
                        ar.modulePrimaryKey = ffileId;
                        ar.userId = Convert.ToInt32(decrypt.DecryptStringAES(objSign[0].UserId));
                        ar.customerId = Convert.ToInt32(objSign[0].CustIdForDsc);
                        appRejWorkflow.Add(ar);
                        ImportOracBAL obk = new ImportOracBAL();
                        var dtimppayappr = getApproveRejectWorkflow(appRejWorkflow, "appRej");
                        obk.updateSftpdetailsDsc(dtimppayappr.Rows[0]["workFlowStageName"].ToString(), ffileId);




                    }

                    // Cancelled signatories receive the cancel message id, which has the same form
                    // as the add one but uses the DSC sequence.
                    foreach (signatories varObjsign in objsign)
                    {
                        varObjsign.MessageID = strMsgID;
                    }

                }
                // Also returned when no signatory is marked Add or Canc; in that case only the
                // SaveDscDetails call ran.
                return "Signataries saved successfully.";
            }
            catch (Exception ex)
            {
                // Every failure returns the same text, including template, file or workflow errors
                // after the database save. Steps already completed are not undone here.
                CommanCls.logerrors("CustomerMasterOrclBAL", "SaveDscDetails", ex);
                return "Error.";

            }
        }

        /// <summary>
        /// Sends workflow entries as XML in batches of up to 1000 and merges each batch's result
        /// table. Action "appRej" calls approveRejectWorkflow, and "get" calls GetWorkFlowStatus. A
        /// modulePrimaryKey of 0 omits that element. For example, 2500 entries make three calls,
        /// after entries 1000, 2000 and 2500, and the returned table holds all three results.
        /// </summary>
        public DataTable getApproveRejectWorkflow(List<approveRejectWorkflow> appRejWorkflow, string Action)
        {
            try
            {
                DataTable dtfiles = new DataTable();
                StringBuilder str = new StringBuilder();

                str.Append("<rows>");
                OracleCommand cmd = new OracleCommand();

                int i = 0;
                foreach (approveRejectWorkflow objCust in appRejWorkflow)
                {
                    i++;

                    str.Append("<xmldata> <moduleName>" + objCust.moduleName + "</moduleName>" + (objCust.modulePrimaryKey == 0 ? "" : "<modulePrimaryKey>" + objCust.modulePrimaryKey.ToString() + "</modulePrimaryKey>") + "<userId>" + objCust.userId.ToString() + "</userId><aproveReject>" + objCust.aproveReject + "</aproveReject><customerId>" + objCust.customerId.ToString() + "</customerId></xmldata>");



                    if ((i % 1000) == 0 || i == appRejWorkflow.Count)
                    {
                        str.Append("</rows>");
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = str.ToString();
                        dtfiles.Merge(ClsOracleDataBase.GetDataTable(Action == "appRej" ? "approveRejectWorkflow" : Action == "get" ? "GetWorkFlowStatus" : "", cmd, ""));
                        // The buffer restarts with the opening tag so the next batch is a complete
                        // document.
                        str = new StringBuilder();
                        str.Append("<rows>");
                    }
                }

                return dtfiles;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("PaymentsApiController", "GetAcccountList", ex);
                throw;
            }
        }
        /// <summary>
        /// Lists the stored signatories of one customer with their add/cancel flag, DscStatus and
        /// ReviewStatus. The customer id arrives encrypted and is decrypted for the call. Errors
        /// are logged and rethrown.
        /// </summary>
        public List<signatories> GetDsc(string editedcustId)
        { 
            try
            {

                List<signatories> lstSignatory = new List<signatories>();
                cmd = new OracleCommand();

                cmd.Parameters.Add("v_custpkid", OracleDbType.Varchar2).Value = decrypt.DecryptStringAES(editedcustId);
                DataTable dt = ClsOracleDataBase.GetDataTable("GetDscDetails", cmd, "GetDsc");
                foreach (DataRow dr in dt.Rows)
                {
                    signatories signatories = new signatories();
                    signatories.CustIdForDsc = dr["CustPkId"].ToString();
                    // DSCsignatoriesId is returned plain and must parse as a 64-bit integer.
                    signatories.DSCsignatoriesId = Convert.ToInt64(dr["DSCsignatoriesId"].ToString());
                    signatories.AddCanc= dr["AddCanc"].ToString();
                    signatories.startDate = (dr["STARTDATE"].ToString()) != "" ? Convert.ToDateTime(dr["STARTDATE"]).ToString("yyyy-MM-dd") : "";
                    signatories.endDate = (dr["ENDDATE"].ToString()) != "" ? Convert.ToDateTime(dr["ENDDATE"]).ToString("yyyy-MM-dd") : "";
                    signatories.partyName = dr["PARTYNAME"].ToString();
                    signatories.certificateNumber = dr["CERTIFICATENUMBER"].ToString();
                    signatories.certificateIssuer = dr["CERTIFICATEISSUER"].ToString();
                    signatories.certificateThumbPrint = dr["CERTIFICATETHUMBPRINT"].ToString() == "" ? "" : dr["CERTIFICATETHUMBPRINT"].ToString();
                    signatories.DuplicateCertificateThumbPrint = dr["CERTIFICATETHUMBPRINT"].ToString() == "" ? "" : dr["CERTIFICATETHUMBPRINT"].ToString();
                    signatories.aadharNumber = dr["AADHARNUMBER"].ToString();
                    signatories.panNumber = dr["PANNUMBER"].ToString();
                    signatories.designation = dr["DESIGNATION"].ToString();
                    signatories.department = dr["DEPARTMENT"].ToString();
                    signatories.subDepartment = dr["SUBDEPARTMENT"].ToString();
                    signatories.streetName = dr["STREETNAME"].ToString();
                    signatories.buildingNumber = dr["BUILDINGNUMBER"].ToString();
                    signatories.postalCode = dr["POSTALCODE"].ToString();
                    signatories.townName = dr["TOWNNAME"].ToString();
                    signatories.districtCensusCode = dr["DISTRICTCENSUSCODE"].ToString();
                    signatories.stateCensusCode = dr["STATECENSUSCODE"].ToString();
                    signatories.phoneNumber = dr["PHONENUMBER"].ToString();
                    signatories.mobileNumber = dr["MOBILENUMBER"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["MOBILENUMBER"].ToString());
                    signatories.emailAddress = dr["EMAILADDRESS"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["EMAILADDRESS"].ToString());
                    signatories.minAmtDbtTran = dr["MINAMTDBTTRAN"].ToString() == "" ? 0 : Convert.ToInt32(dr["MINAMTDBTTRAN"]);
                    signatories.maxAmtDbtTran = dr["MAXAMTDBTTRAN"].ToString() == "" ? 0 : Convert.ToInt32(dr["MAXAMTDBTTRAN"]);

                    // CustIdForDsc is assigned twice, and this encrypted value is the one
                    // returned. A blank id becomes an empty string.
                    signatories.CustIdForDsc = dr["CUSTPKID"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["CUSTPKID"].ToString());
                    signatories.DscStatus = dr["DscStatus"].ToString();
                    signatories.ReviewStatus = dr["REVIEWSTATUS"].ToString();
                    lstSignatory.Add(signatories);
                }
                return lstSignatory;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("CustomerMasterOrclBAL", "GetDsc", ex);
                throw;
            }
        }
        /// <summary>
        /// Deletes one signatory by its encrypted id and returns the procedure's message from the
        /// first row. If no row comes back, the index throws and the exception is rethrown.
        /// </summary>
        public string DeleteSignatoryById(string DscSignatoryId)
        {
            try
            {
                string strOut = "";
                cmd = new OracleCommand();

                cmd.Parameters.Add("p_DSCsignatoriesId", OracleDbType.Int32).Value = decrypt.DecryptStringAES(DscSignatoryId);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("DELETESIGNATORYDSC", cmd, "DeleteSignatoryById");
                strOut = dt.Rows[0]["message"].ToString();
                return strOut;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the dscstatus of the customer's DSC file and writes the file id into the ref
        /// argument. The id comes from the p_fileId output parameter, which is read after the call
        /// returns. That output value must convert to a number, and errors propagate to the caller.
        /// </summary>
        public string GetDscFileStatus(string Customerid, ref long fileid)
        {
            try
            {
                string strOut = "";
                Customerid = decrypt.DecryptStringAES(Customerid);
                cmd = new OracleCommand();

                cmd.Parameters.Add("p_customerid", OracleDbType.Int32).Value = Customerid;
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_fileId", OracleDbType.Int64).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("GETDSCFILESTATUS", cmd, "GetDscFileStatus");
                
                strOut = dt.Rows[0]["dscstatus"].ToString();
                // The parameter is looked up by name on the same command that was executed, so
                // this line must stay after GetDataTable.
                fileid = Convert.ToInt64(((OracleParameter)cmd.Parameters["p_fileId"]).Value.ToString());
                return strOut;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion


        #endregion

    }

}
