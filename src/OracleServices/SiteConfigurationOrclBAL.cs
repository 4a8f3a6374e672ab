/*
 * Saves and loads the site configuration through Oracle stored procedures, converting between
 * SiteConfig objects and procedure parameters or result rows. User and record identifiers arrive
 * encrypted and are passed through clsEncr, then sent as integers. Each method builds a fresh
 * OracleCommand in the shared cmd field, adds its parameters with output ref cursors last, and
 * hands it to ClsOracleDataBase, reading the cursors back as tables. The audit lookup also
 * decrypts stored first and last names before returning them.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using System;
using System.Collections.Generic;
using System.Data;
using ExcelDataReader;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.OracleServices
{
    public class SiteConfigurationOrclBAL
    {
        /// <summary>
        /// Shared by every method to decrypt incoming ids and, in the audit lookup, the stored
        /// names.
        /// </summary>
        clsEncr decrypt = new clsEncr();
        /// <summary>
        /// Replaced with a new command at the start of each call, so parameters from an earlier
        /// call never carry over.
        /// </summary>
        private OracleCommand cmd;
        /// <summary>
        /// SiteConfId 0 means insert and any other value means update. One procedure handles both
        /// cases, and the currentId it returns is written back into Site, which is returned with a
        /// status message.
        /// </summary>
        public SiteConfig AddEdititeConfiguration(SiteConfig Site)
        {
            try
            {
                string RetVal = string.Empty;
                // Only the audit field that matches the operation is decrypted. The other one is
                // still converted to an integer below, so it must be null (sent as 0) or already a
                // numeric string.
                if (Site.SiteConfId == 0)
                {
                    Site.CreatedBy = decrypt.DecryptStringAES(Site.CreatedBy);
                }
                else
                {
                    Site.UpdatedBy = decrypt.DecryptStringAES(Site.UpdatedBy);
                }
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_SiteConfId", OracleDbType.Int32).Value = Site.SiteConfId;
                cmd.Parameters.Add("v_SweepMethod", OracleDbType.NVarchar2).Value = Site.SweepMethod;
                cmd.Parameters.Add("v_SweepTransactionToCustomer", OracleDbType.NVarchar2).Value = Site.SweepTransactionToCustomer;
                cmd.Parameters.Add("v_IsFinancialYear", OracleDbType.NVarchar2).Value = Site.IsFinancialYear;
                cmd.Parameters.Add("v_DateFrom", OracleDbType.NVarchar2).Value = Site.DateFrom;
                cmd.Parameters.Add("v_DateTo", OracleDbType.NVarchar2).Value = Site.DateTo;
                cmd.Parameters.Add("v_CBSIntegration", OracleDbType.NVarchar2).Value = Site.CBSIntegration;
                cmd.Parameters.Add("v_createdBy", OracleDbType.Int32).Value = Convert.ToInt32(Site.CreatedBy);
                cmd.Parameters.Add("v_updtedBy", OracleDbType.Int32).Value = Convert.ToInt32(Site.UpdatedBy);
                // The BOD and EOD execution types are strings in the model but integer parameters
                // here, so a non-numeric value throws FormatException before the database is
                // called.
                cmd.Parameters.Add("v_BODExecutionType", OracleDbType.Int32).Value = Convert.ToInt32(Site.BODExecutionType);
                cmd.Parameters.Add("v_BODTime", OracleDbType.NVarchar2).Value = Site.BODTime;
                cmd.Parameters.Add("v_EODExecutionType", OracleDbType.Int32).Value = Convert.ToInt32(Site.EODExecutionType);
                cmd.Parameters.Add("v_EODTime", OracleDbType.NVarchar2).Value = Site.EODTime;
                // The procedure returns its result through this cursor, which becomes the first
                // table of the DataSet read below.
                cmd.Parameters.Add("v_Message", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet ds = ClsOracleDataBase.GetDataSet("AddEditSiteConfiguration", cmd);
                // The message is chosen from the incoming id before that id is overwritten below.
                // For example, an insert with id 0 gets "Added Successfully" and then takes its
                // new id from currentId.
                if (Site.SiteConfId > 0)
                {
                    Site.message = "Updated Successfully";
                }
                else
                {
                    Site.message = "Added Successfully";
                }
                // Reads currentId from the first row. An empty cursor makes this throw, so no
                // success result reaches the caller.
                Site.SiteConfId = Convert.ToInt32(ds.Tables[0].Rows[0]["currentId"]);
                return Site;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Decrypts UserID, which must yield an integer, and fills a SiteConfig from the first row
        /// the procedure returns. When there are no rows, the object keeps its default values.
        /// </summary>
        public SiteConfig GetSiteConfiguration(string UserID)
        {
            DataTable ds;
            SiteConfig SiteConfig = new SiteConfig();
            // Decryption runs before the try, so its failures reach the caller directly rather
            // than through the catch below.
            UserID = decrypt.DecryptStringAES(UserID);
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userID", OracleDbType.Int32).Value = Convert.ToInt32(UserID);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                ds = ClsOracleDataBase.GetDataTable("GetSiteConfiguration", cmd, "siteconfiguration");
                if (ds.Rows.Count > 0)
                {
                    SiteConfig.SiteConfId = Convert.ToInt32(ds.Rows[0]["SiteconfId"]);
                    SiteConfig.SweepMethod = ds.Rows[0]["sweepMethod"].ToString();
                    SiteConfig.SweepTransactionToCustomer = ds.Rows[0]["sweepTransactionToCustomer"].ToString();
                    SiteConfig.IsFinancialYear = ds.Rows[0]["IsFinancialyear"].ToString();
                    // A null column gives an empty string from ToString and stays empty. Otherwise
                    // the value is reformatted as month-day-year with dashes and a four-digit
                    // year.
                    SiteConfig.DateFrom = ds.Rows[0]["DateFrom"].ToString() == "" ? "" : Convert.ToDateTime(ds.Rows[0]["DateFrom"]).ToString("MM-dd-yyyy");
                    SiteConfig.DateTo = ds.Rows[0]["DateTo"].ToString() == "" ? "" : Convert.ToDateTime(ds.Rows[0]["DateTo"]).ToString("MM-dd-yyyy");
                    SiteConfig.CBSIntegration = ds.Rows[0]["CBSIntegration"].ToString();
                    SiteConfig.CreatedBy = ds.Rows[0]["CreatedBy"].ToString();
                    SiteConfig.CreatedDate = Convert.ToString(ds.Rows[0]["CREATEDDATE"]);
                    SiteConfig.UpdatedBy = ds.Rows[0]["UPDATEDBY"].ToString();
                    SiteConfig.UpdatedDate = Convert.ToString(ds.Rows[0]["UpdatedDate"]);
                    SiteConfig.BODExecutionType = ds.Rows[0]["BODSweepExecutionType"].ToString();
                    SiteConfig.BODTime = ds.Rows[0]["bodtime"].ToString();
                    SiteConfig.EODExecutionType = ds.Rows[0]["EODsweepexecutiontype"].ToString();
                    SiteConfig.EODTime = ds.Rows[0]["eodtime"].ToString();
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            return SiteConfig;
        }

        /// <summary>
        /// Returns up to two entries, each built from only the first row of its cursor: the
        /// creator's name with CreatedDate from the first cursor, then the last updater's name with
        /// UpdatedDate from the second. If the first cursor is empty, the updater entry is the only
        /// item.
        /// </summary>
        public List<SiteconfigurationCreatedUpdated> GetCreatedNUpatedDateOfSiteConfiguration(string SiteConfId)
        {
            string RetVal = string.Empty;
            List<SiteconfigurationCreatedUpdated> siteconfigurationCreatedUpdatedList = new List<SiteconfigurationCreatedUpdated>();
            try
            {
                clsEncr Cls = new clsEncr();
                string siteconfid = Cls.DecryptStringAES(SiteConfId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_SiteConfId", OracleDbType.Int32).Value = Convert.ToInt32(siteconfid);
                cmd.Parameters.Add("v_cursor1", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("v_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet ds = ClsOracleDataBase.GetDataSet("GetCreatedNUpatedSiteConfiguratoin", cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Names are stored encrypted, so first and last name are decrypted separately
                    // and then joined with a space.
                    siteconfigurationCreatedUpdatedList.Add(new SiteconfigurationCreatedUpdated
                    {
                        UserName = decrypt.Decrypt(ds.Tables[0].Rows[0]["FirstName"].ToString()) + " " + decrypt.Decrypt(ds.Tables[0].Rows[0]["LastName"].ToString()),
                        CreatedDate = ds.Tables[0].Rows[0]["CreatedDate"].ToString()
                    });
                }
                if (ds.Tables[1].Rows.Count > 0)
                {
                    siteconfigurationCreatedUpdatedList.Add(new SiteconfigurationCreatedUpdated
                    {
                        UserName = decrypt.Decrypt(ds.Tables[1].Rows[0]["FirstName"].ToString()) + " " + decrypt.Decrypt(ds.Tables[1].Rows[0]["LastName"].ToString()),
                        UpdatedDate = ds.Tables[1].Rows[0]["UpdatedDate"].ToString()
                    });
                }
                return siteconfigurationCreatedUpdatedList;
            }
            catch (Exception ex)
            {
                // Errors are not rethrown. ErrorFun is called and whatever the list holds so far
                // is returned, so a failure while reading the second cursor still yields the
                // creator entry.
                if (ex.Message != "")
                {
                    CommanCls cls = new CommanCls();
                    RetVal = cls.ErrorFun();
                }
                return siteconfigurationCreatedUpdatedList;
            }
        }
    }
}
