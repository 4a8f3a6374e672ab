/*
 * Exposes the limit-configuration operations (save, single submit, list, export, delete, head-wise
 * limits, office-order file paths) as methods that each fill an OracleCommand with parameters, run
 * a named routine through ClsOracleDataBase and map the returned rows onto limitConfig,
 * HeadWiseLimitConfig or other model objects. The save paths rebuild the office-order file name
 * and folder path before binding, then copy the generated id, codes and old limit from the first
 * returned row back onto the caller's object. A separate path builds one XML limit-allocation
 * message per saved record, writes it to disk, registers the file in batches of up to 1000 rows,
 * and stamps the returned file id back onto the matching record. Every public method logs through
 * CommanCls.logerrors and rethrows, so callers see the original exception type.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace LMSBankApi.OracleServices
{
    /// <summary>
    /// Stateless apart from the two fields below, so one instance can serve many calls, but every
    /// call that uses the cmd field replaces the command it holds.
    /// </summary>
    public class LimitMasterServices
    {
        /// <summary>
        /// Shared command slot: SaveLimitConfig, singleSubmitLimitConfig, getLimitConfig,
        /// getLimitConfigExport, DeleteLimitConfig, SaveHeadLimitConfig, DeleteHeadLimit,
        /// UpdateFolderPathInLimitConfig and GetLimitData assign a new OracleCommand here before
        /// binding, while the other methods declare a local cmd that hides this field.
        /// </summary>
        private OracleCommand cmd;
        /// <summary>
        /// Used only to decrypt incoming user ids in GetAcccountList and GetLimitData; the other
        /// methods create their own clsEncr.
        /// </summary>
        clsEncr decrypt = new clsEncr();

        /// <summary>
        /// Saves each record in the list with one "SaveLimitConfig" call per item, mutates each
        /// item with the result row (new id, codes, old limit, difference, or error text) and
        /// returns a new list holding those same objects in input order. An empty input list makes
        /// no database call and returns an empty list.
        /// </summary>
        public List<limitConfig> SaveLimitConfig(List<limitConfig> objlimitConfig)
        {
            string customerId = "0";
            var limitData = new List<limitConfig>() { };
            clsEncr encr = new clsEncr();
            string fileName = "";
            string folderPath = "";
            try
            {
                // ToList takes a snapshot so the loop enumerates a copy; the items themselves are
                // the caller's objects and are changed in place.
                foreach (var limitConfig in objlimitConfig.ToList())
                {
                    DataSet ds;
                    // Reset per item so a record without an office-order file never inherits the
                    // previous record's name or path.
                    fileName = "";
                    folderPath = "";
                    // With a null or empty file name both fileName and folderPath stay "", and
                    // those empty strings are what get bound.
                    if (limitConfig.OfficeOrderFileName != null && limitConfig.OfficeOrderFileName != "")
                    {
                        string fname = limitConfig.OfficeOrderFileName;
                        string orginalFilename = Path.GetFileNameWithoutExtension(limitConfig.OfficeOrderFileName);

                        // Splitting on '_' and joining back with '_' rebuilds the same text; for
                        // example "order_A_scan.pdf" gives "order_", "A_", "scan_" and then
                        // "order_A_scan_". The net effect is the file name with any directory part
                        // dropped by GetFileNameWithoutExtension.
                        string[] filenames = orginalFilename.Split('_');
                        foreach (string name in filenames)
                        {
                            fileName = fileName + name + '_';

                        }
                        string extn = Path.GetExtension(fname);
                        // Removes the one trailing '_' added by the loop and reattaches the
                        // original extension, so "order_A_scan_" plus ".pdf" becomes
                        // "order_A_scan.pdf"; a name with no underscore such as "letter.pdf" comes
                        // back as "letter.pdf".
                        fileName = fileName.Remove(fileName.Length - 1, 1) + extn;
                        // Reads the OfficeOrderLetters app setting; if the key is absent the
                        // indexer returns null and ToString throws, which lands in the catch
                        // below. The base path is joined by plain concatenation, so it needs its
                        // own trailing separator.
                        string BasePath = ConfigurationManager.AppSettings["OfficeOrderLetters"].ToString();
                        folderPath = BasePath + fileName;
                    }
                    // A fresh command per item keeps parameters from one record from piling onto
                    // the next.
                    cmd = new OracleCommand();
                    // The order of these Add calls must match the routine's parameter list,
                    // because ODP.NET binds by position unless BindByName is set.
                    cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = limitConfig.CustomerId;
                    cmd.Parameters.Add("p_TransferType", OracleDbType.Varchar2).Value = limitConfig.TransferType;
                    cmd.Parameters.Add("p_TransferTypeDesc", OracleDbType.Varchar2).Value = limitConfig.TransferTypeDesc;
                    cmd.Parameters.Add("p_Tenure", OracleDbType.Int32).Value = limitConfig.Tenure;
                    cmd.Parameters.Add("p_AccountNumber", OracleDbType.Varchar2).Value = limitConfig.AccountNumber;
                    cmd.Parameters.Add("p_Amount", OracleDbType.Int32).Value = limitConfig.Amount;
                    cmd.Parameters.Add("p_TenureDesc", OracleDbType.Varchar2).Value = limitConfig.TenureDesc;
                    cmd.Parameters.Add("p_LoginUserId", OracleDbType.Int32).Value = limitConfig.LoginUserId;
                    cmd.Parameters.Add("p_LIMITCONFIGMASTERID", OracleDbType.Int32).Value = limitConfig.LIMITCONFIGMASTERID;
                    cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = limitConfig.ReviewStatus;
                    // FinYr is sent as text, so a numeric year value is bound through its string
                    // form.
                    cmd.Parameters.Add("p_FinancialYr", OracleDbType.Varchar2).Value = Convert.ToString(limitConfig.FinYr).ToString();
                    cmd.Parameters.Add("p_Month", OracleDbType.Varchar2).Value = limitConfig.Month;
                    cmd.Parameters.Add("p_Quarter", OracleDbType.Varchar2).Value = limitConfig.Quarter;
                    cmd.Parameters.Add("p_OfficeOrderFileName", OracleDbType.Varchar2).Value = fileName;
                    cmd.Parameters.Add("p_FolderPath", OracleDbType.Varchar2).Value = folderPath;
                    cmd.Parameters.Add("p_OfficeOrderNo", OracleDbType.Varchar2).Value = Convert.ToString(limitConfig.OfficeOrderNo);
                    cmd.Parameters.Add("p_Remarks", OracleDbType.Varchar2).Value = limitConfig.Remarks;
                    // ControlSum, TotalLimit and ChildAgencyLimit arrive as strings; null or ""
                    // binds 0, any other text must parse as an Int32 or Convert.ToInt32 throws
                    // FormatException or OverflowException.
                    cmd.Parameters.Add("p_ControlSum", OracleDbType.Int32).Value = string.IsNullOrEmpty(limitConfig.ControlSum) ? 0 : Convert.ToInt32(limitConfig.ControlSum);
                    cmd.Parameters.Add("p_TotalLimit", OracleDbType.Int32).Value = string.IsNullOrEmpty(limitConfig.TotalLimit) ? 0 : Convert.ToInt32(limitConfig.TotalLimit);
                    cmd.Parameters.Add("p_ChildAgencyLimit", OracleDbType.Int32).Value = string.IsNullOrEmpty(limitConfig.ChildAgencyLimit) ? 0 : Convert.ToInt32(limitConfig.ChildAgencyLimit);
                    // The routine hands back its single result row through this ref cursor, which
                    // becomes ds.Tables[0].
                    cmd.Parameters.Add("v_outCursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    // Every read below uses ds.Tables[0].Rows[0], so the routine must return at
                    // least one row for each call.
                    ds = ClsOracleDataBase.GetDataSet("SaveLimitConfig", cmd);
                    // The iserror column decides which branch fills the item: success fields on
                    // false, errormessage on true.
                    limitConfig.iserror = ds.Tables[0].Rows[0]["iserror"] != null ? Convert.ToBoolean((ds.Tables[0].Rows[0]["iserror"])) : false;
                    if (!limitConfig.iserror)
                    {
                        // currentId is the id the routine assigned or kept, so a new record comes
                        // back with a real LIMITCONFIGMASTERID that generateFiles and
                        // updateXMLLimitConfig later use.
                        limitConfig.LIMITCONFIGMASTERID = Convert.ToInt32(ds.Tables[0].Rows[0]["currentId"]);
                        limitConfig.Cd = ds.Tables[0].Rows[0]["cd"].ToString();
                        limitConfig.DstCd = ds.Tables[0].Rows[0]["DSTCD"].ToString();
                        limitConfig.PrvcCd = ds.Tables[0].Rows[0]["PrvcCd"].ToString();
                        limitConfig.oldLimit = Convert.ToInt32(ds.Tables[0].Rows[0]["OLDLIMIT"]);
                        // CalculatedAmount is the change against the previously stored limit, for
                        // example Amount 5000 with OLDLIMIT 3000 gives 2000, and a lower new
                        // amount gives a negative value.
                        limitConfig.CalculatedAmount = limitConfig.Amount - limitConfig.oldLimit;
                        limitConfig.sucessmessage = "Action Successful";
                    }
                    else if (limitConfig.iserror)
                    {
                        // On error the success fields and message are left as they were on the
                        // incoming object and only errormessage is set.
                        limitConfig.errormessage = ds.Tables[0].Rows[0]["errormessage"] == null ? "" : ds.Tables[0].Rows[0]["errormessage"].ToString();
                    }
                    limitData.Add(limitConfig);
                }
            }
            catch (Exception ex)
            {
                // Items saved before a failing one stay saved because each was its own call; the
                // partial limitData list is not returned to the caller.
                CommanCls.logerrors("LimitMasterServices", "SaveLimitConfig", ex);
                throw ex;
            }
            return limitData;
        }

        /// <summary>
        /// Single-record form of SaveLimitConfig: same file-name rebuild, same routine and same
        /// result mapping, but it returns the mutated input object itself. The limitData list it
        /// creates is never filled.
        /// </summary>
        public limitConfig singleSubmitLimitConfig(limitConfig objlimitConfig)
        {
            var limitData = new List<limitConfig>() { };
            clsEncr encr = new clsEncr();
            string fileName = "";
            string folderPath = "";
            try
            {
                DataSet ds;
                if (objlimitConfig.OfficeOrderFileName != null && objlimitConfig.OfficeOrderFileName != "")
                {
                    string fname = objlimitConfig.OfficeOrderFileName;
                    string orginalFilename = Path.GetFileNameWithoutExtension(objlimitConfig.OfficeOrderFileName);

                    string[] filenames = orginalFilename.Split('_');
                    foreach (string name in filenames)
                    {
                        fileName = fileName + name + '_';
                    }
                    string extn = Path.GetExtension(fname);
                    fileName = fileName.Remove(fileName.Length - 1, 1) + extn;
                    string BasePath = ConfigurationManager.AppSettings["OfficeOrderLetters"].ToString();
                    folderPath = BasePath + fileName;
                }
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = objlimitConfig.CustomerId;
                cmd.Parameters.Add("p_TransferType", OracleDbType.Varchar2).Value = objlimitConfig.TransferType;
                cmd.Parameters.Add("p_TransferTypeDesc", OracleDbType.Varchar2).Value = objlimitConfig.TransferTypeDesc;
                cmd.Parameters.Add("p_Tenure", OracleDbType.Int32).Value = objlimitConfig.Tenure;
                cmd.Parameters.Add("p_AccountNumber", OracleDbType.Varchar2).Value = objlimitConfig.AccountNumber;
                cmd.Parameters.Add("p_Amount", OracleDbType.Int32).Value = objlimitConfig.Amount;
                cmd.Parameters.Add("p_TenureDesc", OracleDbType.Varchar2).Value = objlimitConfig.TenureDesc;
                cmd.Parameters.Add("p_LoginUserId", OracleDbType.Int32).Value = objlimitConfig.LoginUserId;
                cmd.Parameters.Add("p_LIMITCONFIGMASTERID", OracleDbType.Int32).Value = objlimitConfig.LIMITCONFIGMASTERID;
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = objlimitConfig.ReviewStatus;
                cmd.Parameters.Add("p_FinancialYr", OracleDbType.Varchar2).Value = objlimitConfig.FinYr.ToString();
                cmd.Parameters.Add("p_Month", OracleDbType.Varchar2).Value = objlimitConfig.Month;
                cmd.Parameters.Add("p_Quarter", OracleDbType.Varchar2).Value = objlimitConfig.Quarter;
                cmd.Parameters.Add("p_OfficeOrderFileName", OracleDbType.Varchar2).Value = fileName;
                cmd.Parameters.Add("p_FolderPath", OracleDbType.Varchar2).Value = folderPath;
                cmd.Parameters.Add("p_OfficeOrderNo", OracleDbType.Varchar2).Value = Convert.ToString(objlimitConfig.OfficeOrderNo);
                cmd.Parameters.Add("p_Remarks", OracleDbType.Varchar2).Value = objlimitConfig.Remarks;
                cmd.Parameters.Add("p_ControlSum", OracleDbType.Int32).Value = string.IsNullOrEmpty(objlimitConfig.ControlSum) ? 0 : Convert.ToInt32(objlimitConfig.ControlSum);
                cmd.Parameters.Add("p_TotalLimit", OracleDbType.Int32).Value = string.IsNullOrEmpty(objlimitConfig.TotalLimit) ? 0 : Convert.ToInt32(objlimitConfig.TotalLimit);
                // ChildAgencyLimit is always bound as 0 on this path, whatever the object carries.
                cmd.Parameters.Add("p_ChildAgencyLimit", OracleDbType.Int32).Value = 0;
                cmd.Parameters.Add("v_outCursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // Calls the same "SaveLimitConfig" routine as the list form, and failures are
                // logged under that method name too.
                ds = ClsOracleDataBase.GetDataSet("SaveLimitConfig", cmd);
                objlimitConfig.iserror = ds.Tables[0].Rows[0]["iserror"] != null ? Convert.ToBoolean((ds.Tables[0].Rows[0]["iserror"])) : false;
                if (!objlimitConfig.iserror)
                {
                    objlimitConfig.LIMITCONFIGMASTERID = Convert.ToInt32(ds.Tables[0].Rows[0]["currentId"]);
                    objlimitConfig.Cd = ds.Tables[0].Rows[0]["cd"].ToString();
                    objlimitConfig.DstCd = ds.Tables[0].Rows[0]["DSTCD"].ToString();
                    objlimitConfig.PrvcCd = ds.Tables[0].Rows[0]["PrvcCd"].ToString();
                    objlimitConfig.oldLimit = Convert.ToInt32(ds.Tables[0].Rows[0]["OLDLIMIT"]);
                    objlimitConfig.CalculatedAmount = objlimitConfig.Amount - objlimitConfig.oldLimit;
                    objlimitConfig.sucessmessage = "Action Successful";
                }
                else if (objlimitConfig.iserror)
                {
                    objlimitConfig.errormessage = ds.Tables[0].Rows[0]["errormessage"] == null ? "" : ds.Tables[0].Rows[0]["errormessage"].ToString();
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "SaveLimitConfig", ex);
                throw ex;
            }
            return objlimitConfig;
        }

        /// <summary>
        /// Sends LIMITCONFIGMASTERID and fileId pairs to "updateXMLLimitConfig" as XML documents of
        /// up to 1000 rows each; an empty list sends nothing.
        /// </summary>
        public void updateXMLLimitConfig(List<limitConfig> LimitQueue)
        {
            try
            {

                clsEncr encr = new clsEncr();

                StringBuilder sb = new StringBuilder();
                sb.Append("<rows>");
                OracleCommand cmd = new OracleCommand();
                int idx = 0;
                foreach (var limitconfig in LimitQueue)
                {
                    // idx counts items from 1, so the batch test below fires after the 1000th,
                    // 2000th and so on, and on the last item.
                    idx++;
                    // Values are inserted as plain ToString output with no XML escaping, which
                    // suits the integer fields used here.
                    sb.Append("<xmldata> <LIMITCONFIGMASTERID>" + limitconfig.LIMITCONFIGMASTERID.ToString() + "</LIMITCONFIGMASTERID><fileId>" + limitconfig.fileId.ToString() + "</fileId></xmldata>");
                    // For 2500 items this closes and sends three documents, holding 1000, 1000 and
                    // 500 rows; a count that is an exact multiple of 1000 triggers only once on
                    // the last item, because both conditions are true together.
                    if (idx % 1000 == 0 || idx == LimitQueue.Count)
                    {
                        sb.Append("</rows>");
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                        ClsOracleDataBase.GetDataSet("updateXMLLimitConfig", cmd);
                        // The builder is restarted with an opening tag after each send so the next
                        // batch is its own well-formed document.
                        sb = new StringBuilder();
                        sb.Append("<rows>");
                    }
                }



            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "updateXMLLimitConfig", ex);
                throw;
            }
        }

        /// <summary>
        /// For each record it looks up the customer's details, builds and writes one allocation XML
        /// file when MODELTYPE is "1", registers it, and writes the registered file id back onto
        /// that record. Records of other model types produce nothing, and the first failure stops
        /// the remaining records.
        /// </summary>
        private void generateFiles(List<limitConfig> limitConfig)
        {
            for (int i = 0; i < limitConfig.Count; i++)
            {
                // A new list per record, so each register call carries exactly one file.
                var lst = new List<limitSftpFiles>();
                try
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.Parameters.Add("p_customerId", OracleDbType.Int64).Value = limitConfig[i].CustomerId;
                    cmd.Parameters.Add("p_AccountNumber", OracleDbType.Varchar2).Value = limitConfig[i].AccountNumber;
                    cmd.Parameters.Add("v_outCursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    // The first row of the details table supplies MODELTYPE, CUSTOMERTYPE, CD,
                    // SCHEMECODE and PFMSACCOUNTTYPE; an empty table throws at Rows[0].
                    DataTable companydetails = ClsOracleDataBase.GetDataTable("GetDetailsforLimitConfig", cmd, "");
                    if (companydetails.Rows[0]["MODELTYPE"].ToString() == "1")//reat mivivo
                    {
                        // The message always declares one transaction.
                        int nt = 1;
                        cmd = new OracleCommand();
                        cmd.Parameters.Add("p_moduleName", OracleDbType.Varchar2).Value = "LimitAllocationData";
                        // A per-module sequence value for "LimitAllocationData", read from the
                        // first cell of the returned table, feeds both the batch id and the
                        // message id.
                        string sequenceKey = ClsOracleDataBase.GetDataTable("GetDailySeqKeyForModule", cmd, "").Rows[0][0].ToString();
                        // Inside this branch MODELTYPE is already "1", so the reatSourseSystemId
                        // setting is the one taken.
                        string sourceid = companydetails.Rows[0]["MODELTYPE"].ToString() == "1" ? ConfigurationManager.AppSettings["reatSourseSystemId"] : ConfigurationManager.AppSettings["sourseSystemId"];
                        // Batch id is "P", the source id, the current date as ddMMyyyy and the
                        // sequence left-padded to four digits, so a sequence of "7" ends in
                        // "0007".
                        string batcid = "P" + sourceid + DateTime.Now.ToString("ddMMyyyy") + sequenceKey.PadLeft(4, '0');
                        LimitAlocation limitAlocation = new LimitAlocation();
                        // The message id uses the unpadded sequence key, and it also becomes the
                        // written file's name in sftpXML.
                        limitAlocation.CstmrCdtTrfInitn.GrpHdr.MsgId = sourceid + "EATLIMREQ" + DateTime.Now.ToString("ddMMyyyy") + sequenceKey;
                        limitAlocation.CstmrCdtTrfInitn.GrpHdr.CreDtTm = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                        limitAlocation.CstmrCdtTrfInitn.GrpHdr.Src = sourceid;
                        // CUSTOMERTYPE "DBT" maps to destination "CPSMS", "REAT" maps to "MIVIVO",
                        // and any other value leaves Dest empty.
                        limitAlocation.CstmrCdtTrfInitn.GrpHdr.Dest = (companydetails.Rows[0]["CUSTOMERTYPE"].ToString() == "DBT") ? "CPSMS" : (companydetails.Rows[0]["CUSTOMERTYPE"].ToString() == "REAT") ? "MIVIVO" : "";
                        limitAlocation.CstmrCdtTrfInitn.GrpHdr.InitgPty.Id = companydetails.Rows[0]["CD"].ToString();
                        limitAlocation.CstmrCdtTrfInitn.GrpHdr.CtrlSum = Convert.ToDouble(limitConfig[i].ControlSum) == Convert.ToDouble(limitConfig[i].OldControlSum) ?
                                                                         Convert.ToDouble(limitConfig[i].ControlSum) : Convert.ToDouble(limitConfig[i].ControlSum) - Convert.ToDouble(limitConfig[i].OldControlSum);
                        limitAlocation.CstmrCdtTrfInitn.GrpHdr.NoTxts = nt;
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.PmtInfId = batcid;
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.PmtInfDt = DateTime.Now.ToString("yyyy-MM-dd");
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.CdtTrfTxInf.PmtId.EndToEndId = limitConfig[i].LIMITCONFIGMASTERID.ToString();
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.CdtTrfTxInf.OrgId.SchmeCd = companydetails.Rows[0]["SCHEMECODE"].ToString();
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.CdtTrfTxInf.OrgId.Cd = limitConfig[i].Cd;
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.CdtTrfTxInf.OrgId.DstCd = limitConfig[i].DstCd;
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.CdtTrfTxInf.OrgId.PrvcCd = limitConfig[i].PrvcCd;

                        // The financial year sent is one more than the stored FinYr, so a stored
                        // 10 is written as "11".
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.CdtTrfTxInf.FinYr = (limitConfig[i].FinYr + 1).ToString();
                        // Same rule as the control sum, on integers: equal totals send TotalLimit
                        // as stored, otherwise the difference such as "900" minus "600" gives
                        // "300".
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.CdtTrfTxInf.LmtAmt = Convert.ToInt32(limitConfig[i].TotalLimit) == Convert.ToInt32(limitConfig[i].OldTotalLimit) ?
                                                                                    limitConfig[i].TotalLimit : (Convert.ToInt32(limitConfig[i].TotalLimit) - Convert.ToInt32(limitConfig[i].OldTotalLimit)).ToString();
                        // Amount against oldLimit follows the same rule: equal values send Amount,
                        // otherwise Amount minus oldLimit.
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.CdtTrfTxInf.ExpAmt = Convert.ToInt32(limitConfig[i].Amount) == Convert.ToInt32(limitConfig[i].oldLimit) ?
                                                                                     limitConfig[i].Amount.ToString() : (Convert.ToInt32(limitConfig[i].Amount) - Convert.ToInt32(limitConfig[i].oldLimit)).ToString();
                        // The equality here compares the raw strings, unlike the lines above. When
                        // they match, the full ChildAgencyLimit is sent only if ReviewStatus is 2,
                        // otherwise "0"; when they differ the integer difference is sent, so
                        // "0100" against "100" sends "0".
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.CdtTrfTxInf.ChildAgencyAmt = (limitConfig[i].ChildAgencyLimit == limitConfig[i].OldChildAgencyLimit) ? limitConfig[i].ReviewStatus == 2 ? limitConfig[i].ChildAgencyLimit : "0"
                                                                                               : (Convert.ToInt32(limitConfig[i].ChildAgencyLimit) - Convert.ToInt32(limitConfig[i].OldChildAgencyLimit)).ToString();
                        // CREATEDDATE must be text that Convert.ToDateTime can parse with the
                        // current culture; it is reformatted as yyyy-MM-dd.
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.CdtTrfTxInf.AllocationDt = Convert.ToDateTime(limitConfig[i].CREATEDDATE).ToString("yyyy-MM-dd");
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.CdtTrfTxInf.Remarks = limitConfig[i].Remarks;
                        limitAlocation.CstmrCdtTrfInitn.PmtInf.CdtTrfTxInf.AcctTp = companydetails.Rows[0]["PFMSACCOUNTTYPE"].ToString();
                        // Serializes the message, writes it through sftpXML and records the batch
                        // id, the written path and the current record's id as the only connected
                        // id.
                        lst.Add(new limitSftpFiles { batchid = batcid, filpath = sftpXML(ToXML(limitAlocation), limitAlocation.CstmrCdtTrfInitn.GrpHdr.MsgId, companydetails.Rows[0]["MODELTYPE"].ToString()), connectedids = limitConfig.Skip(i).Take(1).Select(o => o.LIMITCONFIGMASTERID).ToList() });
                        // Returns the register rows, which are expected to carry FileName and
                        // FileId columns for the lookup below.
                        DataTable DTM = insertIntoFileRegisterMIVIVO(lst, "LimitAllocationData", companydetails.Rows[0]["MODELTYPE"].ToString());
                        foreach (var sftpFile in lst)
                        {
                            foreach (var limitId in sftpFile.connectedids)
                            {
                                // Matches the register row by file name without extension and
                                // stores its FileId on the record; with no matching row
                                // FirstOrDefault yields 0.
                                limitConfig.Where(o => o.LIMITCONFIGMASTERID == limitId).FirstOrDefault().fileId = DTM.AsEnumerable().Where(o => o["FileName"].ToString() == Path.GetFileNameWithoutExtension(sftpFile.filpath)).Select(o => Convert.ToInt32(o["FileId"])).FirstOrDefault();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommanCls.logerrors("LimitMasterServices", "generateFiles", ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Writes the XML to a path built from the BasePathMIVIVO setting, a source-system setting
        /// chosen by model type and the message id, and returns that path. For a model type other
        /// than "1" or "2" the path stays "" and File.WriteAllText throws ArgumentException.
        /// </summary>
        private string sftpXML(string xmlString, string fileName, string modeltype)
        {
            string path = "";
            if (modeltype == "1")//reat mivivo
            {
                path = System.Configuration.ConfigurationManager.AppSettings["BasePathMIVIVO"] +
                                   System.Configuration.ConfigurationManager.AppSettings["reatSourseSystemId"] + @"/LimitAllocationData/ToMIVIVO/" + fileName + ".xml";

            }
            if (modeltype == "2")//dbt cpsms
            {
                path = System.Configuration.ConfigurationManager.AppSettings["BasePathMIVIVO"] +
                                   System.Configuration.ConfigurationManager.AppSettings["sourseSystemId"] + @"/LimitAllocationData/ToMIVIVO/" + fileName + ".xml";
            }


            string filepath = "/MIVIVO/" + System.Configuration.ConfigurationManager.AppSettings["sourseSystemId"] + @"/LimitAllocationData/ToMIVIVO/" + fileName;
            // Overwrites any existing file at the same path; the target folder must already exist
            // or DirectoryNotFoundException is thrown.
            File.WriteAllText(path, xmlString);
            return path;

        }
        /// <summary>
        /// Serializes any object with XmlSerializer and then rewrites the text so it matches the
        /// allocation message layout.
        /// </summary>
        public string ToXML(Object o)
        {
            using (StringWriter stringwriter = new System.IO.StringWriter())
            {
                // A new serializer per call for the runtime type, so subclasses serialize with
                // their own members.
                var serializer = new XmlSerializer(o.GetType());
                serializer.Serialize(stringwriter, o);
                // Drops the loopCdtTrfTxInf wrapper tags, renames CdtTrfTxInf1 to CdtTrfTxInf,
                // swaps the xsi declaration for a default namespace, removes the xsd declaration
                // and relabels the header from utf-16 (what StringWriter declares) to utf-8. Only
                // the declared encoding changes; File.WriteAllText in sftpXML writes UTF-8 anyway.
                return stringwriter.ToString().Replace("<loopCdtTrfTxInf>", "")
                                              .Replace("</loopCdtTrfTxInf>", "")
                                              .Replace("<CdtTrfTxInf1>", "<CdtTrfTxInf>")
                                              .Replace("</CdtTrfTxInf1>", "</CdtTrfTxInf>")
                                              .Replace("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", "xmlns=\"http://mivivo.nic.in/LimitAlocation\"")
                                              .Replace("xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", "")
                                              .Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            }
        }
        /// <summary>
        /// Registers written files with "InsertIntoSftpFileRegister" in XML batches of up to 1000
        /// rows and merges every returned table into one result.
        /// </summary>
        private DataTable insertIntoFileRegisterMIVIVO(List<limitSftpFiles> lstSftp, string fileType, string modelType)
        {
            DataTable returnResult = new DataTable();
            StringBuilder sb = new StringBuilder();
            sb.Append("<rows>");
            OracleCommand cmd = new OracleCommand();
            int idx = 0;
            // The remote path prefix depends on model type: "1" and "2" pick different prefixes
            // and source-id settings, and any other value gives "".
            string ftpPath = modelType.ToString() == "1" ? "/MIVIVO/" + System.Configuration.ConfigurationManager.AppSettings["reatSourseSystemId"] + @"/LimitAllocationData/ToMIVIVO/" : modelType.ToString() == "2" ? "/CPSMS/" + System.Configuration.ConfigurationManager.AppSettings["sourseSystemId"] + @"/LimitAllocationData/ToCPSMS" : "";
            foreach (var sftp in lstSftp)
            {
                idx++;
                // Each row carries the file name without extension, the type, the connected ids
                // joined with commas, the local path, the batch id, and the remote prefix plus the
                // file name with extension.
                sb.Append("<xmldata> <fileName>" + Path.GetFileNameWithoutExtension(sftp.filpath) + "</fileName><fileType>" + fileType + "</fileType><afftectedIds>" + string.Join(",", sftp.connectedids) + "</afftectedIds><filePath>" + sftp.filpath +
                          "</filePath><batchId>" + sftp.batchid + "</batchId><sftpFilePath>" + ftpPath + Path.GetFileName(sftp.filpath) + "</sftpFilePath></xmldata>");
                // Same batching rule as updateXMLLimitConfig: a send after every 1000th row and
                // after the last, and none for an empty list, which returns an empty table.
                if (idx % 1000 == 0 || idx == lstSftp.Count)
                {
                    sb.Append("</rows>");
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("p_xmlData", OracleDbType.Clob).Value = sb.ToString();
                    // Merge appends rows from each batch's result so the caller sees one table
                    // covering all files.
                    returnResult.Merge(ClsOracleDataBase.GetDataTable("InsertIntoSftpFileRegister", cmd, ""));
                    sb = new StringBuilder();
                    sb.Append("<rows>");
                }
            }
            return returnResult;
        }

        /// <summary>
        /// Reads one page of limit records for a customer from "GetlimitConfig", which returns the
        /// rows on the first cursor and the overall count on the second. Most text columns are
        /// passed through EncryptStringAES before being returned; empty values stay "".
        /// </summary>
        public List<limitConfig> getLimitConfig(limitConfig objlimitConfig)
        {
            string customerId = "0";
            var limitData = new List<limitConfig>() { };
            clsEncr encr = new clsEncr();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = objlimitConfig.CustomerId;
                // pageNo and pageSize are strings here; null converts to 0 and non-numeric text
                // throws FormatException.
                cmd.Parameters.Add("p_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(objlimitConfig.pageNo);
                cmd.Parameters.Add("p_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(objlimitConfig.pageSize);
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet ds = ClsOracleDataBase.GetDataSet("GetlimitConfig", cmd);
                DataTable dt = ds.Tables[0];
                DataTable dt2 = ds.Tables[1];
                // With no rows on the first cursor an empty list is returned, and the count cursor
                // is not read.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        limitConfig limit = new limitConfig();
                        limit.LIMITCONFIGMASTERID = Convert.ToInt32(dr["LIMITCONFIGMASTERID"]);
                        limit.CustomerId = Convert.ToInt32(dr["CUSTOMERID"]);
                        // Pattern for the text columns: an empty or DBNull value, since
                        // DBNull.ToString() is "", stays "", anything else is passed through
                        // EncryptStringAES.
                        limit.CustomerName = dr["CUSTOMERNAME"].ToString() == "" ? "" : encr.EncryptStringAES(dr["CUSTOMERNAME"].ToString());
                        limit.TransferType = dr["TRANSFERTYPE"].ToString() == "" ? "" : encr.EncryptStringAES(dr["TRANSFERTYPE"].ToString());
                        limit.TransferTypeDesc = dr["TRANSFERTYPEDESC"].ToString() == "" ? "" : encr.EncryptStringAES(dr["TRANSFERTYPEDESC"].ToString());
                        limit.Tenure = dr["TENURE"].ToString() == "" ? 0 : Convert.ToInt32(dr["TENURE"]);
                        limit.TenureDesc = dr["TENUREDESC"].ToString();
                        // Tenure, FinYr, Amount, UPDATEBY and OLDLIMIT fall back to 0 when the
                        // column is empty; LIMITCONFIGMASTERID, CUSTOMERID, CREATEDBY and
                        // REVIEWSTATUS have no fallback and must be present.
                        limit.FinYr = dr["FINANCIALYEAR"].ToString() == "" ? 0 : Convert.ToInt32(dr["FINANCIALYEAR"]);
                        limit.Amount = dr["AMOUNT"].ToString() == "" ? 0 : Convert.ToInt32(dr["AMOUNT"]);
                        limit.AccountName = dr["ACCOUNTNAME"].ToString() == "" ? "" : encr.EncryptStringAES(dr["ACCOUNTNAME"].ToString());
                        limit.AccountNumber = dr["ACCOUNTNUMBER"].ToString() == "" ? "" : encr.EncryptStringAES(dr["ACCOUNTNUMBER"].ToString());
                        limit.CREATEDDATE = dr["CREATEDDATE"].ToString() == "" ? "" : encr.EncryptStringAES(dr["CREATEDDATE"].ToString());
                        limit.CREATEDBY = Convert.ToInt32(dr["CREATEDBY"]);
                        limit.UPDATEDDATE = dr["UPDATEDDATE"].ToString();
                        limit.UPDATEBY = dr["UPDATEBY"].ToString() == "" ? 0 : Convert.ToInt32(dr["UPDATEBY"]);
                        limit.CREATEUPDATEDNAME = dr["CREATEUPDATEDNAME"].ToString() == "" ? "" : encr.EncryptStringAES(dr["CREATEUPDATEDNAME"].ToString());
                        limit.ReviewStatus = Convert.ToInt32(dr["REVIEWSTATUS"]);
                        limit.mivivoStatus = dr["PFMSSTATUS"].ToString();
                        limit.Information = dr["Information"].ToString();
                        limit.Month = dr["Month"].ToString();
                        limit.Quarter = dr["Quarter"].ToString();
                        limit.OfficeOrderFileName = dr["OfficeOrderFileName"].ToString() == "" ? "" : encr.EncryptStringAES(dr["OfficeOrderFileName"].ToString());
                        limit.folderpath = dr["FOLDERPATH"].ToString() == "" ? "" : dr["FOLDERPATH"].ToString();
                        // An empty office order number becomes "0", not "".
                        limit.OfficeOrderNo = dr["OFFICEORDERNUMBER"].ToString() == "" ? "0" : dr["OFFICEORDERNUMBER"].ToString();
                        limit.Remarks = dr["REMARKS"].ToString() == "" ? "" : dr["REMARKS"].ToString();
                        limit.oldLimit = dr["OLDLIMIT"].ToString() == "" ? 0 : Convert.ToInt32(dr["OLDLIMIT"]);
                        // The single count from the second cursor is copied onto every record, so
                        // each item carries the overall total rather than a per-row value.
                        limit.totalCount = dt2.Rows[0]["COUNT"].ToString() == "" ? 0 : Convert.ToInt32(dt2.Rows[0]["COUNT"]);
                        limit.ControlSum = dr["ControlSum"].ToString();
                        limit.TotalLimit = dr["Totallimit"].ToString();
                        limit.ChildAgencyLimit = dr["ChildAgencyLimit"].ToString();
                        // The Old* values read here are the baselines that generateFiles compares
                        // against to decide between sending full amounts and differences.
                        limit.OldControlSum = dr["OLDCONTROLSUM"].ToString();
                        limit.OldTotalLimit = dr["OLDTOTALLIMIT"].ToString();
                        limit.OldChildAgencyLimit = dr["OLDCHILDAGENCYLIMIT"].ToString();
                        limitData.Add(limit);
                    }

                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "getLimitConfig", ex);
                throw ex;
            }
            return limitData;
        }

        /// <summary>
        /// Returns every limit record for one customer from "GETLIMITCONFIGEXPORT", with no paging
        /// and with the same encryption of text columns as getLimitConfig.
        /// </summary>
        public List<limitConfig> getLimitConfigExport(string custId)
        {
            var limitData = new List<limitConfig>() { };
            clsEncr encr = new clsEncr();
            try
            {

                // The customer id arrives encrypted and is decrypted before binding; the decrypted
                // string is bound to an Int32 parameter and must be numeric.
                custId = encr.DecryptStringAES(custId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = custId;
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("GETLIMITCONFIGEXPORT", cmd, "");
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        limitConfig limit = new limitConfig();
                        limit.LIMITCONFIGMASTERID = Convert.ToInt32(dr["LIMITCONFIGMASTERID"]);
                        limit.CustomerId = Convert.ToInt32(dr["CUSTOMERID"]);
                        limit.TransferType = dr["TRANSFERTYPE"].ToString() == "" ? "" : encr.EncryptStringAES(dr["TRANSFERTYPE"].ToString());
                        limit.TransferTypeDesc = dr["TRANSFERTYPEDESC"].ToString() == "" ? "" : encr.EncryptStringAES(dr["TRANSFERTYPEDESC"].ToString());
                        limit.Tenure = dr["TENURE"].ToString() == "" ? 0 : Convert.ToInt32(dr["TENURE"]);
                        limit.TenureDesc = dr["TENUREDESC"].ToString();
                        // FINANCIALYEAR and AMOUNT are converted without an empty check here, so
                        // every row needs values in both columns or Convert.ToInt32 throws on
                        // DBNull.
                        limit.FinYr = Convert.ToInt32(dr["FINANCIALYEAR"]);
                        limit.Amount = Convert.ToInt32(dr["AMOUNT"]);
                        limit.AccountName = dr["ACCOUNTNAME"].ToString() == "" ? "" : encr.EncryptStringAES(dr["ACCOUNTNAME"].ToString());
                        limit.AccountNumber = dr["ACCOUNTNUMBER"].ToString() == "" ? "" : encr.EncryptStringAES(dr["ACCOUNTNUMBER"].ToString());
                        limit.CREATEDDATE = dr["CREATEDDATE"].ToString() == "" ? "" : encr.EncryptStringAES(dr["CREATEDDATE"].ToString());
                        limit.CREATEDBY = Convert.ToInt32(dr["CREATEDBY"]);
                        // UPDATEDDATE is filled from the CREATEDDATE column, unencrypted, while
                        // CREATEDDATE itself is returned encrypted.
                        limit.UPDATEDDATE = dr["CREATEDDATE"].ToString();
                        limit.UPDATEBY = dr["UPDATEBY"].ToString() == "" ? 0 : Convert.ToInt32(dr["UPDATEBY"]);
                        limit.CREATEUPDATEDNAME = dr["CREATEUPDATEDNAME"].ToString() == "" ? "" : encr.EncryptStringAES(dr["CREATEUPDATEDNAME"].ToString());
                        limit.ReviewStatus = Convert.ToInt32(dr["REVIEWSTATUS"]);
                        limit.mivivoStatus = dr["PFMSSTATUS"].ToString();
                        limit.Information = dr["Information"].ToString();
                        limit.Month = dr["Month"].ToString();
                        limit.Quarter = dr["Quarter"].ToString();
                        limit.OfficeOrderFileName = dr["OfficeOrderFileName"].ToString() == "" ? "" : encr.EncryptStringAES(dr["OfficeOrderFileName"].ToString());
                        limit.folderpath = dr["FOLDERPATH"].ToString() == null ? "" : dr["FOLDERPATH"].ToString();
                        limit.OfficeOrderNo = dr["OFFICEORDERNUMBER"].ToString() == "" ? "0" : dr["OFFICEORDERNUMBER"].ToString();
                        limit.Remarks = dr["REMARKS"].ToString() == null ? "" : dr["REMARKS"].ToString();
                        limit.oldLimit = dr["OLDLIMIT"].ToString() == "" ? 0 : Convert.ToInt32(dr["OLDLIMIT"]);
                        limit.ControlSum = dr["ControlSum"].ToString();
                        limit.TotalLimit = dr["Totallimit"].ToString();
                        limit.ChildAgencyLimit = dr["ChildAgencyLimit"].ToString();
                        limitData.Add(limit);
                    }

                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "getLimitConfigExport", ex);
                throw ex;
            }
            return limitData;
        }

        /// <summary>
        /// Lists the accounts for a user and customer from "GETAccountNumbersLimits" as dynamic
        /// objects with AcId, AcNo, BankName, IFSC, ACHName, ACHMobile and CustomerName, all as
        /// strings.
        /// </summary>
        public List<Object> GetAcccountList(limitConfig uid)
        {
            var lstAccUser = new List<Object>();

            try
            {
                clsEncr encr = new clsEncr();
                OracleCommand cmd = new OracleCommand();
                // userid arrives encrypted; the decrypted text must be a valid integer or
                // Convert.ToInt32 throws, and the catch logs it.
                cmd.Parameters.Add("p_Userid", OracleDbType.Int32).Value = Convert.ToInt32(decrypt.DecryptStringAES(uid.userid.ToString()));
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = uid.CustomerId;
                DataTable dt = ClsOracleDataBase.GetDataTable("GETAccountNumbersLimits", cmd, "");
                lstAccUser = new List<Object>();
                foreach (DataRow dr in dt.Rows)
                {
                    // ExpandoObject gives each entry named properties without a model class, so
                    // callers read them by name at run time.
                    dynamic ac = new ExpandoObject();
                    ac.AcId = dr["AccountId"].ToString();
                    ac.AcNo = dr["AccountNumber"].ToString();
                    ac.BankName = dr["BankName"].ToString();
                    ac.IFSC = dr["IFSC"].ToString();
                    ac.ACHName = dr["ACHName"].ToString();
                    ac.ACHMobile = dr["ACHMobile"].ToString();
                    ac.CustomerName = dr["CustomerName"].ToString();
                    lstAccUser.Add(ac);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "GetAcccountList", ex);
                throw ex;
            }
            return lstAccUser;

        }

        /// <summary>
        /// Returns the raw table from "GETLIMITLEDGER" unchanged, with no filters; callers read the
        /// columns by name.
        /// </summary>
        public DataTable GetLimitLedger()
        {
            DataTable dt = new DataTable();
            try
            {
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("GETLIMITLEDGER", cmd, "");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "GetLimitLedger", ex);
                throw ex;
            }
            return dt;
        }


        /// <summary>
        /// Sends a delete request carrying the record id, user and review status to
        /// "DeleteLimitConfig"; the returned data set is not read.
        /// </summary>
        public string DeleteLimitConfig(limitConfig objlimitConfig)
        {
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_LIMITCONFIGMASTERID", OracleDbType.Int32).Value = objlimitConfig.LIMITCONFIGMASTERID;
                cmd.Parameters.Add("p_LoginUserId", OracleDbType.Int32).Value = objlimitConfig.LoginUserId;
                cmd.Parameters.Add("p_ReviewStatus", OracleDbType.Int32).Value = objlimitConfig.ReviewStatus;
                DataSet ds = ClsOracleDataBase.GetDataSet("DeleteLimitConfig", cmd);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "DeleteLimitConfig", ex);
                throw ex;
            }
            // The same message is returned whenever the call does not throw, whatever the routine
            // did.
            return "Limit information has been sent to checker for review";
        }


        /// <summary>
        /// Saves head-wise limits one "ADDUPDATEHEADWISELIMIT" call per item, sets a fixed success
        /// message on each and returns the same objects in input order.
        /// </summary>
        public List<HeadWiseLimitConfig> SaveHeadLimitConfig(List<HeadWiseLimitConfig> objheadlimitConfig)
        {
            string customerId = "0";
            var limitData = new List<HeadWiseLimitConfig>() { };
            clsEncr encr = new clsEncr();
            try
            {
                foreach (var item in objheadlimitConfig.ToList())
                {
                    cmd = new OracleCommand();
                    cmd.Parameters.Add("v_headwiselimitconfigurationid", OracleDbType.Int32).Value = item.HeadWiseLimitConfiguratonId;
                    cmd.Parameters.Add("v_limitconfigmasterid", OracleDbType.Int32).Value = item.LimitConfigMasterIdforHead;
                    cmd.Parameters.Add("v_LIMITHEADCOMPONENTID", OracleDbType.Int32).Value = item.LimitHeadComponentId;
                    cmd.Parameters.Add("v_SCHEMEID", OracleDbType.Int32).Value = item.SchemeHeadId;
                    cmd.Parameters.Add("v_headcomponent", OracleDbType.Varchar2).Value = item.HeadComponent;
                    // HeadWiseLimitAmount is a string converted to double and bound as an Oracle
                    // Number; null gives 0, while "" or non-numeric text throws FormatException.
                    cmd.Parameters.Add("v_headwiselimitamount", OracleDbType.Number).Value = Convert.ToDouble(item.HeadWiseLimitAmount);
                    // Status is always sent as 0 from this method.
                    cmd.Parameters.Add("v_status", OracleDbType.Int32).Value = 0;
                    // CreatedBy from the item is bound as the login user id.
                    cmd.Parameters.Add("v_loginUserId", OracleDbType.Int32).Value = item.CreatedBy;
                    cmd.Parameters.Add("v_reviewstatus", OracleDbType.Int32).Value = item.ReviewStatus;
                    DataSet ds = ClsOracleDataBase.GetDataSet("ADDUPDATEHEADWISELIMIT", cmd);
                    item.msg = "Action Executed Sucessfully.";
                    limitData.Add(item);

                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "SaveHeadLimitConfig", ex);
                throw ex;
            }
            return limitData;
        }

        /// <summary>
        /// Loads the head-wise limits of one limit record from "GETHEADLIMITCONFIG" into
        /// HeadWiseLimitConfig objects.
        /// </summary>
        public List<HeadWiseLimitConfig> GetHeadLimitConfig(HeadWiseLimitConfig headlimit)
        {
            try
            {
                clsEncr encr = new clsEncr();
                var headList = new List<HeadWiseLimitConfig>() { };
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_LimitConfigMasterId", OracleDbType.Int32).Value = headlimit.LimitConfigMasterIdforHead;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("GETHEADLIMITCONFIG", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    HeadWiseLimitConfig hlimit = new HeadWiseLimitConfig();
                    // The id columns and REVIEWSTATUS go through ToString and then
                    // Convert.ToInt32, so an empty or DBNull value becomes "" and throws
                    // FormatException.
                    hlimit.HeadWiseLimitConfiguratonId = Convert.ToInt32(dr["HEADWISELIMITCONFIGURATIONID"].ToString());
                    hlimit.LimitConfigMasterIdforHead = Convert.ToInt32(dr["LIMITCONFIGMASTERID"].ToString());
                    hlimit.HeadWiseLimitAmount = dr["HEADWISELIMITAMOUNT"].ToString();
                    hlimit.HeadComponent = dr["HEADCOMPONENT"].ToString();
                    hlimit.SchemeHeadId = Convert.ToInt32(dr["SCHEMEID"].ToString());
                    hlimit.Schemename = dr["SCHEMENAME"].ToString();
                    hlimit.Status = dr["STATUS"].ToString();
                    hlimit.CreatedBy = dr["CREATEDBY"].ToString();
                    hlimit.CreatedDate = dr["CREATEDDATE"].ToString();
                    hlimit.UpdatedBy = dr["UPDATEDBY"].ToString();
                    hlimit.UpdatedDate = dr["UPDATEDDATE"].ToString();
                    hlimit.ReviewStatus = Convert.ToInt32(dr["REVIEWSTATUS"].ToString());
                    headList.Add(hlimit);
                }
                return headList;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "GetHeadLimitConfig", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Lists the head components for a scheme head id from "GETLIMITHEADCOMPONENTSLIST"; id
        /// must be numeric text.
        /// </summary>
        public List<LimitHeadComponentslist> GetLimitHeadComponentList(string id)
        {
            try
            {
                clsEncr encr = new clsEncr();
                var headList = new List<LimitHeadComponentslist>() { };
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_SchemeHeadId", OracleDbType.Int32).Value = Convert.ToInt32(id);
                // The name filter is always sent empty.
                cmd.Parameters.Add("v_Cname", OracleDbType.Varchar2).Value = "";
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataTable dt = ClsOracleDataBase.GetDataTable("GETLIMITHEADCOMPONENTSLIST", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    LimitHeadComponentslist hlimit = new LimitHeadComponentslist();
                    hlimit.LimitHeadComponentId = Convert.ToInt32(dr["LimitHeadComponentId"].ToString());
                    hlimit.HeadComponent = dr["HeadComponent"].ToString();
                    headList.Add(hlimit);
                }
                return headList;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "GetLimitHeadComponentList", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Sends a head-wise limit id and review status to "DELETEHEADWISELIMIT" and returns a
        /// fixed message when no exception is thrown.
        /// </summary>
        public string DeleteHeadLimit(HeadWiseLimitConfig objheadlimitConfig)
        {
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_headwiselimitconfigurationid", OracleDbType.Int32).Value = objheadlimitConfig.HeadWiseLimitConfiguratonId;
                cmd.Parameters.Add("v_ReviewStatus", OracleDbType.Int32).Value = objheadlimitConfig.ReviewStatus;
                DataSet ds = ClsOracleDataBase.GetDataSet("DELETEHEADWISELIMIT", cmd);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "DeleteHeadLimit", ex);
                throw ex;
            }
            return "Action Executed Sucessfully.";
        }

        /// <summary>
        /// Stores an uploaded office-order file against a limit record through
        /// "UPDATEFOLDERPATHINLIMITCONFIG". The stored name keeps only the first two underscore
        /// parts, while the folder path uses the full file name.
        /// </summary>
        public string UpdateFolderPathInLimitConfig(string limitconfigid, string filename)
        {
            try
            {
                string fileName = "";
                string folderPath = "";

                cmd = new OracleCommand();
                // A null or empty filename binds "" for both name and path.
                if (filename != null && filename != "")
                {
                    string fname = Path.GetFileName(filename);
                    // The split needs at least one underscore: "ORD_12_x.pdf" gives parts "ORD",
                    // "12" and "x.pdf", and a name with no '_' throws IndexOutOfRangeException at
                    // originalfilename[1].
                    string[] originalfilename = fname.Split('_');

                    string extn = Path.GetExtension(fname);
                    // With the parts above the stored name becomes "ORD_12.pdf", joined with the
                    // extension of the full name.
                    fileName = originalfilename[0] + "_" + originalfilename[1] + extn;
                    string BasePath = ConfigurationManager.AppSettings["OfficeOrderLetters"].ToString();
                    // The path keeps the whole name, "ORD_12_x.pdf", so it can differ from the
                    // name stored beside it.
                    folderPath = BasePath + fname;
                }

                // limitconfigid must be numeric text; null converts to 0.
                cmd.Parameters.Add("v_limitconfgiid", OracleDbType.Int32).Value = Convert.ToInt32(limitconfigid);
                cmd.Parameters.Add("v_filename", OracleDbType.Varchar2).Value = fileName;
                cmd.Parameters.Add("v_folderpath", OracleDbType.Varchar2).Value = folderPath;
                DataSet ds = ClsOracleDataBase.GetDataSet("UPDATEFOLDERPATHINLIMITCONFIG", cmd);
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "UpdateFolderPathInLimitConfig", ex);
                throw ex;
            }
            return "File uploaded sucessfully.";
        }

        /// <summary>
        /// Filtered, paged search over limit records through "GETLIMITCONFIGPagi1"; unlike
        /// getLimitConfig, text columns are returned as read, without encryption.
        /// </summary>
        public List<limitConfig> GetLimitData(string Userid, string PageNo, string PageSize, string TransferType, string Tenure, string FinYr, string AccountNumber, string Amount, string OfficeOrderNo, string CustomerId)
        {
            int result = 0;
            // Decryption runs before the try block, so a failure here is not logged by this
            // method.
            Userid = decrypt.DecryptStringAES(Userid);
            var limitData = new List<limitConfig>() { };
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(CustomerId);
                cmd.Parameters.Add("v_Userid", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmd.Parameters.Add("v_pageNo", OracleDbType.Int32).Value = Convert.ToInt32(PageNo);
                cmd.Parameters.Add("v_pageSize", OracleDbType.Int32).Value = Convert.ToInt32(PageSize);
                // An empty transfer type or account number is bound as null; other filters are
                // passed through as given.
                cmd.Parameters.Add("v_transferType", OracleDbType.Varchar2).Value = TransferType == "" ? null : TransferType;
                // Tenure, Amount, PageNo, PageSize and CustomerId must be numeric text: null
                // converts to 0 and "" throws FormatException.
                cmd.Parameters.Add("v_tenure", OracleDbType.Int32).Value = Convert.ToInt32(Tenure);
                cmd.Parameters.Add("v_finYr", OracleDbType.Varchar2).Value = FinYr;
                cmd.Parameters.Add("v_accountNumber", OracleDbType.Varchar2).Value = AccountNumber == "" ? null : AccountNumber;
                cmd.Parameters.Add("v_amount", OracleDbType.Int32).Value = Convert.ToInt32(Amount);
                cmd.Parameters.Add("v_officeOrderNo", OracleDbType.Varchar2).Value = OfficeOrderNo.ToString();
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("p_cursor2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                DataSet ds = ClsOracleDataBase.GetDataSet("GETLIMITCONFIGPagi1", cmd);
                DataTable dt = ds.Tables[0];
                // When no rows come back an empty list is returned, and the second cursor is never
                // read.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        limitConfig limit = new limitConfig();
                        limit.LIMITCONFIGMASTERID = Convert.ToInt32(dr["LIMITCONFIGMASTERID"]);
                        limit.CustomerId = Convert.ToInt32(dr["CUSTOMERID"]);
                        limit.TransferType = dr["TRANSFERTYPE"].ToString();
                        limit.TransferTypeDesc = dr["TRANSFERTYPEDESC"].ToString();
                        limit.Tenure = dr["TENURE"].ToString() == "" ? 0 : Convert.ToInt32(dr["TENURE"]);
                        limit.TenureDesc = dr["TENUREDESC"].ToString();
                        limit.FinYr = Convert.ToInt32(dr["FINANCIALYEAR"]);
                        limit.Amount = Convert.ToInt32(dr["AMOUNT"]);
                        limit.AccountNumber = dr["ACCOUNTNUMBER"].ToString();
                        limit.CREATEDDATE = dr["CREATEDDATE"].ToString();
                        limit.CREATEDBY = Convert.ToInt32(dr["CREATEDBY"]);
                        // UPDATEDDATE and UPDATEBY are filled from the CREATEDDATE and CREATEDBY
                        // columns.
                        limit.UPDATEDDATE = dr["CREATEDDATE"].ToString();
                        limit.UPDATEBY = Convert.ToInt32(dr["CREATEDBY"]);
                        limit.ReviewStatus = Convert.ToInt32(dr["REVIEWSTATUS"]);
                        limit.mivivoStatus = dr["PFMSSTATUS"].ToString();
                        limit.Information = dr["Information"].ToString();
                        limit.Month = dr["Month"].ToString();
                        limit.Quarter = dr["Quarter"].ToString();
                        limit.OfficeOrderFileName = dr["OfficeOrderFileName"].ToString() == null ? "" : dr["OfficeOrderFileName"].ToString();
                        limit.folderpath = dr["FOLDERPATH"].ToString() == null ? "" : dr["FOLDERPATH"].ToString();
                        limit.OfficeOrderNo = dr["OFFICEORDERNUMBER"].ToString() == "" ? "0" : dr["OFFICEORDERNUMBER"].ToString();
                        limit.Remarks = dr["REMARKS"].ToString() == null ? "" : dr["REMARKS"].ToString();
                        limit.oldLimit = dr["OLDLIMIT"].ToString() == "" ? 0 : Convert.ToInt32(dr["OLDLIMIT"]);
                        // Every record carries the TotalCount of the first row in the page.
                        limit.CustomerListCount = Convert.ToInt32(dt.Rows[0]["TotalCount"].ToString());
                        limitData.Add(limit);
                    }

                }
                return limitData;

            }
            catch (Exception ex)
            {
                CommanCls.logerrors("LimitMasterServices", "GetLimitData", ex);
                throw ex;
            }
        }
    }
}
