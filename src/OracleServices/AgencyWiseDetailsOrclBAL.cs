/*
 * Reads agency-wise limit data from Oracle stored procedures into model lists, and writes a
 * utilized amount back through one more procedure. Encrypted identifiers from the caller are
 * decrypted with the shared AES helper first. Each call then builds a fresh OracleCommand, adds
 * its parameters, and hands the command and a procedure name to
 * DAL.ClsOracleDataBase.GetDataTable. Identifiers in the result rows are re-encrypted before they
 * leave, and empty ones stay as empty strings. Any exception is logged with the class name and a
 * method label, then rethrown, so callers still see the failure.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Http;
using System.Web.UI;

namespace LMSBankApi.OracleServices
{
    public class AgencyWiseDetailsOrclBAL
    {
        /// <summary>
        /// One AES helper shared by every method on this object. It decrypts incoming ids and
        /// encrypts the ids placed in returned models.
        /// </summary>
        DAL.clsEncr encryptDecrypt = new DAL.clsEncr();

        /// <summary>
        /// Each method assigns a new command here before adding parameters, so no parameters carry
        /// over from an earlier call.
        /// </summary>
        OracleCommand cmd;
        /// <summary>
        /// Returns the customers for a user. The decrypted UserId must be numeric text, or
        /// Convert.ToInt32 throws a FormatException, which is logged and rethrown.
        /// </summary>
        public List<Models.customerList> GetCustomerListForAgencyWiseDetails(string UserId)
        {
            UserId = encryptDecrypt.DecryptStringAES(UserId);
            DataTable dtCustomerList;
            List<Models.customerList> lstCustomerList = new List<Models.customerList>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // The output ref cursor is the procedure's result set; its rows are read below
                // from the returned table.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dtCustomerList = DAL.ClsOracleDataBase.GetDataTable("GetCustomerListForAgencyWiseDetails", cmd, "");

                foreach (DataRow dr in dtCustomerList.Rows)
                {
                    Models.customerList objcustomerList = new Models.customerList();
                    // A null column becomes "" through DBNull.ToString(), so missing keys come
                    // back as "" instead of ciphertext. Present keys leave AES-encrypted.
                    objcustomerList.CustPkId = dr["CUSTPKID"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["CUSTPKID"].ToString());
                    objcustomerList.Customername = dr["CUSTOMERNAME"].ToString();
                    lstCustomerList.Add(objcustomerList);
                }

            }
            catch (Exception ex)
            {
                Services.CommanCls.logerrors("AgencyWiseDetailsOrclBAL", "GetCustomerListForAgencyWiseDetails", ex);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
            return lstCustomerList;
        }

        /// <summary>
        /// Returns the user's accounts, each with its customer id and name, and decrypts UserId
        /// exactly as the customer list does.
        /// </summary>
        public List<Models.accountList> GetAccountListForAgencyWiseDetails(string UserId)
        {
            UserId = encryptDecrypt.DecryptStringAES(UserId);
            DataTable dtAccountList;
            List<Models.accountList> lstAccoutList = new List<Models.accountList>();

            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dtAccountList = DAL.ClsOracleDataBase.GetDataTable("GetAccountListForAgencyWiseDetails", cmd, "");
                foreach (DataRow dr in dtAccountList.Rows)
                {
                    Models.accountList objAccountList = new Models.accountList();
                    objAccountList.AccountId = dr["ACCOUNTID"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["ACCOUNTID"].ToString());
                    objAccountList.AccountName = dr["ACCOUNTNAME"].ToString();
                    // The account number goes out encrypted, which is the form
                    // GetAllAgencyWiseDetails and fnGetReport expect, because both decrypt
                    // AccountNumber before querying.
                    objAccountList.AccountNumber = dr["ACCOUNTNUMBER"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["ACCOUNTNUMBER"].ToString());
                    // CUSTOMERID fills CustPkId, the same property the customer list fills from
                    // CUSTPKID.
                    objAccountList.CustPkId = dr["CUSTOMERID"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["CUSTOMERID"].ToString());
                    objAccountList.CustomerName = dr["CUSTOMERNAME"].ToString();
                    lstAccoutList.Add(objAccountList);
                }
            }
            catch (Exception ex)
            {
                Services.CommanCls.logerrors("AgencyWiseDetailsOrclBAL", "GetAccountListForAgencyWiseDetails", ex);
                throw;
            }
            return lstAccoutList;
        }

        /// <summary>
        /// Lists head components matching Cname, which is passed to the procedure as plain text
        /// without decryption.
        /// </summary>
        public List<Models.headComponent> GetHeadComponentList(string Cname, string UserId)
        {
            DataTable dtHeadComponent;
            List<Models.headComponent> lstHeadComponent = new List<Models.headComponent>();
            try
            {
                cmd = new OracleCommand();
                // v_SchemeHeadId is always sent as 0 from here.
                cmd.Parameters.Add("v_SchemeHeadId", OracleDbType.Int32).Value = 0;
                cmd.Parameters.Add("v_Cname", OracleDbType.NVarchar2).Value = Cname;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dtHeadComponent = DAL.ClsOracleDataBase.GetDataTable("GETLIMITHEADCOMPONENTSLIST", cmd, "");

                foreach (DataRow dr in dtHeadComponent.Rows)
                {
                    Models.headComponent objheadComponent = new Models.headComponent();
                    // Component ids leave encrypted, while the HEADCOMPONENT text stays plain.
                    objheadComponent.LIMITHEADCOMPONENTID = dr["LIMITHEADCOMPONENTID"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["LIMITHEADCOMPONENTID"].ToString());
                    objheadComponent.HEADCOMPONENT = dr["HEADCOMPONENT"].ToString();
                    lstHeadComponent.Add(objheadComponent);
                }

            }
            catch (Exception ex)
            {
                Services.CommanCls.logerrors("AgencyWiseDetailsOrclBAL", "GetHeadComponentList", ex);
                throw;
            }
            return lstHeadComponent;
        }

        /// <summary>
        /// Returns limit rows filtered by agency name, account number and head component for a
        /// user. Only AccountNumber and UserId are decrypted; AgencyName and HeadComponent reach
        /// the procedure as given.
        /// </summary>
        public List<Models.AgencyWiseDetails> GetAllAgencyWiseDetails(string AgencyName, string AccountNumber, string HeadComponent, string UserId)
        {
            AccountNumber = encryptDecrypt.DecryptStringAES(AccountNumber);
            UserId = encryptDecrypt.DecryptStringAES(UserId);
            DataTable dtAgencyDetails;
            List<Models.AgencyWiseDetails> lstAllAgencyDetails = new List<Models.AgencyWiseDetails>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_AgencyName", OracleDbType.NVarchar2).Value = AgencyName;
                cmd.Parameters.Add("v_AccountNumber", OracleDbType.NVarchar2).Value = AccountNumber;
                cmd.Parameters.Add("v_HeadComponent", OracleDbType.NVarchar2).Value = HeadComponent;
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dtAgencyDetails = DAL.ClsOracleDataBase.GetDataTable("GetAllAgencyWiseDetails", cmd, "");

                foreach (DataRow dr in dtAgencyDetails.Rows)
                {
                    Models.AgencyWiseDetails objAgencyWiserep = new Models.AgencyWiseDetails();
                    objAgencyWiserep.CUSTPKID = dr["CUSTPKID"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["CUSTPKID"].ToString());
                    // LIMITCONFIGMASTERID is encrypted like the other keys. UpdateUtilizedAmount
                    // decrypts its limitId argument the same way.
                    objAgencyWiserep.LIMITCONFIGMASTERID = dr["LIMITCONFIGMASTERID"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["LIMITCONFIGMASTERID"].ToString());
                    objAgencyWiserep.CUSTOMERNAME = dr["CUSTOMERNAME"].ToString();
                    objAgencyWiserep.HEADCOMPONENT = dr["HEADCOMPONENT"].ToString();
                    objAgencyWiserep.ACCOUNTNUMBER = dr["ACCOUNTNUMBER"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["ACCOUNTNUMBER"].ToString());
                    // Unlike the account list, the account name is also encrypted in this result.
                    objAgencyWiserep.AccountName = dr["ACCOUNTNAME"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["ACCOUNTNAME"].ToString());
                    // Convert.ToInt32 throws InvalidCastException on a null AMOUNT or
                    // COMPONENTAMOUNT. A fractional decimal is rounded to the nearest integer,
                    // with halves going to even, so 10.5 becomes 10 and 11.5 becomes 12.
                    objAgencyWiserep.AMOUNT = Convert.ToInt32(dr["AMOUNT"]);
                    objAgencyWiserep.COMPONENTAMOUNT = Convert.ToInt32(dr["COMPONENTAMOUNT"]);
                    // A null UtilizedAmount counts as 0, so the balance below can still be
                    // computed.
                    objAgencyWiserep.UtilizedAmount = dr["UtilizedAmount"].ToString() == "" ? 0 : Convert.ToInt32(dr["UtilizedAmount"]);
                    // The balance is derived here, not read. For example, a COMPONENTAMOUNT of
                    // 5000 with 1200 utilized gives 3800, and with a null utilized amount it gives
                    // 5000. The result goes negative when the utilized amount exceeds the
                    // component amount.
                    objAgencyWiserep.BALANCE = objAgencyWiserep.COMPONENTAMOUNT - objAgencyWiserep.UtilizedAmount;
                    objAgencyWiserep.REMARK = dr["REMARK"].ToString();
                    // This config id stays plain text, the same form UpdateUtilizedAmount passes
                    // to its procedure without decrypting.
                    objAgencyWiserep.HEADWISELIMITCONFIGURATIONID = dr["HEADWISELIMITCONFIGURATIONID"].ToString();
                    lstAllAgencyDetails.Add(objAgencyWiserep);
                }
            }
            catch (Exception ex)
            {
                Services.CommanCls.logerrors("AgencyWiseDetailsOrclBAL", "GetAllAgencyWiseDetails", ex);
                throw;
            }
            return lstAllAgencyDetails;
        }

        /// <summary>
        /// Takes the same inputs and decrypts the same two of them as GetAllAgencyWiseDetails, but
        /// reads from fnGetReportSp. Its row mapping matches that method except that ACCOUNTNAME is
        /// not read.
        /// </summary>
        public List<Models.AgencyWiseDetails> fnGetReport(string AgencyName, string AccountNumber, string HeadComponent, string UserId)
        {
            AccountNumber = encryptDecrypt.DecryptStringAES(AccountNumber);
            UserId = encryptDecrypt.DecryptStringAES(UserId);
            DataTable dtAgencyDetails;
            List<Models.AgencyWiseDetails> lstAllAgencyDetails = new List<Models.AgencyWiseDetails>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_AgencyName", OracleDbType.NVarchar2).Value = AgencyName;
                cmd.Parameters.Add("v_AccountNumber", OracleDbType.NVarchar2).Value = AccountNumber;
                cmd.Parameters.Add("v_HeadComponent", OracleDbType.NVarchar2).Value = HeadComponent;
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                // Only the procedure name differs from GetAllAgencyWiseDetails; the parameter list
                // and its order are identical.
                dtAgencyDetails = DAL.ClsOracleDataBase.GetDataTable("fnGetReportSp", cmd, "");

                foreach (DataRow dr in dtAgencyDetails.Rows)
                {
                    Models.AgencyWiseDetails objAgencyWiserep = new Models.AgencyWiseDetails();
                    objAgencyWiserep.CUSTPKID = dr["CUSTPKID"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["CUSTPKID"].ToString());
                    objAgencyWiserep.LIMITCONFIGMASTERID = dr["LIMITCONFIGMASTERID"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["LIMITCONFIGMASTERID"].ToString());
                    objAgencyWiserep.CUSTOMERNAME = dr["CUSTOMERNAME"].ToString();
                    objAgencyWiserep.HEADCOMPONENT = dr["HEADCOMPONENT"].ToString();
                    objAgencyWiserep.ACCOUNTNUMBER = dr["ACCOUNTNUMBER"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["ACCOUNTNUMBER"].ToString());
                    objAgencyWiserep.AMOUNT = Convert.ToInt32(dr["AMOUNT"]);
                    objAgencyWiserep.COMPONENTAMOUNT = Convert.ToInt32(dr["COMPONENTAMOUNT"]);
                    objAgencyWiserep.UtilizedAmount = dr["UtilizedAmount"].ToString() == "" ? 0 : Convert.ToInt32(dr["UtilizedAmount"]);
                    // The balance is computed the same way as in GetAllAgencyWiseDetails, with a
                    // null utilized amount treated as 0.
                    objAgencyWiserep.BALANCE = objAgencyWiserep.COMPONENTAMOUNT - objAgencyWiserep.UtilizedAmount;
                    objAgencyWiserep.REMARK = dr["REMARK"].ToString();
                    objAgencyWiserep.HEADWISELIMITCONFIGURATIONID = dr["HEADWISELIMITCONFIGURATIONID"].ToString();
                    lstAllAgencyDetails.Add(objAgencyWiserep);
                }
            }
            catch (Exception ex)
            {
                Services.CommanCls.logerrors("AgencyWiseDetailsOrclBAL", "GetAllAgencyWiseDetails", ex);
                throw;
            }
            return lstAllAgencyDetails;
        }


        /// <summary>
        /// Calls the GetAllAgencyWiseDetails procedure with no caller input at all, so nothing is
        /// decrypted or parsed before the query.
        /// </summary>
        public List<Models.AgencyWiseDetails> fnGetAllList()
        {
            DataTable dtAgencyDetails;
            List<Models.AgencyWiseDetails> lstAllAgencyDetails = new List<Models.AgencyWiseDetails>();
            try
            {
                cmd = new OracleCommand();

                // DBNull.Value sends an SQL NULL for each filter and for the user id. The
                // procedure decides what those nulls select.
                cmd.Parameters.Add("v_AgencyName", OracleDbType.NVarchar2).Value = DBNull.Value;
                cmd.Parameters.Add("v_AccountNumber", OracleDbType.NVarchar2).Value = DBNull.Value;
                cmd.Parameters.Add("v_HeadComponent", OracleDbType.NVarchar2).Value = DBNull.Value;
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = DBNull.Value;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dtAgencyDetails = DAL.ClsOracleDataBase.GetDataTable("GetAllAgencyWiseDetails", cmd, "");

                // Rows are mapped exactly as in fnGetReport, including the computed balance and
                // the plain config id.
                foreach (DataRow dr in dtAgencyDetails.Rows)
                {
                    Models.AgencyWiseDetails objAgencyWiserep = new Models.AgencyWiseDetails();
                    objAgencyWiserep.CUSTPKID = dr["CUSTPKID"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["CUSTPKID"].ToString());
                    objAgencyWiserep.LIMITCONFIGMASTERID = dr["LIMITCONFIGMASTERID"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["LIMITCONFIGMASTERID"].ToString());
                    objAgencyWiserep.CUSTOMERNAME = dr["CUSTOMERNAME"].ToString();
                    objAgencyWiserep.HEADCOMPONENT = dr["HEADCOMPONENT"].ToString();
                    objAgencyWiserep.ACCOUNTNUMBER = dr["ACCOUNTNUMBER"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dr["ACCOUNTNUMBER"].ToString());
                    objAgencyWiserep.AMOUNT = Convert.ToInt32(dr["AMOUNT"]);
                    objAgencyWiserep.COMPONENTAMOUNT = Convert.ToInt32(dr["COMPONENTAMOUNT"]);
                    objAgencyWiserep.UtilizedAmount = dr["UtilizedAmount"].ToString() == "" ? 0 : Convert.ToInt32(dr["UtilizedAmount"]);
                    objAgencyWiserep.BALANCE = objAgencyWiserep.COMPONENTAMOUNT - objAgencyWiserep.UtilizedAmount;
                    objAgencyWiserep.REMARK = dr["REMARK"].ToString();
                    objAgencyWiserep.HEADWISELIMITCONFIGURATIONID = dr["HEADWISELIMITCONFIGURATIONID"].ToString();
                    lstAllAgencyDetails.Add(objAgencyWiserep);
                }
            }
            catch (Exception ex)
            {
                Services.CommanCls.logerrors("AgencyWiseDetailsOrclBAL", "GetAllAgencyWiseDetails", ex);
                throw;
            }
            return lstAllAgencyDetails;
        }

        /// <summary>
        /// Records a utilized amount for one limit row. limitId arrives encrypted and is decrypted
        /// first; HEADWISELIMITCONFIGURATIONID is sent as given.
        /// </summary>
        public string UpdateUtilizedAmount(string limitId, string UTAmount ,string HEADWISELIMITCONFIGURATIONID)
        {
            limitId = encryptDecrypt.DecryptStringAES(limitId);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_limitId", OracleDbType.NVarchar2).Value = limitId;
                // UTAmount must be integer text. For example, "12.5" throws a FormatException
                // before the procedure runs, and a null string converts to 0.
                cmd.Parameters.Add("v_utilizedAmount", OracleDbType.NVarchar2).Value = Convert.ToInt32(UTAmount);
                cmd.Parameters.Add("v_HEADWISELIMITCONFIGURATIONID", OracleDbType.NVarchar2).Value = HEADWISELIMITCONFIGURATIONID;

                DataTable dtbl = DAL.ClsOracleDataBase.GetDataTable("UpdUtilizedAmtForAgencyWiseDetails", cmd, "");

                // A failing procedure call jumps to the catch block, so this fixed message is
                // returned only after GetDataTable completes without an exception.
                return "Utilized Amount has been updated.";
            }
            catch (Exception ex)
            {
                Services.CommanCls.logerrors("AgencyWiseDetailsOrclBAL", "GetAllAgencyWiseDetails", ex);
                // The failure is logged and rethrown, so no message string is returned on error.
                throw;
            }
        }

    }
}
