/*
 * Runs read-only Oracle stored procedures for dashboard figures and maps each returned row onto a
 * model object, and reshapes account rows into chart and tree structures. Every query method
 * creates its own OracleCommand and declares an output ref cursor named v_cursor. Methods that
 * take arguments first decrypt them with clsEncr.DecryptStringAES and parse them to integers
 * before binding. ClsOracleDataBase.GetDataTable runs the named procedure and returns its rows as
 * a DataTable. No state is kept between calls; the public query methods log progress through
 * CommanCls, and on failure they log the exception and rethrow it to the caller.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using LMSBankApi.Services;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LMSBankApi.OracleServices
{
    public partial class HeatmapOrclBAL
    {
        #region Dashboard
        // Get the list of Transaction Status
        public List<TransactionStatus> GetTransactionStatus()
        {
            // Takes no input, so the only parameter is the output cursor. Each row yields one
            // object with four integer counts; the counts are read through ToString, so a DBNull
            // becomes an empty string that Convert.ToInt32 rejects with a FormatException, and the
            // whole call fails instead of returning a partial list.
            try
            {

                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionStatus", "Paramater Declarations", "Step 2");
                DataTable dt;
                List<TransactionStatus> lst = new List<TransactionStatus>();

                OracleCommand cmd = new OracleCommand();

                // The procedure hands its rows back through this output ref cursor, which
                // GetDataTable turns into dt.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionStatus", "SP GetDistrictWiseDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetTransactionStatus", cmd, "");
                // An empty result set gives an empty list rather than null.
                foreach (DataRow dr in dt.Rows)
                {
                    TransactionStatus _objHeat = new TransactionStatus();
                    _objHeat.tcount = Convert.ToInt32(dr["tcount"].ToString());
                    _objHeat.scount = Convert.ToInt32(dr["scount"].ToString());
                    _objHeat.fcount = Convert.ToInt32(dr["fcount"].ToString());
                    _objHeat.pcount = Convert.ToInt32(dr["pcount"].ToString());

                    lst.Add(_objHeat);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetTransactionStatus", "Get the list Transaction Status", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetTransactionStatus", ex);
                throw ex;
            }
        }

        // Get the list of Dsc Status
        public List<DscStatus> GetDscStatus()
        {
            // Same shape as GetTransactionStatus, but it calls the GetDscStatus procedure and
            // fills DscStatus objects with the same four count columns. A null count fails the
            // call in the same way.
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetDscStatus", "Paramater Declarations", "Step 2");
                DataTable dt;
                List<DscStatus> lst = new List<DscStatus>();

                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetDscStatus", "SP GetDistrictWiseDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetDscStatus", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    DscStatus _objHeat = new DscStatus();
                    _objHeat.tcount = Convert.ToInt32(dr["tcount"].ToString());
                    _objHeat.scount = Convert.ToInt32(dr["scount"].ToString());
                    _objHeat.fcount = Convert.ToInt32(dr["fcount"].ToString());
                    _objHeat.pcount = Convert.ToInt32(dr["pcount"].ToString());

                    lst.Add(_objHeat);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetDscStatus", "Get the list of Dsc Status", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetDscStatus", ex);
                throw ex;
            }
        }

        // Get the list of Get Limit Status
        public List<LimitStatus> GetLimitStatus()
        {
            // Same pattern against the GetLimitStatus procedure. It declares no input parameters,
            // and each row's four counts must be non-null integers.
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetLimitStatus", "Paramater Declarations", "Step 2");
                DataTable dt;
                List<LimitStatus> lst = new List<LimitStatus>();

                OracleCommand cmd = new OracleCommand();

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetLimitStatus", "SP GetLimitStatus", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetLimitStatus", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    LimitStatus _objHeat = new LimitStatus();
                    _objHeat.tcount = Convert.ToInt32(dr["tcount"].ToString());
                    _objHeat.scount = Convert.ToInt32(dr["scount"].ToString());
                    _objHeat.fcount = Convert.ToInt32(dr["fcount"].ToString());
                    _objHeat.pcount = Convert.ToInt32(dr["pcount"].ToString());

                    lst.Add(_objHeat);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetLimitStatus", "Get the list of Get Limit Status", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetLimitStatus", ex);
                throw ex;
            }
        }

        // Get the list Vendor Progress
        public List<Progress> GetVendorProgress(string type)
        {
            // type arrives encrypted. After decryption it must parse as an Int32, otherwise
            // Convert.ToInt32 throws, and the error is logged and rethrown before any query runs.
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetVendorProgress", "Paramater Declarations", "Step 2");
                clsEncr objencr = new clsEncr();
                type = objencr.DecryptStringAES(type);
                DataTable dt;
                List<Progress> lst = new List<Progress>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetVendorProgress", "SP GetVendorProgress", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetVendorProgress", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    Progress _objprogress = new Progress();
                    _objprogress.accountnumber = dr["accountnumber"].ToString();
                    _objprogress.vspent = Convert.ToDouble((dr["vspent"].ToString() == "" ? "0" : dr["vspent"]));
                    _objprogress.bspent = Convert.ToDouble((dr["bspent"].ToString() == "" ? "0" : dr["bspent"]));
                    _objprogress.balance = Convert.ToDouble((dr["balance"].ToString() == "" ? "0" : dr["balance"]));
                    lst.Add(_objprogress);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetVendorProgress", "Get the list Vendor Progress", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetVendorProgress", ex);
                throw ex;
            }
        }

        // Get the list MIVIVO Scheme details
        public List<MivivoSchemeDetails> GetMivivoSchemeDetails(string type)
        {
            // Decrypts and parses type exactly as GetVendorProgress does, then maps scheme rows.
            // Numeric columns default to 0 when null, while the date column does not.
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetMivivoSchemeDetails", "Paramater Declarations", "Step 2");
                clsEncr objencr = new clsEncr();
                type = objencr.DecryptStringAES(type);
                DataTable dt;
                List<MivivoSchemeDetails> lst = new List<MivivoSchemeDetails>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetMivivoSchemeDetails", "SP GetMivivoSchemeDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetMivivoSchemeDetails", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    MivivoSchemeDetails _objscheme = new MivivoSchemeDetails();
                    _objscheme.schemename = dr["schemename"].ToString();
                    // createddate has no empty check, so a null date makes Convert.ToDateTime
                    // throw and fails the whole call. A valid date is turned into text as a
                    // two-digit day, a two-digit month and a four-digit year joined by hyphens.
                    _objscheme.createddate = Convert.ToDateTime(dr["createddate"]).ToString("dd-MM-yyyy");
                    _objscheme.budgetinlac = Convert.ToDouble((dr["budgetinlac"].ToString() == "" ? "0" : dr["budgetinlac"]));
                    _objscheme.utilizedinlac = Convert.ToDouble((dr["utilizedinlac"].ToString() == "" ? "0" : dr["utilizedinlac"]));
                    _objscheme.unutilizedinlac = Convert.ToDouble((dr["unutilizedinlac"].ToString() == "" ? "0" : dr["unutilizedinlac"]));
                    lst.Add(_objscheme);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetMivivoSchemeDetails", "Get the list MIVIVO Scheme details", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetMivivoSchemeDetails", ex);
                throw ex;
            }
        }

        // Get the list of Org Chart Details
        public LstnodesTiles GetOrgChartDetails(string Userid, string customerid)
        {
            // Builds flat chart data: one node per returned account row, plus arrows given as
            // [parentId, childId] pairs. Both arguments are decrypted and must parse as Int32. The
            // result also carries ccount, the number of accounts that are no one's parent.
            try
            {
                CommanCls.informationLog("PayeeMasterApiController", "GetOrgChartDetails", "Paramater Declarations", "Step 2");
                clsEncr objencr = new clsEncr();
                Userid = objencr.DecryptStringAES(Userid);
                customerid = objencr.DecryptStringAES(customerid);
                DataTable dt;
                List<nodesTiles> lstnodesTiles = new List<nodesTiles>();
                List<List<string>> lstArrow = new List<List<string>>();
                LstnodesTiles returnobjchrt = new LstnodesTiles();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmd.Parameters.Add("v_customerId", OracleDbType.Int32).Value = Convert.ToInt32(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetOrgChartDetails", "SP GetOrgChartDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetOrgChartDetails", cmd, "");
                // pacno holds every distinct parent id and cacno every distinct account id. Both
                // lists are taken before the root rewrite below, so pacno still holds the root's
                // original parent and not -1.
                var pacno = dt.AsEnumerable().Select(co => co["parentid"].ToString()).Distinct().ToList();
                var cacno = dt.AsEnumerable().Select(co => co["accountid"].ToString()).Distinct().ToList();
                // The first row whose parent is not among the returned accounts is treated as the
                // root, and its parentid is overwritten with "-1" inside dt itself, so both loops
                // below see the change. Example: rows (10, parent 3), (11, parent 10), (12, parent
                // 10): 3 is not an account id, so row 10 becomes the root. Only the first such row
                // is rewritten.
                var u = dt.AsEnumerable().Where(o => !cacno.Contains(o["parentid"].ToString())).FirstOrDefault();
                if (u != null)
                    u["parentid"] = "-1";
                // Counts rows whose account id never appears as a parent id. In the example pacno
                // is {3,10}, so accounts 11 and 12 qualify and ccount is 2.
                returnobjchrt.ccount = dt.AsEnumerable().Where(o => !pacno.Contains(o["accountid"].ToString())).Count();
                foreach (DataRow dr in dt.Rows)
                {
                    nodesTiles _nodesTiles = new nodesTiles();
                    _nodesTiles.name = "A/c No : " + dr["childacno"].ToString() + " | A/c Name : " + dr["childacname"].ToString();
                    _nodesTiles.id = dr["accountid"].ToString();
                    _nodesTiles.layout = "hanging";
                    _nodesTiles.fromId = dr["parentid"].ToString();
                    // The root node, marked by the "-1" written above, gets the totals-style
                    // labels; every other node gets the plain Limit and Utilization labels.
                    if (dr["parentid"].ToString() == "-1")
                    {

                        _nodesTiles.title = "A/c Bal/Limit : " + dr["childlimit"].ToString() + " | CBS Balance : " + dr["currentbalance"].ToString();
                        _nodesTiles.description = "Total Utilization : " + dr["spentamount"].ToString() + " | Available Balance : " + dr["balanceamount"].ToString();

                    }
                    else
                    {
                        _nodesTiles.title = "Limit: " + dr["childlimit"].ToString() + " | CBS Balance : " + dr["currentbalance"].ToString();
                        _nodesTiles.description = "Utilization : " + dr["spentamount"].ToString() + " | Available Balance : " + dr["balanceamount"].ToString();
                    }
                    lstnodesTiles.Add(_nodesTiles);
                }

                // A second pass over the same rows adds one arrow for each non-root row. The root
                // has no arrow, so the example yields [10,11] and [10,12].
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["parentid"].ToString() != "-1")
                    {
                        List<string> lst = new List<string>();
                        lst.Add(dr["parentid"].ToString());
                        lst.Add(dr["accountid"].ToString());
                        lstArrow.Add(lst);
                    }
                }
                returnobjchrt.lstnodesTiles = lstnodesTiles;
                returnobjchrt.Arrow = lstArrow;
                CommanCls.informationLog("HeatmapOrclBAL", "GetOrgChartDetails", "Get the list Lst nodes Tiles", "Step 4 End");

                return returnobjchrt;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetOrgChartDetails", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Produces a two-level tree for the user and financial year. It reuses the
        /// GetOrgChartDetails procedure with different inputs, and the account name and number come
        /// back encrypted, so they are decrypted into a pipe-separated label.
        /// </summary>
        public List<treeNode> GetAccountHierarchyDetails(string Userid, string financialYear)
        {
            try
            {
                // updateSNAAccountBalance runs before the query, so a successful run affects the
                // data read afterward. Any exception it throws is logged under its own name and
                // swallowed, so the hierarchy is still returned.
                try
                {
                    CommanCls.informationLog("HeatmapOrclBAL", "GetAccountHierarchyDetails", "Paramater Declarations", "Step 2");
                    AccountMasterOrclBAL objorcl = new AccountMasterOrclBAL();
                    objorcl.updateSNAAccountBalance();
                }
                catch (Exception ex)
                {

                    CommanCls.logerrors("HeatmapOrclBAL", "updateSNAAccountBalance", ex);
                }


                clsEncr objencr = new clsEncr();
                // Only Userid is decrypted and parsed. financialYear is bound unchanged as a
                // Varchar2.
                Userid = objencr.DecryptStringAES(Userid);
                List<AccountHierarchy> modelhirarchy = new List<AccountHierarchy>();

                DataTable dt;
                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_Userid", OracleDbType.Int32).Value = Convert.ToInt32(Userid);
                cmd.Parameters.Add("v_financialYear", OracleDbType.Varchar2).Value = financialYear;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetAccountHierarchyDetails", "SP GetOrgChartDetails", "Step 3");
                // The columns below are read in upper case. DataRow lookup by name ignores case
                // when no two columns differ only by case.
                dt = ClsOracleDataBase.GetDataTable("GetOrgChartDetails", cmd, "");
                var cacno = dt.AsEnumerable().Select(co => co["accountid"].ToString()).Distinct().ToList();
                // Applies the same root rule as GetOrgChartDetails: the first row whose parent is
                // outside the result set gets parentid "-1".
                var u = dt.AsEnumerable().Where(o => !cacno.Contains(o["parentid"].ToString())).FirstOrDefault();
                if (u != null)
                    u["parentid"] = "-1";

                // When exactly two rows come back, the "-1" root is dropped and only the other row
                // is kept. That row's parent is then absent from the list, so it becomes the
                // top-level node with no children. With any other row count, every row is kept.
                bool countCheck = dt.Rows.Count == 2 ? true : false;
                foreach (DataRow dr in dt.Rows)
                {
                    if (!countCheck)
                    {
                        AccountHierarchy objHirarchy = new AccountHierarchy();

                        // The name and number go through objencr.Decrypt, not DecryptStringAES.
                        // Amount columns are inserted as they are, so a null shows as empty text
                        // after its label.
                        objHirarchy.name = "Account Name : " + objencr.Decrypt(dr["ACCOUNTNAME"].ToString()) + "|Account Number : " + objencr.Decrypt(dr["ACCOUNTNUMBER"].ToString())
                                                 + "|Allocated Limit : " + dr["ALLOCATIONLIMIT"].ToString() + "|Utilized Limit : " + dr["UTILIZEDLIMIT"].ToString()
                                                 + "|Outstanding Amount :" + dr["OUTSTANDINGAMT"].ToString() + "|Balance Limit : " + dr["BALANCELIMIT"].ToString()
                                                 + "|Current Balance: " + dr["CURRENTBALANCE"].ToString();
                        objHirarchy.id = dr["ACCOUNTID"].ToString();
                        objHirarchy.fromId = dr["parentid"].ToString();
                        modelhirarchy.Add(objHirarchy);
                    }
                    else
                    {
                        if (dr["parentid"].ToString() != "-1")
                        {
                            AccountHierarchy objHirarchy = new AccountHierarchy();

                            objHirarchy.name = "Account Name : " + objencr.Decrypt(dr["ACCOUNTNAME"].ToString()) + "|Account Number : " + objencr.Decrypt(dr["ACCOUNTNUMBER"].ToString())
                                                     + "|Allocated Limit : " + dr["ALLOCATIONLIMIT"].ToString() + "|Utilized Limit : " + dr["UTILIZEDLIMIT"].ToString()
                                                     + "|Outstanding Amount :" + dr["OUTSTANDINGAMT"].ToString() + "|Balance Limit : " + dr["BALANCELIMIT"].ToString()
                                                     + "|Current Balance: " + dr["CURRENTBALANCE"].ToString();
                            objHirarchy.id = dr["ACCOUNTID"].ToString();
                            objHirarchy.fromId = dr["parentid"].ToString();
                            modelhirarchy.Add(objHirarchy);
                        }
                    }
                }
                // Top-level entries are those whose fromId matches no id in the list. That
                // includes the "-1" root and any row whose parent is missing from the result. The
                // check scans the whole list once for each entry.
                var returnlist = modelhirarchy.Where(o => !modelhirarchy.Select(co => co.id).Contains(o.fromId)).ToList();
                List<treeNode> listreturn = new List<treeNode>();
                foreach (var i in returnlist)
                {
                    // Only the direct children of each top entry are attached, and they get no
                    // children of their own. For accounts A→B→C, the result is A with child B, and
                    // C does not appear.
                    listreturn.Add(new treeNode() { name = i.name, children = deriveChildren(i.id, modelhirarchy) });
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetAccountHierarchyDetails", "Get the list tree Node", "Step 4 End");
                return listreturn;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetAccountHierarchyDetails", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns a node for each entry whose fromId equals id, in list order and with only the
        /// name set. The children of those nodes are left unassigned. An id with no matches gives
        /// an empty list.
        /// </summary>
        public List<treeNode> deriveChildren(string id, List<AccountHierarchy> modelhirarchy)
        {
            List<treeNode> childrenList = new List<treeNode>();
            childrenList.AddRange(modelhirarchy.Where(o => o.fromId == id).Select(o => new treeNode() { name = o.name }).ToList());
            return childrenList;
        }

        #endregion

        // Get the list of Sna Details
        public List<SnaDetails> GetSnaDetails(string type)
        {
            // Decrypts and parses type, then maps SNA rows. Amounts default to 0 when null, but
            // accountid and parentid are parsed as Int32 with no empty check, so a null id fails
            // the whole call.
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetSnaDetails", "Paramater Declarations", "Step 2");
                clsEncr objencr = new clsEncr();
                type = objencr.DecryptStringAES(type);
                DataTable dt;
                List<SnaDetails> lst = new List<SnaDetails>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetSnaDetails", "SP GetSnaDetails", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetSnaDetails", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    SnaDetails _objsna = new SnaDetails();
                    _objsna.childacno = dr["childacno"].ToString();
                    _objsna.childacname = dr["childacname"].ToString();
                    _objsna.childlimit = Convert.ToDouble((dr["childlimit"].ToString() == "" ? "0" : dr["childlimit"]));
                    _objsna.accountid = Convert.ToInt32(dr["accountid"].ToString());
                    _objsna.parentid = Convert.ToInt32(dr["parentid"].ToString());
                    _objsna.currentbalance = Convert.ToDouble((dr["currentbalance"].ToString() == "" ? "0" : dr["currentbalance"]));
                    _objsna.debitamt = Convert.ToDouble((dr["debitamt"].ToString() == "" ? "0" : dr["debitamt"]));
                    _objsna.creditamt = Convert.ToDouble((dr["creditamt"].ToString() == "" ? "0" : dr["creditamt"]));

                    lst.Add(_objsna);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetSnaDetails", "Get the list Sna Details", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetSnaDetails", ex);
                throw ex;
            }
        }

        // Get the list District Trans Amt
        public List<DistrictTransAmt> GetDistrictTransAmt(string type, string customerid)
        {
            // type is bound as an Int32, while customerid is decrypted and bound as an Int64, so
            // larger ids are accepted as input. Each row yields a district name and an amount that
            // defaults to 0 when null.
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictTransAmt", "Paramater Declarations", "Step 2");
                clsEncr objencr = new clsEncr();
                type = objencr.DecryptStringAES(type);
                customerid = objencr.DecryptStringAES(customerid);
                DataTable dt;
                List<DistrictTransAmt> lst = new List<DistrictTransAmt>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                cmd.Parameters.Add("v_customerid", OracleDbType.Int64).Value = Convert.ToInt64(customerid);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictTransAmt", "SP GetDistrictTransAmt", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetDistrictTransAmt", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    DistrictTransAmt _objdistrictTransAmt = new DistrictTransAmt();
                    // The returned customerid is converted to Int32. A value outside that range
                    // raises OverflowException, and an empty one raises FormatException; either is
                    // logged and rethrown.
                    _objdistrictTransAmt.customerid = Convert.ToInt32(dr["customerid"].ToString());
                    _objdistrictTransAmt.districtName = dr["districtName"].ToString();
                    _objdistrictTransAmt.transacamountinlac = Convert.ToDouble((dr["transacamountinlac"].ToString() == "" ? "0" : dr["transacamountinlac"]));

                    lst.Add(_objdistrictTransAmt);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetDistrictTransAmt", "Get the list District Trans Amt", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetDistrictTransAmt", ex);
                throw ex;
            }
        }

        // Get the list of Record Status
        public List<RecordStatus> GetRecordStatus(string type)
        {
            // Decrypts and parses type, then reads one row per record type with the same four
            // counts used by the status methods. Recordtype is copied as text, and a null count
            // fails the call.
            try
            {
                CommanCls.informationLog("HeatmapOrclBAL", "GetRecordStatus", "Paramater Declarations", "Step 2");
                clsEncr objencr = new clsEncr();
                type = objencr.DecryptStringAES(type);
                DataTable dt;
                List<RecordStatus> lst = new List<RecordStatus>();

                OracleCommand cmd = new OracleCommand();
                cmd.Parameters.Add("v_type", OracleDbType.Int32).Value = Convert.ToInt32(type);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("HeatmapOrclBAL", "GetRecordStatus", "SP GetRecordStatus", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetRecordStatus", cmd, "");
                foreach (DataRow dr in dt.Rows)
                {
                    RecordStatus _objscheme = new RecordStatus();
                    _objscheme.Recordtype = dr["Recordtype"].ToString();
                    _objscheme.tcount = Convert.ToInt32(dr["tcount"].ToString());
                    _objscheme.scount = Convert.ToInt32(dr["scount"].ToString());
                    _objscheme.fcount = Convert.ToInt32(dr["fcount"].ToString());
                    _objscheme.pcount = Convert.ToInt32(dr["pcount"].ToString());
                    lst.Add(_objscheme);
                }
                CommanCls.informationLog("HeatmapOrclBAL", "GetRecordStatus", "Get the list Record Status", "Step 4 End");
                return lst;
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("HeatmapOrclBAL", "GetRecordStatus", ex);
                throw ex;
            }
        }


    }
}
