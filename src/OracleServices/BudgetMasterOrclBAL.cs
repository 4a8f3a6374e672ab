/*
 * Reads and writes budget master records, sanction amounts and per-ULB allocation rows through
 * Oracle stored procedures. Each public method puts a new OracleCommand into the shared cmd field,
 * adds its parameters, runs it through ClsOracleDataBase and maps the returned DataTable rows onto
 * BudgetMaster, SanctionBudgetAmount, ULBAccountLimit or anonymous objects. Many inputs arrive
 * AES-encrypted and are decrypted before use, and budget and account ids in some results are
 * encrypted again before they are returned. The save methods write a header row first and then use
 * the CurrentId it returns as the key for one detail call per ULB account. Catch blocks only
 * rethrow, and progress is logged as numbered steps.
 */
using LMSBankApi.DAL;
using System;

using System.Collections.Generic;
using System.Data;
using System.Linq;

using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.OracleServices
{

    /// <summary>
    /// Each method builds and runs its own command, so no method depends on a value left in the
    /// fields by another call.
    /// </summary>
    public class BudgetMasterOrclBAL
    {

        /// <summary>
        /// Three separate instances of the same cipher type. clsEncr and decrypt are used for the
        /// AES encrypt and decrypt calls, and encryptDecrypt only for Decrypt on the creator's name
        /// in GetBudgetData.
        /// </summary>
        clsEncr clsEncr = new clsEncr();
        /// <summary>
        /// Each method assigns a new OracleCommand here before adding parameters, and the save
        /// loops assign one per account row. CanCreateBudget and CheckBudgetValidation also read
        /// their output parameter back from this field after the call.
        /// </summary>
        OracleCommand cmd;
        clsEncr decrypt = new clsEncr();
        clsEncr encryptDecrypt = new clsEncr();
        /// <summary>
        /// Returns one page of budget rows, with the total row count copied onto each item. Every
        /// string argument comes in encrypted, and CreatedDate comes in as a plain nullable date.
        /// </summary>
        public List<BudgetMaster> GetBudgetData(string Id, string PageNo, string PageSize,string Finacialyear, string AllocatedAmt, string Tax, string AfterDeduction, string CreatedBy, DateTime ?CreatedDate,string RequestType,string Status,string SortOrder,string uid)
        {
            #region myRegion

            // All twelve strings are decrypted before any check, so the empty-string tests below
            // look at the decrypted text, not the ciphertext.
            Id = clsEncr.DecryptStringAES(Id);
            PageNo = clsEncr.DecryptStringAES(PageNo);
            PageSize = clsEncr.DecryptStringAES(PageSize);
            Finacialyear = clsEncr.DecryptStringAES(Finacialyear);
            AllocatedAmt = clsEncr.DecryptStringAES(AllocatedAmt);
            Tax = clsEncr.DecryptStringAES(Tax);
            AfterDeduction = clsEncr.DecryptStringAES(AfterDeduction);
            CreatedBy = clsEncr.DecryptStringAES(CreatedBy);
            RequestType = clsEncr.DecryptStringAES(RequestType);
            Status = clsEncr.DecryptStringAES(Status);
            SortOrder = clsEncr.DecryptStringAES(SortOrder);
            uid = clsEncr.DecryptStringAES(uid);


            // Starts as an empty list, so a result with no rows returns an empty list rather than
            // null.
            List<BudgetMaster> budgetList = new List<BudgetMaster>();
            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetBudgetData", "Function Start", "Step 2");

                cmd = new OracleCommand();

                // ODP.NET binds parameters by position unless BindByName is set, so unless
                // ClsOracleDataBase sets it, the order of these Add calls must match the
                // GETBUDGETMASTER signature. An empty id becomes 0, and any other value must parse
                // as an integer or Convert throws.
                cmd.Parameters.Add("v_branchId", OracleDbType.Int32).Value = Id == "" ? 0 : Convert.ToInt32(Id);
                // Each empty filter is sent as null. Page number and size stay strings even though
                // the parameters are typed Int32, so the provider does the conversion when the
                // command runs.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = PageNo == "" ? null : PageNo;
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = PageSize == "" ? null : PageSize;
                cmd.Parameters.Add("v_financialYear", OracleDbType.Varchar2).Value = Finacialyear == "" ? null : Finacialyear;
                cmd.Parameters.Add("v_allocatedAmt", OracleDbType.Varchar2).Value = AllocatedAmt == "" ? null : AllocatedAmt;
                cmd.Parameters.Add("v_Tax", OracleDbType.Varchar2).Value = Tax == "" ? null : Tax;
                cmd.Parameters.Add("v_afterDeduction", OracleDbType.Varchar2).Value = AfterDeduction == "" ? null : AfterDeduction;
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value = CreatedBy == "" ? null : CreatedBy;
                // The nullable date is passed through as it is; no decryption or empty check
                // applies to it.
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value = CreatedDate;
                cmd.Parameters.Add("v_RequestType", OracleDbType.Int32).Value = RequestType == "" ? null : RequestType;
                cmd.Parameters.Add("v_Status", OracleDbType.Int32).Value = Status == "" ? null : Status;
                // v_amtRecieved gets the same decrypted AllocatedAmt value as v_allocatedAmt.
                cmd.Parameters.Add("v_amtRecieved", OracleDbType.Varchar2).Value = AllocatedAmt == "" ? null : AllocatedAmt;
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = SortOrder == "" ? null : SortOrder;
                // uid is sent as the decrypted string, not converted and not emptied to null like
                // the filters above.
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = uid;
                // The procedure returns two ref cursors: the first is mapped as the page of budget
                // rows and the second as a one-row total read from its count column.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetBudgetData", "SP GETBUDGETMASTER Exe", "Step 3");

                // GetDataSet returns one table per cursor. Tables[0] is used for the rows and
                // Tables[1] for the total.
                DataSet ds = ClsOracleDataBase.GetDataSet("GETBUDGETMASTER", cmd);
                DataTable dt = ds.Tables[0];

                DataTable dt1 = ds.Tables[1];

                // With no rows, the count table is not read and the empty list from above is
                // returned.
                if (dt.Rows.Count > 0)
                {

                    // Each DataRow becomes one BudgetMaster. A DBNull sortdate or updateddate
                    // turns into Convert.ToDateTime(null), which is DateTime.MinValue, so
                    // DateCreated shows 0001-01-01 and CreatedDate shows 01-01-0001 12:00 AM. A
                    // DBNull createdOn gives a null ReleaseDate instead. An empty ReviewStatus
                    // becomes 0, while canAllocateFund must hold an integer. The same dt1 total is
                    // copied onto every item, so BudgetMasterListCount is the full match count,
                    // not the page length.
                    budgetList =
                    (from dr in dt.Rows.Cast<DataRow>()
                     select new BudgetMaster()
                     {
                         // The database id is AES-encrypted before it leaves, so callers get back
                         // a token that the by-id methods decrypt again. The creator's first name
                         // is stored encrypted and is decrypted with Decrypt in the FirstName
                         // mapping.
                         Id = dr["Id"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["Id"].ToString()),
                         FinancialYear = dr["financialyear"].ToString(),
                         AllocatedAmount = dr["Fab"].ToString(),
                         Pending = dr["Pending"].ToString(),
                         Adminexpenses = dr["adminexpenses"].ToString(),
                         Allocated = dr["Allocated"].ToString(),
                         CreatedName = encryptDecrypt.Decrypt(dr["FirstName"].ToString()),
                         DateCreated = Convert.ToDateTime(dr["sortdate"] == DBNull.Value ? null : dr["sortdate"]).ToString("yyyy-MM-dd").ToString(),
                         CreatedDate = Convert.ToDateTime(dr["sortdate"] == DBNull.Value ? null : dr["sortdate"]).ToString("dd-MM-yyyy hh:mm tt").ToString(),
                         UpdatedName = dr["UpdatedName"].ToString(),
                         UpdatedDate = Convert.ToDateTime(dr["updateddate"] == DBNull.Value ? null : dr["updateddate"]).ToString("dd-MM-yyyy hh:mm tt").ToString(),
                         Status = dr["Status"].ToString(),
                         RequestType = dr["RequestType"].ToString(),
                         ReviewStatus = Convert.ToInt32(dr["ReviewStatus"].ToString() == "" ? 0 : dr["ReviewStatus"]),
                         CreatedBy = dr["CreatedBy"].ToString(),
                         UpdatedBy = dr["UpdatedBy"].ToString(),
                         ReleaseDate = dr["createdOn"] == DBNull.Value ? null : Convert.ToDateTime(dr["createdOn"]).ToString("dd-MM-yyyy hh:mm tt").ToString(),
                         BudgetMasterListCount = Convert.ToInt32(dt1.Rows[0]["count"].ToString()),
                         CanAllocateFund = Convert.ToInt32(dr["canAllocateFund"].ToString())
                     }).ToList();
                }


            }
            catch (Exception ex)
            {
                // The exception goes to the caller, and the Function End entry below is not logged
                // on that path.
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterOrclBAL", "GetBudgetData", "Function End", "Step 4");

            #endregion
            return budgetList;
        }

        /// <summary>
        /// Loads a single budget through the same GETBUDGETMASTER procedure that GetBudgetData
        /// uses, with every filter empty and the decrypted id in the first slot.
        /// </summary>
        public BudgetMaster GetBudgetDataById(string Id)
        {

            DataTable dt;
            BudgetMaster budgetList = new BudgetMaster();

            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetBudgetDataById", "Function Start", "Step 2");

                // The positional layout has to match the list call exactly, which is why every
                // unused slot is still added.
                cmd = new OracleCommand();
                // The id arrives encrypted. Unlike GetBudgetData, v_userId is sent as null
                // here.
                Id = clsEncr.DecryptStringAES(Id);
                // The decrypted id is passed as a string into an Int32 parameter, so the provider
                // converts it and non-numeric text fails at execution.
                cmd.Parameters.Add("v_Id", OracleDbType.Int32).Value = Id;
                // Only the id carries a value. All paging and filter slots are null.
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value =null;
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value =null;
                cmd.Parameters.Add("v_financialYear", OracleDbType.Varchar2).Value =null;
                cmd.Parameters.Add("v_allocatedAmt", OracleDbType.Varchar2).Value =null;
                cmd.Parameters.Add("v_Tax", OracleDbType.Varchar2).Value =null;
                cmd.Parameters.Add("v_afterDeduction", OracleDbType.Varchar2).Value =null;
                cmd.Parameters.Add("v_CreatedBy", OracleDbType.Varchar2).Value =null;
                cmd.Parameters.Add("v_CreatedDate", OracleDbType.Date).Value =null;
                cmd.Parameters.Add("v_RequestType", OracleDbType.Int32).Value =null;
                cmd.Parameters.Add("v_Status", OracleDbType.Int32).Value =null;
                // These two slots are sent as empty strings rather than null, unlike the other
                // unused filters.
                cmd.Parameters.Add("v_amtRecieved", OracleDbType.Varchar2).Value = "";
                cmd.Parameters.Add("v_sortOrder", OracleDbType.Varchar2).Value = "";
                cmd.Parameters.Add("v_userId", OracleDbType.Int32).Value = null;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetBudgetDataById", "SP GETBUDGETMASTER", "Step 3");

                // Only one table comes back from GetDataTable, so the count cursor is not used on
                // this path.
                dt = ClsOracleDataBase.GetDataTable("GETBUDGETMASTER", cmd, "budgetMaster");

                // With no matching row, a blank BudgetMaster is returned, not null.
                if (dt.Rows.Count > 0)
                {
                    // The id is encrypted again so it matches the form the caller sent in.
                    budgetList.Id = dt.Rows[0]["Id"].ToString() == "" ? "" : decrypt.EncryptStringAES(dt.Rows[0]["Id"].ToString());
                    budgetList.FinancialYear = dt.Rows[0]["FinancialYear"].ToString();
                    // The fab column fills both AfterDeduction and AllocatedAmount, so the two
                    // values come back equal.
                    budgetList.AfterDeduction = dt.Rows[0]["fab"].ToString();
                    budgetList.AllocatedAmount = dt.Rows[0]["fab"].ToString();
                    budgetList.Tax = dt.Rows[0]["Tax"].ToString();
                    // Both an empty value and DBNull (whose ToString is empty) come back as
                    // "Admin".
                    budgetList.CreatedBy = dt.Rows[0]["CreatedBy"].ToString() == "" ? "Admin" : dt.Rows[0]["CreatedBy"].ToString();
                    // Convert.ToString on DBNull gives an empty string, so a missing date comes
                    // back as "" rather than null.
                    budgetList.CreatedDate = Convert.ToString(dt.Rows[0]["CreatedDate"]);
                    budgetList.UpdatedBy = dt.Rows[0]["UpdatedBy"].ToString();
                    budgetList.UpdatedDate = Convert.ToString(dt.Rows[0]["UpdatedDate"]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterOrclBAL", "GetBudgetDataById", "Function End", "Step 4");

            // The result is never null. Callers tell a missing budget apart by its empty fields.
            return budgetList;
        }

        /// <summary>
        /// Inserts or updates a budget header, and when ReviewStatus is 1 also writes one estimate
        /// row per account in AccountDetails. The same object is returned with msg and
        /// CurrentBudgetId filled in.
        /// </summary>
        public BudgetMaster SaveBudgetMasterDetails(BudgetMaster objbranch)
        {
            try
            {              
                CommanCls.informationLog("BudgetMasterOrclBAL", "SaveBudgetMasterDetails", "Function Start ", "Step 2");
                cmd = new OracleCommand();

                // "0" maps to 0 directly. Any other id must be plain integer text, not the
                // encrypted token returned by the read methods, or Convert.ToInt32 throws.
                cmd.Parameters.Add("p_Id", OracleDbType.Int32).Value = objbranch.Id == "0" ? 0 : Convert.ToInt32(objbranch.Id);
                cmd.Parameters.Add("p_Financialyear", OracleDbType.Varchar2).Value = objbranch.FinancialYear;
                cmd.Parameters.Add("p_AllocatedAmt", OracleDbType.Varchar2).Value = objbranch.AllocatedAmount;
                cmd.Parameters.Add("p_BSD", OracleDbType.Varchar2).Value = objbranch.BSD;
                cmd.Parameters.Add("p_Tax", OracleDbType.Varchar2).Value = objbranch.Tax;               
                // Status, ReviewStatus and LoggedInUser are passed straight from the model without
                // conversion.
                cmd.Parameters.Add("p_Status", OracleDbType.Int32).Value = objbranch.Status;
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = objbranch.ReviewStatus;
                cmd.Parameters.Add("p_LoggedInUser", OracleDbType.Int32).Value = objbranch.LoggedInUser;
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = objbranch.CreatedBy;
                cmd.Parameters.Add("p_UpdtedBy", OracleDbType.Varchar2).Value = objbranch.UpdatedBy;
                // The procedure returns one cursor whose first row carries Message and CurrentId.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                
                CommanCls.informationLog("BudgetMasterOrclBAL", "SaveBudgetMasterDetails", "SP UDPINSERTUPDATEBUDGETMASTER", "Step 3");
                // An empty result set throws at Rows[0] before any detail rows are written.
                DataSet ds = ClsOracleDataBase.GetDataSet("UDPINSERTUPDATEBUDGETMASTER", cmd);
                objbranch.msg = ds.Tables[0].Rows[0]["Message"].ToString();
                // A DBNull CurrentId becomes 0, and that 0 would then be used as p_BudgetId for
                // every detail row below.
                objbranch.CurrentBudgetId = ds.Tables[0].Rows[0]["CurrentId"] != DBNull.Value ? Convert.ToInt32(ds.Tables[0].Rows[0]["CurrentId"]) : 0;
                // Only ReviewStatus 1 writes the account rows. Any other value saves the header
                // alone.
                if (objbranch.ReviewStatus == 1)
                {
                    // One ADD_ESTIMATEDETAILS call per account. An exception stops the loop, and
                    // the rows sent before it have already gone through their own procedure calls.
                    for (int i = 0; i < objbranch.AccountDetails.Count; i++)
                    {
                        cmd = new OracleCommand();
                        // Every detail row is keyed by the id the header procedure just returned.
                        cmd.Parameters.Add("p_BudgetId", OracleDbType.Int32).Value = Convert.ToInt32(objbranch.CurrentBudgetId);
                        // "0" maps to 0. Any other AccountId must be plain integer text, unlike
                        // the encrypted AccountId that GetULBAccounts returns.
                        cmd.Parameters.Add("p_AccountId", OracleDbType.Int32).Value = objbranch.AccountDetails[i].AccountId=="0"?0:Convert.ToInt32(objbranch.AccountDetails[i].AccountId);
                        cmd.Parameters.Add("p_Area", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].Area;
                        cmd.Parameters.Add("p_AreaTaxColloection", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].AreaTaxColloection;
                        cmd.Parameters.Add("p_AreaWattage", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].AreaWattage;
                        cmd.Parameters.Add("p_Population", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].Population;
                        cmd.Parameters.Add("p_PopulationTaxColloection", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].PopulationTaxColloection;
                        cmd.Parameters.Add("p_PopulationWattage", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].PopulationWattage;
                        cmd.Parameters.Add("p_ULBName", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].ULBName;
                        // Only a value equal to true sends 1. Anything else sends 0.
                        cmd.Parameters.Add("p_IsAreaTaxColloection", OracleDbType.Int32).Value = objbranch.AccountDetails[i].isAreaTaxColloection == true ? 1 : 0;
                        cmd.Parameters.Add("p_IsPopulationTaxColloection", OracleDbType.Int32).Value = objbranch.AccountDetails[i].isPopulationTaxColloection == true ? 1 : 0;
                        cmd.Parameters.Add("p_AllocationLimit", OracleDbType.Double).Value =Convert.ToDouble(objbranch.AccountDetails[i].AllocationLimit);
                        cmd.Parameters.Add("p_ulbId", OracleDbType.Int32).Value = objbranch.AccountDetails[i].UlbId;
                        // An empty BalanceLimit is replaced with "0" first, so "" sends 0.0 and
                        // "1250.5" sends 1250.5.
                        cmd.Parameters.Add("p_balanceLimit", OracleDbType.Double).Value = Convert.ToDouble(objbranch.AccountDetails[i].BalanceLimit == "" ? "0": objbranch.AccountDetails[i].BalanceLimit);
                        CommanCls.informationLog("BudgetMasterOrclBAL", "SaveBudgetMasterDetails", "SP ADD_ESTIMATEDETAILS Exe ", "Step 4");
                        DataSet ds1 = ClsOracleDataBase.GetDataSet("ADD_ESTIMATEDETAILS", cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterOrclBAL", "SaveBudgetMasterDetails", "Function End", "Step 5");
        

            // The caller reads msg for the outcome and CurrentBudgetId for the saved id.
            return objbranch;
        }

        /// <summary>
        /// Saves a sanction header for a budget, then always writes one ADD_ULBLIMITDETAILS row per
        /// account, keyed by the new sanction id.
        /// </summary>
        public SanctionBudgetAmount SaveBudgetSanctionAmount(SanctionBudgetAmount objbranch)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "SaveBudgetSanctionAmount", "Function Start", "Step 2");

                cmd = new OracleCommand();      
                // Here an empty id means a new record and maps to 0. The master save checks for
                // "0" instead.
                cmd.Parameters.Add("p_Id", OracleDbType.Int32).Value = objbranch.Id=="" ? 0 : Convert.ToInt32(objbranch.Id);
                // BudgetId must be plain integer text. It is not decrypted here.
                cmd.Parameters.Add("p_BudgetId", OracleDbType.Int32).Value = Convert.ToInt32(objbranch.BudgetId);
                cmd.Parameters.Add("p_SanctionAmount", OracleDbType.Varchar2).Value = objbranch.SanctionAmount;
                cmd.Parameters.Add("p_FundAllocation1", OracleDbType.Varchar2).Value = objbranch.FundAllocation1;
                cmd.Parameters.Add("p_FundAllocation2", OracleDbType.Varchar2).Value = objbranch.FundAllocation2;
                cmd.Parameters.Add("p_FundAllocation3", OracleDbType.Varchar2).Value = objbranch.FundAllocation3;
                cmd.Parameters.Add("p_FundAllocation4", OracleDbType.Varchar2).Value = objbranch.FundAllocation4;
                // Tax goes through Convert.ToDecimal: a null string gives 0 and an empty string
                // throws.
                cmd.Parameters.Add("p_Tax", OracleDbType.Decimal).Value = Convert.ToDecimal(objbranch.Tax);
                // Status and ReviewStatus are fixed at 1. GETSANCTIONEDBUDGET shows ReviewStatus 1
                // as "Pending".
                cmd.Parameters.Add("p_Status", OracleDbType.Int32).Value =1;
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = 1;
                // CreatedBy doubles as the logged-in user id, so it must hold integer text.
                cmd.Parameters.Add("p_LoggedInUser", OracleDbType.Int32).Value = Convert.ToInt32(objbranch.CreatedBy);
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = objbranch.CreatedBy;
                cmd.Parameters.Add("p_UpdtedBy", OracleDbType.Varchar2).Value = objbranch.UpdatedBy;
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "SaveBudgetSanctionAmount", "SP UDPINSERTUPDATEBUDGETSANCTIONMASTER", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("UDPINSERTUPDATEBUDGETSANCTIONMASTER", cmd);
                objbranch.msg = ds.Tables[0].Rows[0]["Message"].ToString();
                // Unlike the master save, there is no DBNull check here, so a null CurrentId
                // throws InvalidCastException before any account row is written.
                objbranch.CurrentId = Convert.ToInt32(ds.Tables[0].Rows[0]["CurrentId"]);

                // This loop has no ReviewStatus gate: every account in AccountDetails is written.
                for (int i = 0; i < objbranch.AccountDetails.Count; i++)
                {
                    cmd = new OracleCommand();
                    // Each limit row is keyed by the sanction id just returned, not by the budget
                    // id.
                    cmd.Parameters.Add("p_SanctionId", OracleDbType.Int32).Value = objbranch.CurrentId;
                    cmd.Parameters.Add("p_AccountId", OracleDbType.Int32).Value = objbranch.AccountDetails[i].AccountId == "0" ? 0 : Convert.ToInt32(objbranch.AccountDetails[i].AccountId);
                    cmd.Parameters.Add("p_Area", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].Area;
                    cmd.Parameters.Add("p_AreaTaxColloection", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].AreaTaxColloection;
                    cmd.Parameters.Add("p_AreaWattage", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].AreaWattage;
                    cmd.Parameters.Add("p_Population", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].Population;
                    cmd.Parameters.Add("p_PopulationTaxColloection", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].PopulationTaxColloection;
                    cmd.Parameters.Add("p_PopulationWattage", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].PopulationWattage;
                    cmd.Parameters.Add("p_ULBName", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].ULBName;
                    cmd.Parameters.Add("p_IsAreaTaxColloection", OracleDbType.Int32).Value = objbranch.AccountDetails[i].isAreaTaxColloection == true ? 1 : 0;
                    cmd.Parameters.Add("p_IsPopulationTaxColloection", OracleDbType.Int32).Value = objbranch.AccountDetails[i].isPopulationTaxColloection == true ? 1 : 0;
                    // Compared with the master save's detail call, this one sends no ulbId and no
                    // balance limit.
                    cmd.Parameters.Add("p_AllocationLimit", OracleDbType.Double).Value = Convert.ToDouble(objbranch.AccountDetails[i].AllocationLimit);
                    CommanCls.informationLog("BudgetMasterOrclBAL", "SaveBudgetSanctionAmount", "SP ADD_ULBLIMITDETAILS Exe ", "Step 4");
                    DataSet ds1 = ClsOracleDataBase.GetDataSet("ADD_ULBLIMITDETAILS", cmd);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterOrclBAL", "SaveBudgetSanctionAmount", "Function End", "Step 5");

            return objbranch;
        }

        /// <summary>
        /// Writes estimate rows for an existing budget without touching any header. The object is
        /// returned unchanged and msg is not set.
        /// </summary>
        public SanctionBudgetAmount SaveBudgetEstimateAmount(SanctionBudgetAmount objbranch)
        {
            try
            {
                // Its log entries carry the SaveBudgetSanctionAmount label, so log searches for
                // this method must use that name.
                CommanCls.informationLog("BudgetMasterOrclBAL", "SaveBudgetSanctionAmount", "Function Start", "Step 2");
                // An empty AccountDetails list makes no database call at all.
                for (int i = 0; i < objbranch.AccountDetails.Count; i++)
                {
                    cmd = new OracleCommand();
                    // BudgetId must be plain integer text. This calls the same ADD_ESTIMATEDETAILS
                    // procedure as the master save, minus p_ulbId and p_balanceLimit.
                    cmd.Parameters.Add("p_BudgetId", OracleDbType.Int32).Value = Convert.ToInt32(objbranch.BudgetId);
                    cmd.Parameters.Add("p_AccountId", OracleDbType.Int32).Value = objbranch.AccountDetails[i].AccountId == "0" ? 0 : Convert.ToInt32(objbranch.AccountDetails[i].AccountId);
                    cmd.Parameters.Add("p_Area", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].Area;
                    cmd.Parameters.Add("p_AreaTaxColloection", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].AreaTaxColloection;
                    cmd.Parameters.Add("p_AreaWattage", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].AreaWattage;
                    cmd.Parameters.Add("p_Population", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].Population;
                    cmd.Parameters.Add("p_PopulationTaxColloection", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].PopulationTaxColloection;
                    cmd.Parameters.Add("p_PopulationWattage", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].PopulationWattage;
                    cmd.Parameters.Add("p_ULBName", OracleDbType.Varchar2).Value = objbranch.AccountDetails[i].ULBName;
                    cmd.Parameters.Add("p_IsAreaTaxColloection", OracleDbType.Int32).Value = objbranch.AccountDetails[i].isAreaTaxColloection == true ? 1 : 0;
                    cmd.Parameters.Add("p_IsPopulationTaxColloection", OracleDbType.Int32).Value = objbranch.AccountDetails[i].isPopulationTaxColloection == true ? 1 : 0;
                    cmd.Parameters.Add("p_AllocationLimit", OracleDbType.Double).Value = Convert.ToDouble(objbranch.AccountDetails[i].AllocationLimit);
                    CommanCls.informationLog("BudgetMasterOrclBAL", "SaveBudgetSanctionAmount", "SP ADD_ESTIMATEDETAILS", "Step 3");
                    DataSet ds1 = ClsOracleDataBase.GetDataSet("ADD_ESTIMATEDETAILS", cmd);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterOrclBAL", "SaveBudgetSanctionAmount", "Function End", "Step 4");

            return objbranch;
        }
        /// <summary>
        /// Decrypts its three arguments and runs the DeleteBudget procedure. The procedure's first
        /// message is returned. All three values must decrypt to integers.
        /// </summary>
        public string DeletebudgetDataById(string BranchId, string LoggedinUserId, string ReviewStatus)
        {
            string msg = string.Empty;
            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "DeletebudgetDataById", "Function Start", "Step 2");
                BranchId = clsEncr.DecryptStringAES(BranchId);
                LoggedinUserId = clsEncr.DecryptStringAES(LoggedinUserId);
                ReviewStatus = clsEncr.DecryptStringAES(ReviewStatus);
                cmd = new OracleCommand();
                // Each decrypted value goes through Convert.ToInt32, so non-numeric text throws
                // FormatException before the procedure runs.
                cmd.Parameters.Add("v_BranchId", OracleDbType.Int32).Value = Convert.ToInt32(BranchId);
                cmd.Parameters.Add("v_LoggedinUserId", OracleDbType.Int32).Value = Convert.ToInt32(LoggedinUserId);
                cmd.Parameters.Add("v_ReviewStatus", OracleDbType.Int32).Value = Convert.ToInt32(ReviewStatus);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "DeletebudgetDataById", "SP DeletebudgetDataById", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("DeleteBudget", cmd, "delete");
                // An empty result set throws at Rows[0] rather than returning an empty message.
                msg = dt.Rows[0]["Message"].ToString();

            }
            catch (Exception)
            {
                throw;
            }
            CommanCls.informationLog("BudgetMasterOrclBAL", "DeletebudgetDataById", "Function End", "Step 4");

            return msg;
        }

        /// <summary>
        /// Runs AddBudgetValidation, which has one output parameter and no cursor, and returns its
        /// integer result. A DBNull result becomes 0.
        /// </summary>
        public int CanCreateBudget()
        {
            int result = 0;
            cmd = new OracleCommand();
            cmd.Parameters.Add("p_result", OracleDbType.Int32).Direction = System.Data.ParameterDirection.Output;
            // ExecuteNonQuery is given this same command object, so the output value is read back
            // from cmd's own Parameters collection after the call.
            ClsOracleDataBase.ExecuteNonQuery("AddBudgetValidation", cmd);
            if (cmd.Parameters["p_result"].Value != DBNull.Value)
            {
                result = Convert.ToInt32(cmd.Parameters["p_result"].Value.ToString());
            }
            return result;
        }

        /// <summary>
        /// Loads the editable fields of one budget by encrypted id, including BSD and Status, which
        /// GetBudgetDataById does not fill.
        /// </summary>
        public BudgetMaster GetEditedBudgetInfoBy(string Id)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetEditedBudgetInfoBy", "Function Start", "Step 2");

                Id = clsEncr.DecryptStringAES(Id);
                BudgetMaster _budget = new BudgetMaster();
                cmd = new OracleCommand();
                // The decrypted id must be integer text, or Convert.ToInt32 throws before the
                // procedure runs.
                cmd.Parameters.Add("v_Id", OracleDbType.Int32).Value = Convert.ToInt32(Id);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetEditedBudgetInfoBy", "SP GETEDITEDBUDGETMASTERBYID", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("GETEDITEDBUDGETMASTERBYID", cmd, "edit");


                // With no row, a blank BudgetMaster is returned.
                if (dt.Rows.Count > 0)
                {
                    // The id is encrypted again, matching the form the caller sent in.
                    _budget.Id = dt.Rows[0]["Id"].ToString() == "" ? "" : decrypt.EncryptStringAES(dt.Rows[0]["Id"].ToString());
                    _budget.FinancialYear = dt.Rows[0]["FinancialYear"].ToString();
                    _budget.BSD = dt.Rows[0]["bsd"].ToString();
                    _budget.AllocatedAmount = dt.Rows[0]["fab"].ToString();
                    _budget.Tax = dt.Rows[0]["Tax"].ToString();
                    _budget.CreatedBy = dt.Rows[0]["CreatedBy"].ToString();
                    _budget.UpdatedBy = dt.Rows[0]["UpdatedBy"].ToString();
                    _budget.Status = dt.Rows[0]["Status"].ToString();
                    // An empty or DBNull ReviewStatus becomes 0. A value such as 2 is converted
                    // from the column object to 2.
                    _budget.ReviewStatus = Convert.ToInt32(dt.Rows[0]["ReviewStatus"].ToString() == "" ? 0 : dt.Rows[0]["ReviewStatus"]);
                }
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetEditedBudgetInfoBy", "Function End", "Step 4 End");

                return _budget;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists the ULB accounts for a budget, sorted by ULB name. BudgetId is plain integer text
        /// and is not decrypted.
        /// </summary>
        public List<ULBAccountLimit> GetULBAccounts(string BudgetId)
        {
            List<ULBAccountLimit> objList = new List<ULBAccountLimit>();
            DataSet ds;
            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetULBAccounts", "Function Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_budgetId", OracleDbType.Int32).Value =Convert.ToInt32(BudgetId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetULBAccounts", "SP GETULBACCOUNTS", "Step 3");
                // Only the first table of the data set is mapped.
                ds = ClsOracleDataBase.GetDataSet("GETULBACCOUNTS", cmd);
                DataTable dt = ds.Tables[0];
                
                if (dt.Rows.Count > 0)
                {
                    // AccountId is encrypted before it leaves, while the save methods parse
                    // AccountId as a plain integer. Area and Population are parsed as decimals, so
                    // an empty or DBNull value throws FormatException. The AEO and IEC limits come
                    // back as "" for DBNull, because DataRow values never ToString to null.
                    // Sorting uses the default string comparer on ULBName.
                    objList = (
                    from dr in dt.Rows.Cast<DataRow>()
                    select new ULBAccountLimit()
                    {
                        AccountId = dr["AccountId"].ToString()=="" ? "" : clsEncr.EncryptStringAES(dr["AccountId"].ToString()),
                        ULBName = dr["ULBNAME"].ToString(),
                        Area = Convert.ToDecimal(dr["Area"].ToString()),
                        Population = Convert.ToDecimal(dr["Population"].ToString()),
                        UlbId= Convert.ToInt32(dr["ULBID"].ToString()),
                        BalanceLimit = dr["BALANCELIMIT"].ToString(),
                        AEObalancelimit = dr["AEObalancelimit"].ToString()==null? null : dr["AEObalancelimit"].ToString(),
                         IECbalancelimit = dr["IECbalancelimit"].ToString()==null? null : dr["IECbalancelimit"].ToString(),
                    }
                    ).OrderBy(x => x.ULBName).ToList();
                }
            }
            catch (Exception ex)
            
            {
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterOrclBAL", "GetULBAccounts", "Function End", "Step 4");
            // An empty result gives an empty list, not null.
            return objList;
        }

        /// <summary>
        /// Lists the sanction records for a budget as anonymous objects, or returns null when there
        /// are none. Id is plain integer text.
        /// </summary>
        public Object GETSANCTIONEDBUDGET(string Id)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "GETSANCTIONEDBUDGET", "Function Start", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Id", OracleDbType.Int32).Value = Convert.ToInt32(Id);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "GETSANCTIONEDBUDGET", "SP GETSANCTIONEDBUDGET", "Step 3");
                // An empty table name is passed, and only the returned table's rows are used.
                DataTable dt = ClsOracleDataBase.GetDataTable("GETSANCTIONEDBUDGET", cmd, "");

                if (dt.Rows.Count > 0)
                {
                    // SANCTIONAMT and TAX are parsed as decimals, so an empty value throws. A
                    // DBNull CreatedDate becomes DateTime.MinValue and shows as 01-01-0001 12:00
                    // AM. ReviewStatus "1" shows "Pending", "2" shows "Approved", and every other
                    // value, including empty, shows "Rejected".
                    var customList =
                    (from dr in dt.Rows.Cast<DataRow>()
                     select 
                     new {
                         Id = dr["Id"].ToString(),
                         SanctionAmount=Convert.ToDecimal(dr["SANCTIONAMT"].ToString()),
                         Tax=Convert.ToDecimal(dr["TAX"].ToString()),
                         BudgetId=dr["BUDGETID"].ToString(),
                         CreatedDate = Convert.ToDateTime(dr["CreatedDate"] == DBNull.Value ? null : dr["CreatedDate"]).ToString("dd-MM-yyyy hh:mm tt").ToString(),
                         ReviewStatus = dr["REVIEWSTATUS"].ToString()=="1" ? "Pending" : dr["REVIEWSTATUS"].ToString()=="2" ? "Approved" : "Rejected",
                         }).ToList();
                    // The end step is logged only on this path. The empty path returns without
                    // logging it.
                    CommanCls.informationLog("BudgetMasterOrclBAL", "GETSANCTIONEDBUDGET", "Function End", "Step 4 End");
                    return customList;
                }
                else
                {
                    // Callers receive null here, not an empty list, and must check for it.
                    return null;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Builds a SanctionBudgetAmount from two procedures run with the same plain id: one for
        /// the header amounts and one for the per-ULB limit rows.
        /// </summary>
        public Object GetSanctionedBudgetById(string Id)
        {

            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetSanctionedBudgetById", "Function Start", "Step 2");

                DataTable dt;
                SanctionBudgetAmount _budget = new SanctionBudgetAmount();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Id", OracleDbType.Int32).Value = Convert.ToInt32(Id);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetSanctionedBudgetById", "SP GetSanctionedBudgetAmt", "Step 3");
                // The first query fills the header fields from its first row only.
                dt = ClsOracleDataBase.GetDataTable("GetSanctionedBudgetAmt", cmd, "");
                // With no header row the fields keep their defaults, but the second query still
                // runs.
                if (dt.Rows.Count > 0)
                {
                    _budget.SanctionAmount = dt.Rows[0]["SanctionAmt"].ToString();
                    _budget.Tax = dt.Rows[0]["Tax"].ToString();
                    _budget.Status = dt.Rows[0]["Status"].ToString();
                    _budget.ReviewStatus = dt.Rows[0]["ReviewStatus"].ToString();
                    _budget.FundAllocation1 = dt.Rows[0]["FundAllocation1"].ToString();
                    _budget.FundAllocation2 = dt.Rows[0]["FundAllocation2"].ToString();
                    _budget.FundAllocation3 = dt.Rows[0]["FundAllocation3"].ToString();
                    _budget.FundAllocation4 = dt.Rows[0]["FundAllocation4"].ToString();
                    _budget.FundAllocation4 = dt.Rows[0]["FundAllocation4"].ToString();
                    _budget.CreatedBy = dt.Rows[0]["CreatedBy"].ToString();
                }

                // A new command is created because the second procedure needs its own parameter
                // set and cursor.
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Id", OracleDbType.Int32).Value = Convert.ToInt32(Id);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetSanctionedBudgetById", "SP GetSanctionedBudgetById", "Step 4");
                dt = ClsOracleDataBase.GetDataTable("GetSanctionedBudgetById", cmd, "");

                if (dt.Rows.Count > 0)
                {

                    // AccountId is returned plain here, unlike in GetULBAccounts. Population is
                    // parsed with Convert.ToInt64, so a fractional value like "12.5" throws
                    // FormatException. The flags become true only for "1". OUTSTANDING fills
                    // BalanceLimit. isFirstAllocation must hold integer text. If no rows come
                    // back, AccountDetails is left as the model created it.
                    _budget.AccountDetails =
                    (from dr in dt.Rows.Cast<DataRow>()
                     select new ULBAccountLimit()
                     {
                         ULBName = dr["ULBNAME"].ToString(),
                         Area = Convert.ToDecimal(dr["Area"].ToString()),
                         Population = Convert.ToInt64(dr["Population"].ToString()),
                         PopulationWattage = dr["PopulationWattage"].ToString(),
                         AreaWattage = dr["AreaWattage"].ToString(),
                         AccountId = dr["AccountId"].ToString(),
                         AreaTaxColloection = dr["AreaTaxColloection"].ToString(),
                         PopulationTaxColloection = dr["PopulationTaxColloection"].ToString(),
                         isAreaTaxColloection = dr["IsAreaTaxColloection"].ToString() == "1" ? true : false,
                         isPopulationTaxColloection = dr["IsPopulationTaxColloection"].ToString() == "1" ? true : false,
                         AllocationLimit = dr["ALLOCATIONLIMIT"].ToString()==null ? null : dr["ALLOCATIONLIMIT"].ToString(),
                         BalanceLimit = dr["OUTSTANDING"].ToString()==null ? null : dr["OUTSTANDING"].ToString(),
                         AEObalancelimit = dr["AEObalancelimit"].ToString()==null ? null : dr["AEObalancelimit"].ToString(),
                         IECbalancelimit = dr["IECbalancelimit"].ToString()==null ? null : dr["IECbalancelimit"].ToString(),
                         IsFirstAllocation = Convert.ToInt32(dr["isFirstAllocation"].ToString()),

                     }).OrderBy(x=>x.ULBName).ToList();
                }

                CommanCls.informationLog("BudgetMasterOrclBAL", "GetSanctionedBudgetById", "Function End", "Step 5");
                // The object is returned even when both queries found nothing.
                return _budget;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns only the per-ULB rows for a budget id. The header fields of the returned
        /// SanctionBudgetAmount are left at their defaults.
        /// </summary>
        public Object GetSanctionedBudgetByBudgetId(string Id)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetSanctionedBudgetByBudgetId", "Function Start", "Step 1");

                DataTable dt;
                SanctionBudgetAmount _budget = new SanctionBudgetAmount();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_Id", OracleDbType.Int32).Value = Convert.ToInt32(Id);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetSanctionedBudgetByBudgetId", "SP GETSANCTIONEDBYID", "Step 2");
                // Id is plain integer text. It is not decrypted.
                dt = ClsOracleDataBase.GetDataTable("GETSANCTIONEDBYID", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    // This procedure's tax columns are read under the COLLECTION spelling, while
                    // GetSanctionedBudgetById reads the Colloection spelling. Otherwise the
                    // mapping is the same: Int64 population, "1" flags, OUTSTANDING into
                    // BalanceLimit, and sorting by ULB name.
                    _budget.AccountDetails =
                    (from dr in dt.Rows.Cast<DataRow>()
                     select new ULBAccountLimit()
                     {
                         ULBName = dr["ULBNAME"].ToString(),
                         Area = Convert.ToDecimal(dr["Area"].ToString()),
                         Population = Convert.ToInt64(dr["Population"].ToString()),
                         PopulationWattage = dr["PopulationWattage"].ToString(),
                         AreaWattage = dr["AreaWattage"].ToString(),
                         AccountId = dr["AccountId"].ToString(),
                         AreaTaxColloection = dr["AREATAXCOLLECTION"].ToString(),
                         PopulationTaxColloection = dr["POPULATIONTAXCOLLECTION"].ToString(),
                         isAreaTaxColloection = dr["ISAREATAXCOLLECTION"].ToString() == "1" ? true : false,
                         isPopulationTaxColloection = dr["ISPOPULATIONTAXCOLLECTION"].ToString() == "1" ? true : false,
                         AllocationLimit = dr["ALLOCATIONLIMIT"].ToString()==null ? null : dr["ALLOCATIONLIMIT"].ToString(),
                         BalanceLimit = dr["OUTSTANDING"].ToString()==null ? null : dr["OUTSTANDING"].ToString(),
                         AEObalancelimit = dr["AEObalancelimit"].ToString()==null ? null : dr["AEObalancelimit"].ToString(),
                         IECbalancelimit = dr["IECbalancelimit"].ToString()==null ? null : dr["IECbalancelimit"].ToString(),
                         IsFirstAllocation = Convert.ToInt32(dr["isFirstAllocation"].ToString()),

                     }).OrderBy(x=>x.ULBName).ToList();
                }

                CommanCls.informationLog("BudgetMasterOrclBAL", "GetSanctionedBudgetByBudgetId", "Function End", "Step 3");
                return _budget;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Approves or rejects a budget. All three arguments are encrypted, and the procedure's
        /// message is returned.
        /// </summary>
        public string ApproveOrReject(string Id, string status,string uid)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "ApproveOrReject", "Function Start", "Step 2");
                cmd = new OracleCommand();
                // The decrypted budget id must be integer text.
                cmd.Parameters.Add("p_BUDGETID", OracleDbType.Int32).Value = Convert.ToInt32(decrypt.DecryptStringAES(Id));
                // Only a decrypted status of exactly "Approve" approves: it sends Status 1 and
                // ReviewStatus 2. Any other text, for example "Reject", sends Status 0 and
                // ReviewStatus 3.
                cmd.Parameters.Add("p_Status", OracleDbType.Int32).Value = Convert.ToInt32(decrypt.DecryptStringAES(status) == "Approve" ? "1" : "0");
                // ReviewStatus 2 is the value that GETSanctionedAmt keeps and that
                // GETSANCTIONEDBUDGET shows as "Approved". It is sent as a string into an Int32
                // parameter.
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = decrypt.DecryptStringAES(status) == "Approve" ? "2" : "3";
                // The same decrypted uid fills the logged-in user, created-by and updated-by
                // slots, and it must parse as an integer for the first of these.
                cmd.Parameters.Add("p_LoggedInUser", OracleDbType.Int32).Value = Convert.ToInt32(decrypt.DecryptStringAES(uid));
                cmd.Parameters.Add("p_CreatedBy", OracleDbType.Varchar2).Value = decrypt.DecryptStringAES(uid);
                cmd.Parameters.Add("p_UpdtedBy", OracleDbType.Varchar2).Value = decrypt.DecryptStringAES(uid);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "ApproveOrReject", "SP UDPBUDGETAUTHORIZE", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("UDPBUDGETAUTHORIZE", cmd, "");
                CommanCls.informationLog("BudgetMasterOrclBAL", "ApproveOrReject", "Function End", "Step 4 End");

                // An empty result set throws at Rows[0].
                return dt.Rows[0]["Message"].ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the admin percentage settings for an id and returns them in one AdminConfigMaster.
        /// </summary>
        public AdminConfigMaster AdminPercentage(string id)
        {
            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "AdminPercentage", "Function Start", "Step 2");

                AdminConfigMaster obj = new AdminConfigMaster();
                cmd = new OracleCommand();
                // The id is sent as a Varchar2 exactly as received, with no decryption or
                // conversion.
                cmd.Parameters.Add("v_Id", OracleDbType.Varchar2).Value = id;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "AdminPercentage", "SP GETAdminBudgetPercentage Exe  ", "Step 3");
                DataTable dt = ClsOracleDataBase.GetDataTable("GETAdminBudgetPercentage", cmd, "");

                // Only the first row is read. An empty table throws, and a DBNull in any numeric
                // column throws InvalidCastException from Convert.
                obj.AdminExpense = Convert.ToDecimal(dt.Rows[0]["ADMINEXPENSE"]);
                obj.ULBAANDOE = Convert.ToDecimal(dt.Rows[0]["ULBAANDOE"]);
                obj.ULBIEC = Convert.ToDecimal(dt.Rows[0]["ULBIEC"]);
                obj.RemainingAllocatedAmount = dt.Rows[0]["RemainingAllocatedAmount"].ToString();
                // If these columns come back as decimals, Convert.ToInt32 rounds halves to even,
                // so 12.5 becomes 12 and 13.5 becomes 14.
                obj.Area = Convert.ToInt32(dt.Rows[0]["AREA"]);
                obj.Tax = Convert.ToInt32(dt.Rows[0]["TAX"]);
                obj.AuditValue = Convert.ToInt32(dt.Rows[0]["AUDITVALUE"]);
                obj.Population = Convert.ToInt32(dt.Rows[0]["POPULATIONPERCENTAGE"]);
                CommanCls.informationLog("BudgetMasterOrclBAL", "AdminPercentage", "Function End", "Step 4");

                return obj;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the approved sanction amounts for an encrypted budget id. Rows with any other
        /// review status are dropped.
        /// </summary>
        public List<BudgetMaster> GETSanctionedAmt(string Id)
        {
            Id = clsEncr.DecryptStringAES(Id);
            DataSet ds;
            List<BudgetMaster> budgetList = new List<BudgetMaster>();
            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "GETSanctionedAmt", "Function Start", "Step 2");
                cmd = new OracleCommand();
                // An empty decrypted id becomes 0. Any other value must be integer text.
                cmd.Parameters.Add("v_Id", OracleDbType.Int32).Value = Id=="" ? 0 : Convert.ToInt32(Id);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "GETSanctionedAmt", "SP GETSanctionedAmt", "Step 3");
                ds = ClsOracleDataBase.GetDataSet("GETSanctionedAmt", cmd);
                DataTable dt = ds.Tables[0];

                if (dt.Rows.Count > 0)
                {

                    // sanctionamt is placed in AllocatedAmount. REVIEWSTATUS must be integer text
                    // or Convert throws, and only rows with 2 are kept, the value ApproveOrReject
                    // writes on approval. A DBNull CreatedDate shows as 01-01-0001 12:00 AM.
                    budgetList =
                    (from dr in dt.Rows.Cast<DataRow>()
                     select new BudgetMaster()
                     {
                         AllocatedAmount=dr["sanctionamt"].ToString(),
                         Tax=dr["tax"].ToString(),
                         ReviewStatus = Convert.ToInt32(dr["REVIEWSTATUS"].ToString()),
                         ReleaseDate = Convert.ToDateTime(dr["CreatedDate"] == DBNull.Value ? null : dr["CreatedDate"]).ToString("dd-MM-yyyy hh:mm tt").ToString(),
                     }).Where(x=>x.ReviewStatus==2).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("BudgetMasterOrclBAL", "GETSanctionedAmt", "Function End", "Step 4");

            return budgetList;
        }

        /// <summary>
        /// Returns the per-ULB allocation limit, IEC and AOE amounts for a plain id as anonymous
        /// objects sorted by ULB name, or null when there are none.
        /// </summary>
        public object GetULBFundAllocation(string Id)
        {

            try
            {
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetULBFundAllocation", "Function Start", "Step 2");

                cmd = new OracleCommand();
                // An empty id becomes 0. Any other value must be integer text.
                cmd.Parameters.Add("v_Id", OracleDbType.Int32).Value =Id=="" ? 0 : Convert.ToInt32(Id);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = System.Data.ParameterDirection.Output;
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetULBFundAllocation", " SP GETSANCTIONEDAMTBYID", "Step 3");
                DataSet ds = ClsOracleDataBase.GetDataSet("GETSANCTIONEDAMTBYID", cmd);
                DataTable dt = ds.Tables[0];

                if (dt.Rows.Count > 0)
                {
                    var customList =
                    (from dr in dt.Rows.Cast<DataRow>()
                     select
                     new
                     {
                         // All three amounts are parsed as decimals, so an empty or DBNull column
                         // throws FormatException.
                         AllocationLimit=Convert.ToDecimal(dr["ALLOCATIONLIMIT"].ToString()),
                         IEC=Convert.ToDecimal(dr["IEC"].ToString()),
                         AOE=Convert.ToDecimal(dr["AOE"].ToString()),
                         ULBName=dr["ULBNAME"].ToString(),
                         
                     }).OrderBy(x=>x.ULBName).ToList();
                    return customList;
                }

                // Reached only when there are no rows, because the non-empty branch returns first.
                CommanCls.informationLog("BudgetMasterOrclBAL", "GetULBFundAllocation", " Function End", "Step 4");


            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The no-rows case ends here with null.
            return null;

        }

        /// <summary>
        /// Runs the same AddBudgetValidation procedure and reads the same output as
        /// CanCreateBudget, with a DBNull result mapped to 0.
        /// </summary>
        public int CheckBudgetValidation()
        {
            int result = 0;
            cmd = new OracleCommand();
            cmd.Parameters.Add("p_result", OracleDbType.Int32).Direction = System.Data.ParameterDirection.Output;
            ClsOracleDataBase.ExecuteNonQuery("AddBudgetValidation", cmd);

            if (cmd.Parameters["p_result"].Value != DBNull.Value)
            {
                result = Convert.ToInt32(cmd.Parameters["p_result"].Value.ToString());
            }
            return result;
        }

    }




}
