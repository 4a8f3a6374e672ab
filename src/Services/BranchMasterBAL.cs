/*
 * Manages branch records and bulk-imports branches from uploaded rows, calling stored procedures
 * through clsDatabase. The single-branch methods build a new SqlCommand in the shared cmd field
 * and map result rows onto BranchModel, sending branch ids out through EncryptStringAES. The bulk
 * import runs in two steps. UploadBanch first checks the header names; GetXmlPath then validates
 * each row, resolves its country, state and city ids and checks its branch code against the batch
 * and the database, turning each accepted row into an XML element. UploadBanch sends that XML to
 * UDPUploadBranch and puts a coloured summary, built from the imported count, ahead of the per-row
 * messages GetXmlPath collected.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Security;
using System.Text;

namespace LMSBankApi.Services
{
    public class BranchMasterBAL
    {
        /// <summary>
        /// Shared by the single-branch methods, each of which replaces it with a new command before
        /// adding parameters; UploadBanch and GetXmlPath use local commands instead.
        /// </summary>
        SqlCommand cmd;
        /// <summary>
        /// Lists the rows GetBranchMaster returns for the given id parameter. An empty result
        /// leaves the empty list created above.
        /// </summary>
        public List<BranchModel> GetBranchData(int branchId)
        {
            DataTable dt;
            List<BranchModel> BranchModelList = new List<BranchModel>();
            try
            {
                cmd = new SqlCommand();
                clsEncr decrypt = new clsEncr();
                cmd.Parameters.AddWithValue("@branchId", branchId);
                dt = clsDatabase.GetDataTable("GetBranchMaster", cmd, "branchMaster");
                if (dt.Rows.Count > 0)
                {
                    BranchModelList = (from dr in dt.Rows.Cast<DataRow>()
                                       select new BranchModel()
                                       {
                                           // BranchId leaves this method through EncryptStringAES,
                                           // while an empty id stays empty. CountryId, StateId and
                                           // CityId use Convert.ToInt32 on the raw value, so a
                                           // DBNull there throws. IsBranchExistInAccount is parsed
                                           // from its text, so it must read True or False, in any
                                           // case.
                                           BranchId = dr["BranchId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dr["BranchId"].ToString()),
                                           BranchName = dr["BranchName"].ToString(),
                                           Correspondent = dr["CorrespondentBank"].ToString(),
                                           BankName = dr["BankName"].ToString(),
                                           BranchCode = dr["BranchCode"].ToString(),
                                           BICCode = dr["BICCode"].ToString(),
                                           MICRCode = dr["MICRCode"].ToString(),
                                           IFSCCode = dr["IFSCCode"].ToString(),
                                           City = Convert.ToString(dr["CityName"]),
                                           CountryId = Convert.ToInt32(dr["CountryId"]),
                                           StateId = Convert.ToInt32(dr["StateId"]),
                                           CityId = Convert.ToInt32(dr["CityId"]),
                                           Address1 = dr["Address1"].ToString(),
                                           Address2 = dr["Address2"].ToString(),
                                           IsBranchExistInAccount= Convert.ToBoolean(dr["IsBranchExistInAccount"].ToString())
                                       }).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return BranchModelList;
        }

        public BranchModel GetBranchDataById(int BranchId)
        {
            DataTable dt;
            BranchModel Branch = new BranchModel();
            try
            {
                cmd = new SqlCommand();
                clsEncr decrypt = new clsEncr();
                cmd.Parameters.AddWithValue("@vFlag", "GetBranchById");
                cmd.Parameters.AddWithValue("@BranchId", BranchId);
                dt = clsDatabase.GetDataTable("GetBranchMaster", cmd, "branchMaster");
                if (dt.Rows.Count > 0)
                {
                    // The id is sent out through EncryptStringAES, as in GetBranchData, so callers
                    // never see the raw number here.
                    Branch.BranchId = dt.Rows[0]["BranchId"].ToString() == "" ? "" : decrypt.EncryptStringAES(dt.Rows[0]["BranchId"].ToString());
                    Branch.Correspondent = dt.Rows[0]["CorrespondentBank"].ToString();
                    Branch.BankName = dt.Rows[0]["BankName"].ToString();
                    Branch.BranchName = dt.Rows[0]["BranchName"].ToString();
                    Branch.BranchCode = dt.Rows[0]["BranchCode"].ToString();
                    Branch.BICCode = dt.Rows[0]["BICCode"].ToString();
                    Branch.IFSCCode = dt.Rows[0]["IFSCCode"].ToString();
                    Branch.MICRCode = dt.Rows[0]["MICRCode"].ToString();
                    Branch.Address1 = dt.Rows[0]["Address1"].ToString();
                    Branch.Address2 = dt.Rows[0]["Address2"].ToString();
                    Branch.CountryId = Convert.ToInt32(dt.Rows[0]["CountryId"]);
                    Branch.StateId = Convert.ToInt32(dt.Rows[0]["StateId"]);
                    Branch.CityId = Convert.ToInt32(dt.Rows[0]["CityId"]);
                    Branch.Country = Convert.ToString(dt.Rows[0]["CountryName"]);
                    Branch.State = Convert.ToString(dt.Rows[0]["StateName"]);
                    Branch.City = Convert.ToString(dt.Rows[0]["CityName"]);
                    // An empty CreatedBy is shown as Admin, while UpdatedBy is copied as is, so an
                    // empty value stays empty.
                    Branch.CreatedBy= dt.Rows[0]["CreatedBy"].ToString()== "" ? "Admin" : dt.Rows[0]["CreatedBy"].ToString();
                    Branch.CreatedDate = Convert.ToString(dt.Rows[0]["CreatedDate"]);
                    Branch.UpdatedBy = dt.Rows[0]["UpdatedBy"].ToString();
                    Branch.UpdatedDate = Convert.ToString(dt.Rows[0]["UpdatedDate"]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Branch;
        }
        public BranchModel SaveBranchMasterDetails(BranchModel objbranch)
        {
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@BranchId", objbranch.BranchId); 
                cmd.Parameters.AddWithValue("@CorrespondentBank", objbranch.Correspondent);
                cmd.Parameters.AddWithValue("@BankName", objbranch.BankName);
                cmd.Parameters.AddWithValue("@BranchCode", objbranch.BranchCode);
                cmd.Parameters.AddWithValue("@BranchName", objbranch.BranchName);
                cmd.Parameters.AddWithValue("@BICCode", objbranch.BICCode);
                cmd.Parameters.AddWithValue("@IFSCCode", objbranch.IFSCCode);
                cmd.Parameters.AddWithValue("@MICRCode", objbranch.MICRCode);
                cmd.Parameters.AddWithValue("@Address1", objbranch.Address1);
                cmd.Parameters.AddWithValue("@Address2", objbranch.Address2);
                cmd.Parameters.AddWithValue("@CountryId", objbranch.CountryId);
                cmd.Parameters.AddWithValue("@StateId", objbranch.StateId);
                cmd.Parameters.AddWithValue("@CityId", objbranch.CityId);
                if (objbranch.BranchId == "0")
                {
                    cmd.Parameters.AddWithValue("@createdBy", objbranch.CreatedBy);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@updtedBy", objbranch.UpdatedBy);
                }
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;

                cmd.Parameters.Add("@CurrentBranchId", SqlDbType.Int, 100);
                cmd.Parameters["@CurrentBranchId"].Direction = ParameterDirection.Output;
                clsDatabase.GetDataSet("InsertUpdateBranchMaster", cmd);

                
                // Output values exist only after the procedure has run, so they are read here and
                // copied onto objbranch, the same instance that is returned to the caller.
                objbranch.msg = Convert.ToString(cmd.Parameters["@Message"].Value);
                objbranch.CurrentBranchId = Convert.ToInt32(cmd.Parameters["@CurrentBranchId"].Value);

                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objbranch;
        }

        /// <summary>
        /// Runs DeleteBranch and returns a fixed success text; a database error propagates instead
        /// of producing a message.
        /// </summary>
        public string DeleteBranchDataById(int BranchId)
        {
            string msg = string.Empty;
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@BranchId", BranchId);
                clsDatabase.ExecuteNonQuery("DeleteBranch", cmd);
                msg = "Branch Deleted Successful.";
            }
            catch (Exception)
            {
                throw;
            }
            return msg;
        }
        /// <summary>
        /// Returns the scalar from UDPIsBranchInUsed as an int; a null scalar converts to 0.
        /// </summary>
        public int IsBranchInUsed(int id)
        {
            cmd = new SqlCommand();
            try
            {
                cmd.Parameters.AddWithValue("@BranchId", id);
                int count = Convert.ToInt32(clsDatabase.ExecuteScalar("UDPIsBranchInUsed", cmd));
                return count;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Imports a batch of branch rows. The header check runs first, and the rows are validated
        /// and sent only when every header name is known. The returned text starts with a colour,
        /// the marker ",@" and a summary, followed by any per-row messages.
        /// </summary>
        public StringBuilder UploadBanch(List<UploadBranch> uploadBranch, string headerColumns, string UserId)
        {
            string res = string.Empty;
            string bn = string.Empty;
            StringBuilder result = new StringBuilder();
            try
            {

                bool ColumnExist = true;
                // The accepted header names. The match is exact and case-sensitive, and only
                // unknown names are reported, so a header that leaves some of these out still
                // passes.
                List<string> ListHeaderColumn = new List<string>();
                ListHeaderColumn.Add("CorrespondentBank");
                ListHeaderColumn.Add("BankName");
                ListHeaderColumn.Add("BranchCode");
                ListHeaderColumn.Add("BranchName");
                ListHeaderColumn.Add("BICCode");
                ListHeaderColumn.Add("IFSCCode");
                ListHeaderColumn.Add("MICRCode");
                ListHeaderColumn.Add("Address1");
                ListHeaderColumn.Add("Address2");
                ListHeaderColumn.Add("Country");
                ListHeaderColumn.Add("State");
                ListHeaderColumn.Add("City");


                StringBuilder columnName = new StringBuilder();

                // The header is split on commas without trimming, so a name with a surrounding
                // space does not match. Each unknown name is HTML-encoded before it is added to
                // the message. For example, the header "BankName,Zip" sets ColumnExist to false
                // and lists "Zip, ".
                string[] array = headerColumns.Split(',');
                foreach (string s in array)
                {
                    if (!ListHeaderColumn.Contains(s))
                    {
                        ColumnExist = false;
                        columnName.Append(WebUtility.HtmlEncode(s) + ", ");
                    }
                }

                if (ColumnExist)
                {
                    // result goes in by reference, so GetXmlPath appends one line per failed
                    // check. The summary is later inserted at position 0, which puts it above
                    // those lines. The returned string holds the XML text of the accepted rows,
                    // and it is what the procedure receives as @UploadBranchXml.
                    string outputFilePath = GetXmlPath(uploadBranch, headerColumns, ref result);
                    if (outputFilePath.Length > 0)
                    {
                        // Local command that hides the class-level cmd field.
                        SqlCommand cmd = new SqlCommand();
                        cmd.Parameters.AddWithValue("@UploadBranchXml", outputFilePath);
                        cmd.Parameters.AddWithValue("@UserId", Convert.ToInt32(UserId));
                        cmd.Parameters.Add("@Message", SqlDbType.VarChar, 200).Direction = ParameterDirection.Output;

                        // The procedure reports the number of imported rows as text in @Message. A
                        // value that is not numeric makes Convert.ToInt32 below throw; that error
                        // is logged and rethrown by the catch.
                        DataTable uploadedValue = clsDatabase.GetDataTable("UDPUploadBranch", cmd, "uploadBranch");
                        res = Convert.ToString(cmd.Parameters["@Message"].Value);

                        // The colour follows the count. A count of 0 gives Red, a count equal to
                        // the batch size gives Green, and anything else gives Orange. For example,
                        // 3 of 5 imported gives "Orange,@Records 3 / 5 imported, Please see below
                        // details for Failed records" plus the summary heading.
                        if (res == "0")
                        {
                            bn = "Records " + res + " / " + uploadBranch.Count.ToString() + " imported, Please see below details for Failed records";
                            result.Insert(0, "Red,@" + bn + ",<br/> <b>Import Summary</b> <br/> ");

                        }
                        else if (Convert.ToInt32(res) == uploadBranch.Count)
                        {
                            bn = "Records " + res + " / " + uploadBranch.Count.ToString() + " imported";
                            result.Insert(0, "Green,@" + bn + ",<br/>");
                        }
                        else
                        {
                            bn = "Records " + res + " / " + uploadBranch.Count.ToString() + " imported, Please see below details for Failed records";
                            result.Insert(0, "Orange,@" + bn + ",<br/> <b>Import Summary</b> <br/>");
                        }
                    }
                    else
                    {
                        res = "File not found";
                        result.Insert(0, res + "<br/>");
                    }
                }
                else
                {
                    // Unknown headers stop the import before any row is validated or any database
                    // call is made.
                    result.Insert(0, "Red,@" + columnName.ToString() + " Column does not belong to the table ,<br/>");
                }
            }
            catch (Exception Ex)
            {
                // The error is logged under the controller name and method, then rethrown, so the
                // caller still receives the exception.
                CommanCls.logerrors("BranchMasterApiController", "UploadBanch", Ex);
                throw;
            }
            return result;
        }
        /// <summary>
        /// Validates each uploaded row and builds the XML that UDPUploadBranch receives, appending
        /// one message per failed check to returnResult. A row becomes a Rows element only under
        /// five conditions: its required fields are present, its codes pass their checks, its state
        /// and city resolve to nonzero ids, its code does not repeat an earlier row in the batch,
        /// and UDPIsBranchCodeInUsed returns 0. Failed rows are left out, so the XML can hold just
        /// the root element.
        /// </summary>
        public string GetXmlPath(List<UploadBranch> uploadBranch, string headerColumns, ref StringBuilder returnResult)
        {
            try
            {
                int count = 1;

                // Holds, for the current row, how many rows up to and including it share its code.
                // Only the first row for each repeated code is kept; later ones are rejected.
                int isValidBranchCode = 0;

                // count is the row number shown in every message. After this increment it starts
                // at 2, so the first item is reported as 2 and the second as 3.
                count = count + 1;


                // Overwritten by the lookups for each row; 0 means the name was not found under
                // its parent.
                int iStateId = 0;
                int iCityId = 0;


                bool IsValidBranch;
                StringBuilder sb = new StringBuilder();
                sb.Append("<UploadBranch>");

                foreach (UploadBranch value in uploadBranch)
                {
                    // Per-row flags, reset for each row. A failed check sets its flag to false,
                    // and the flags are tested together before the row is written. Required-field
                    // checks only add messages; missing fields are caught later by the null tests
                    // around the XML step.
                    IsValidBranch = true;
                    bool IsValidIFSC = true, IsValidBIC = true, IsValidMICR = true, IsValidBankFollowsCBName = true;

                    
                    if (value.CorrespondentBank == null)
                    {
                        returnResult.Append(count.ToString() + " Correspondent bank is required." + "<br/>");
                    }
                    if (value.BranchName == null)
                    {
                        returnResult.Append(count.ToString() + " Branch Name is required." + "<br/>");
                    }
                    if (value.BranchCode == null)
                    {
                        returnResult.Append(count.ToString() + " Branch Code is required." + "<br/>");
                    }

                    if (value.BranchCode != "" && value.BranchCode != null)
                    {
                        // Counts every row in the batch with the same code; the position check
                        // runs only when that count is above one.
                        var duplicatesBranch = uploadBranch.Where(a => a.BranchCode == value.BranchCode).Select(a => new { a.BranchCode });
                        if (duplicatesBranch.Count() > 1)
                        {
                            // The current row sits at index count - 2, so Take(count - 2) yields
                            // the rows before it. For codes A, B, A, the third row has count 4 and
                            // Take(2) holds one A, which gives 2 and rejects that row. The first A
                            // gets 0 + 1 = 1 and stays.
                            isValidBranchCode = uploadBranch.Take(count - 2).Count(a => a.BranchCode == value.BranchCode) + 1;
                            if (isValidBranchCode > 1)
                            {
                                IsValidBranch = false;
                                returnResult.Append(count.ToString() + " Branch code already Exist." + "<br/>");
                            }
                        }
                    }
                    if (value.IFSCCode == null)
                    {
                        returnResult.Append(count.ToString() + " IFSC Code is required." + "<br/>");
                    }
                    if (value.Country == null)
                    {
                        returnResult.Append(count.ToString() + " Country is required." + "<br/>");
                    }
                    if (value.State == null)
                    {
                        returnResult.Append(count.ToString() + " State is required." + "<br/>");
                    }
                    if (value.City == null)
                    {
                        returnResult.Append(count.ToString() + " City is required." + "<br/>");
                    }
                    if (value.CorrespondentBank != null)
                    {
                        // Comparisons use ToLower, so "YES", "Yes" and "yes" are treated alike.
                        // Values other than yes or no skip both branches and get a message of their own.
                        if (value.CorrespondentBank.ToLower() == "no")
                        {
                            // For "no", the bank name must be selsavo bank or selsavo, ignoring
                            // case; any other name clears IsValidBankFollowsCBName and keeps the
                            // row out of the XML.
                            if (value.BankName == null)
                            {
                                returnResult.Append(count.ToString() + " Bank Name is required." + "<br/>");
                            }
                            else if (value.BankName.ToLower() != "selsavo bank" && value.BankName.ToLower() != "selsavo")
                            {
                                returnResult.Append(count.ToString() + " If Correspondent Bank is NO then Bank Name should be SELSAVO BANK" + "<br/>");
                                IsValidBankFollowsCBName = false;

                            }
                        }
                        if (value.CorrespondentBank.ToLower() == "yes")
                        {
                            if (value.BankName == null)
                            {
                                returnResult.Append(count.ToString() + " Bank Name is required." + "<br/>");
                            }
                            else if (value.BankName.ToLower() == "selsavo bank" && value.BankName.ToLower().Contains("selsavo"))
                            {
                                returnResult.Append(count.ToString() + " If Correspondent Bank is YES then Bank Name should not be SELSAVO BANK" + "<br/>");
                                IsValidBankFollowsCBName = false;
                            }
                        }
                        if (value.CorrespondentBank.ToLower() != "yes" && value.CorrespondentBank.ToLower() != "no")
                        {
                            returnResult.Append(count.ToString() + " Correspondent bank should be YES or NO." + "<br/>");
                        }
                    }
                    // IFSC, BIC and MICR are checked for length and then against the CommanCls
                    // patterns. Both checks run, so one bad value can add two messages. BIC and
                    // MICR are checked only when present, so a missing one does not block the
                    // import, while IFSC is also required further down.
                    if (value.IFSCCode != null)
                    {
                        if (value.IFSCCode.Length != 11)
                        {
                            returnResult.Append(count.ToString() + " IFSC Code should be 11 digit.." + "<br/>");
                            IsValidIFSC = false;
                        }
                        if (!CommanCls.IsIFSCCode(value.IFSCCode))
                        {
                            returnResult.Append(count.ToString() + " IFSC Code must be in Correct Format." + "<br/>");
                            IsValidIFSC = false;
                        }

                    }
                    if (value.BICCode != null)
                    {
                        if (value.BICCode.Length > 12 || value.BICCode.Length <7)
                        {
                            returnResult.Append(count.ToString() + " BIC Code must be of 8 to 11 charcters." + "<br/>");
                            IsValidBIC = false;
                        }
                        if (!CommanCls.IsBICCode(value.BICCode))
                        {
                            returnResult.Append(count.ToString() + " BIC Code must be in Correct Format." + "<br/>");
                            IsValidBIC = false;
                        }
                    }
                    if (value.MICRCode != null)
                    {
                        if (value.MICRCode.Length != 9)
                        {
                            returnResult.Append(count.ToString() + " MICR Code must be of 9 digits." + "<br/>");
                            IsValidMICR = false;
                        }
                        if (!CommanCls.IsMICRCode(value.MICRCode))
                        {
                            returnResult.Append(count.ToString() + " MICR Code must be in Correct Format." + "<br/>");
                            IsValidMICR = false;
                        }
                    }
                    // The three lookups run for every row, even one that has already failed. They
                    // are chained: the state is looked up under the returned country id, and the
                    // city under the returned state id.
                    SqlCommand cmd1 = new SqlCommand();
                    cmd1.Parameters.AddWithValue("@Flag", "Country");
                    cmd1.Parameters.AddWithValue("@CountryName", value.Country);
                    int countryId = Convert.ToInt32(clsDatabase.ExecuteScalar("UDPValidateStateCity", cmd1));

                    SqlCommand cmd = new SqlCommand();
                    cmd.Parameters.AddWithValue("@Flag", "State");
                    cmd.Parameters.AddWithValue("@StateName", value.State);
                    cmd.Parameters.AddWithValue("@iCountryId", countryId);
                    iStateId = Convert.ToInt32(clsDatabase.ExecuteScalar("UDPValidateStateCity", cmd));

                    SqlCommand cmd2 = new SqlCommand();
                    cmd2.Parameters.AddWithValue("@Flag", "City");
                    cmd2.Parameters.AddWithValue("@CityName", value.City);
                    cmd2.Parameters.AddWithValue("@iStateId", iStateId);
                    iCityId = Convert.ToInt32(clsDatabase.ExecuteScalar("UDPValidateStateCity", cmd2));

                    // A 0 id adds a message here and also keeps the row out of the XML below.
                    if (iStateId == 0)
                    {
                        returnResult.Append(count.ToString() + " State Provided does not belong to the selected country." + "<br/>");
                    }
                    if (iCityId == 0)
                    {
                        returnResult.Append(count.ToString() + " City Provided does not belong to the selected state." + "<br/>");
                    }
                    // The import step splits on the correspondent value. Yes rows also need a bank
                    // name; in the else branch, no rows get their bank name replaced.
                    if (value.CorrespondentBank != null)
                    {
                        if (value.CorrespondentBank.ToLower() == "yes")
                        {
                            if (value.BankName == null)
                            {
                                returnResult.Append(count.ToString() + " Bank Name is required." + "<br/>");
                            }
                            if (value.CorrespondentBank != null && value.BranchCode != null && value.BankName != null &&
                            value.BranchName != null &&
                            value.IFSCCode != null &&
                            value.City != null && value.State != null && value.Country != null)
                            {
                                if (IsValidIFSC)
                                {
                                    if (IsValidBIC)
                                    {
                                        if (IsValidMICR && iStateId != 0 && iCityId != 0)
                                        {
                                            if (IsValidBankFollowsCBName)
                                            {
                                                if (IsValidBranch)
                                                {
                                                    SqlCommand cmdv = new SqlCommand();
                                                    string CorrespondentBank = "";

                                                    cmdv.Parameters.AddWithValue("@Branchcode", value.BranchCode);
                                                    // Checks the code against the database. A nonzero
                                                    // count rejects the row with the same message the
                                                    // in-batch duplicate check uses.
                                                    int count1 = Convert.ToInt32(clsDatabase.ExecuteScalar("UDPIsBranchCodeInUsed", cmdv));


                                                    // The stored value becomes "Yes" or "No", whatever
                                                    // the case of the input.
                                                    if (value.CorrespondentBank != null)
                                                    {
                                                        if (value.CorrespondentBank.ToLower() == "yes")
                                                        {
                                                            CorrespondentBank = "Yes";
                                                        }
                                                        if (value.CorrespondentBank.ToLower() == "no")
                                                        {
                                                            CorrespondentBank = "No";
                                                            value.BankName = "SELSAVO BANK";                       //if Correspondent Bank is false then automatically Bank
                                                                                                                   //Name saved in Excel sheet should be SELSAVO BANK.
                                                        }
                                                    }
                                                    if (count1 == 0)
                                                    {
                                                        // Each value passes through SecurityElement.Escape,
                                                        // which replaces XML special characters such as <
                                                        // and & with entities, so such characters in a name
                                                        // keep the XML well formed. Children are written in
                                                        // the order shown, with City before State.
                                                        sb.Append("<Rows> <CorrespondentBank>" + SecurityElement.Escape(CorrespondentBank) + "</CorrespondentBank>" + "<BankName>" + SecurityElement.Escape(value.BankName) + "</BankName>"
                                                                      + "<BranchCode>" + SecurityElement.Escape(value.BranchCode) + "</BranchCode>" + "<BranchName>" + SecurityElement.Escape(value.BranchName) + "</BranchName>" + "<BICCode>" + SecurityElement.Escape(value.BICCode) + "</BICCode>" + "<IFSCCode>" + SecurityElement.Escape(value.IFSCCode) + "</IFSCCode>"
                                                                      + "<MICRCode>" + SecurityElement.Escape(value.MICRCode) + "</MICRCode>" + "<Address1>" + SecurityElement.Escape(value.Address1) + "</Address1>" + "<Address2>" + SecurityElement.Escape(value.Address2) + "</Address2>"
                                                                      + "<Country>" + SecurityElement.Escape(value.Country) + "</Country>"
                                                                      + "<City>" + SecurityElement.Escape(value.City) + "</City>" + "<State>" + SecurityElement.Escape(value.State) + "</State>"
                                                                       + "</Rows>");
                                                    }
                                                    else
                                                    {
                                                        returnResult.Append(count.ToString() + " Branch code already Exist." + "<br/>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // This path is reached for any correspondent value other than "yes".
                            // Only "no" is imported here.
                            if (value.CorrespondentBank != null  && value.CorrespondentBank.ToLower() == "no" && value.BranchCode != null  &&
                            value.BranchName != null )
                            {
                                // Same set of checks as the yes branch, in a different order. The
                                // bank name is not required here because it is overwritten below.
                                if (IsValidBIC   &&
                            value.IFSCCode != null &&
                            value.City != null && value.State != null && value.Country != null)
                                {
                                    if (IsValidIFSC)
                                    {
                                       
                                        if (IsValidMICR && iStateId != 0 && iCityId != 0)
                                        {
                                            if (IsValidBankFollowsCBName)
                                            {
                                                if (IsValidBranch)
                                                {
                                                    SqlCommand cmdv = new SqlCommand();
                                                    string CorrespondentBank = "";
                                                    cmdv.Parameters.AddWithValue("@Branchcode", value.BranchCode);
                                                    // Same database check for the code as in the yes
                                                    // branch.
                                                    int count1 = Convert.ToInt32(clsDatabase.ExecuteScalar("UDPIsBranchCodeInUsed", cmdv));

                                                    if (value.CorrespondentBank.ToLower() == "yes")
                                                    {
                                                        CorrespondentBank = "Yes";
                                                    }
                                                    if (value.CorrespondentBank.ToLower() == "no")
                                                    {
                                                        CorrespondentBank = "No";
                                                        value.BankName = "SELSAVO BANK";                       //if Correspondent Bank is false then automatically Bank
                                                                                                               //Name saved in Excel sheet should be SELSAVO BANK.
                                                    }
                                                    if (count1 == 0)
                                                    {
                                                        sb.Append("<Rows> <CorrespondentBank>" + SecurityElement.Escape(CorrespondentBank) + "</CorrespondentBank>" + "<BankName>" + SecurityElement.Escape(value.BankName) + "</BankName>"
                                                                      + "<BranchCode>" + SecurityElement.Escape(value.BranchCode) + "</BranchCode>" + "<BranchName>" + SecurityElement.Escape(value.BranchName) + "</BranchName>" + "<BICCode>" + SecurityElement.Escape(value.BICCode) + "</BICCode>" + "<IFSCCode>" + SecurityElement.Escape(value.IFSCCode) + "</IFSCCode>"
                                                                      + "<MICRCode>" + SecurityElement.Escape(value.MICRCode) + "</MICRCode>" + "<Address1>" + SecurityElement.Escape(value.Address1) + "</Address1>" + "<Address2>" + SecurityElement.Escape(value.Address2) + "</Address2>"
                                                                      + "<Country>" + SecurityElement.Escape(value.Country) + "</Country>"
                                                                      + "<City>" + SecurityElement.Escape(value.City) + "</City>" + "<State>" + SecurityElement.Escape(value.State) + "</State>"
                                                                       + "</Rows>");
                                                    }
                                                    else
                                                    {
                                                        returnResult.Append(count.ToString() + " Branch code already Exist." + "<br/>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Advanced for every row, including rejected ones, so messages keep matching
                    // row positions.
                    count++;
                }
                // The root element is closed even when no row was accepted.
                sb.Append("</UploadBranch>");
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Logged here and rethrown to UploadBanch, whose own catch logs the same exception
                // again under its method name.
                CommanCls.logerrors("BranchMasterApiController", "GetXmlPath", ex);
                throw ex;
            }
        }
    }
}
