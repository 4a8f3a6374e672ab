/*
 * Manages schemes and the links between schemes and accounts. Each method fills a shared
 * SqlCommand, calls a stored procedure through clsDatabase, and either maps the returned tables
 * into models or reads the procedure's output parameters. InsertUpdateSchemeAccountLinkMaster
 * serialises the relation list with GetXmlPath, saves it, and then reloads the saved link through
 * GetSchemeAcccountMasterLink. Every exception is rethrown.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace LMSBankApi.Services
{
    public class SchemeMasterBAL
    {
        /// <summary>
        /// Reassigned at the start of every method. A method that calls another
        /// (InsertUpdateSchemeAccountLinkMaster calling GetSchemeAcccountMasterLink) loses its own
        /// command at that point.
        /// </summary>
        SqlCommand cmd;


        public List<SchemeMasterModel> GetSchemMasterList(int UserId)
        {
            
            try
            {
                List<SchemeMasterModel> schemeMasters = new List<SchemeMasterModel>();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@UserId", UserId);
                DataTable dt = clsDatabase.GetDataTable("UDPSchemeMaster", cmd, "tblSchemeMaster");
                if (dt.Rows.Count > 0)
                {
                    schemeMasters = (from DataRow dr in dt.Rows
                                     select new SchemeMasterModel()
                                     {
                                         // The Int32 fields (SchemeId, Status, CustomerId) go
                                         // through ToString first. A NULL column becomes "", which
                                         // makes Convert.ToInt32 throw FormatException and fails
                                         // the whole list.
                                         SchemeId = Convert.ToInt32(dr["smSchemeId"].ToString()),
                                         SchemeName = dr["smSchemeName"].ToString(),
                                         BudgetAmount = dr["smBudgetAmount"].ToString(),
                                         UtilizedAmount = dr["smUtilizedAmount"].ToString(),
                                         UnutilizedAmount = dr["smUnutilizedAmount"].ToString(),
                                         TransferLimit = dr["smTransferLimit"].ToString(),
                                         SweepAmount = dr["smSweepAmount"].ToString(),
                                         SchemestartDate = dr["smSchemeStartDate"].ToString(),
                                         CorporationCode = dr["CorporationCode"].ToString(),
                                         Createdby = dr["FirstName"].ToString(),
                                         CreatedDate = dr["smCreatedDate"].ToString(),
                                         Updatedby = dr["smUpdateBy"].ToString(),
                                         UpdatedDate = dr["smUpdateDate"].ToString(),
                                         Status = Convert.ToInt32(dr["Status"].ToString()),
                                         StatusTitle = dr["StatusTitle"].ToString(),
                                         CustomerId  = Convert.ToInt32(dr["CustomerId"].ToString()),

                                     }).ToList();
                }
                return schemeMasters;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public List<SchemeMasterModel> GetSchemMasterListByid(int schid)
        {

            try
            {
                List<SchemeMasterModel> schemeMasters = new List<SchemeMasterModel>();
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@smSchemeId", schid);
                DataTable dt = clsDatabase.GetDataTable("UDPSchemeMaster", cmd, "tblSchemeMaster");
                if (dt.Rows.Count > 0)
                {
                    schemeMasters = (from DataRow dr in dt.Rows
                                     select new SchemeMasterModel()
                                     {
                                         SchemeId = Convert.ToInt32(dr["smSchemeId"].ToString()),
                                         SchemeName = dr["smSchemeName"].ToString(),
                                         BudgetAmount = dr["smBudgetAmount"].ToString(),
                                         UtilizedAmount = dr["smUtilizedAmount"].ToString(),
                                         UnutilizedAmount = dr["smUnutilizedAmount"].ToString(),
                                         TransferLimit = dr["smTransferLimit"].ToString(),
                                         SweepAmount = dr["smSweepAmount"].ToString(),
                                         SchemestartDate = dr["smSchemeStartDate"].ToString(),
                                         CorporationCode = dr["CorporationCode"].ToString(),
                                         Createdby = dr["smCreatedBy"].ToString(),
                                         CreatedDate = dr["smCreatedDate"].ToString(),
                                         Updatedby = dr["smUpdateBy"].ToString(),
                                         UpdatedDate = dr["smUpdateDate"].ToString(),
                                         Status = Convert.ToInt32(dr["Status"].ToString()),
                                         StatusTitle = dr["StatusTitle"].ToString(),
                                         CustomerId = Convert.ToInt32(dr["CustomerId"].ToString()),
                                         SchAccLinkId = Convert.ToInt32(dr["schAccLinkId"].ToString()==""?"0": dr["schAccLinkId"].ToString()),

                                     }).ToList();
                }
                return schemeMasters;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Sends SchemeId along with the other fields. The same input object is changed and
        /// returned, with its SchemeId and msg replaced by the procedure's output values.
        /// </summary>
        public SchemeMasterModel AddEditScheme(SchemeMasterModel scheme)
        {
            try
            {
                String clBlockID = string.Empty;
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@smSchemeId", scheme.SchemeId);
                cmd.Parameters.AddWithValue("@smSchemeName", scheme.SchemeName);
                cmd.Parameters.AddWithValue("@smBudgetAmount", scheme.BudgetAmount);
                cmd.Parameters.AddWithValue("@smUtilizedAmount", scheme.UtilizedAmount);
                cmd.Parameters.AddWithValue("@smUnutilizedAmount", scheme.UnutilizedAmount);
                cmd.Parameters.AddWithValue("@smTransferLimit", scheme.TransferLimit);
                cmd.Parameters.AddWithValue("@smSweepAmount", scheme.SweepAmount);
                cmd.Parameters.AddWithValue("@smSchemeStartDate", scheme.SchemestartDate);
                cmd.Parameters.AddWithValue("@CustomerId", scheme.CustomerId);
                cmd.Parameters.AddWithValue("@smCreatedBy", scheme.Createdby);
                cmd.Parameters.AddWithValue("@smUpdateBy", scheme.Updatedby);
                cmd.Parameters.AddWithValue("@Status", scheme.Status);
                // @Message is declared VarChar(100). A longer message from the procedure cannot be
                // returned in full through this parameter.
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;
                cmd.Parameters.AddWithValue("@CurrentId", SqlDbType.Int);
                cmd.Parameters["@CurrentId"].Direction = ParameterDirection.Output;
                clsDatabase.GetDataSet("UDPAddUpdateScheme", cmd);
                // Both output values are read only after GetDataSet has run the procedure.
                // SchemeId is overwritten with @CurrentId whether the call inserted or updated.
                scheme.SchemeId = Convert.ToInt32(cmd.Parameters["@CurrentId"].Value);
                scheme.msg = Convert.ToString(cmd.Parameters["@Message"].Value);

                return scheme;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns a fixed confirmation text whenever the procedure call finishes without throwing.
        /// The text does not depend on whether a row matched the id.
        /// </summary>
        public String DeleteSchemeById(int id)
        {
            try
            {

                String clBlockID = string.Empty;
                cmd = new SqlCommand();

                cmd.Parameters.AddWithValue("@smSchemeId", id);
                clsDatabase.GetDataSet("UDPDeleteSchemeById", cmd);
                clBlockID = "Scheme Deleted Successfully";

                return clBlockID;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds a list of up to two entries from a result set that must have at least two tables.
        /// Table 0's first row gives the creator with CreatedDate, and table 1's first row gives
        /// the updater with UpdatedDate.
        /// </summary>
        public List<ScehemeCreatedUpdated> GetCreatedNUpatedDateOfSchemeMaster(int SchemeID)
        {
            DataSet dtdetail;
            List<ScehemeCreatedUpdated> _ScehemeCreatedUpdated = new List<ScehemeCreatedUpdated>();
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@smSchemeId", SchemeID);
                dtdetail = clsDatabase.GetDataSet("GetCreatedNUpatedDateOfSchemeMaster", cmd);
                // Each table is checked on its own. If only table 1 has a row, the list holds a
                // single entry, and that entry is the updater, not the creator.
                if (dtdetail.Tables[0].Rows.Count > 0)
                {
                    
                    _ScehemeCreatedUpdated.Add(new ScehemeCreatedUpdated()
                    {
                        UserName = dtdetail.Tables[0].Rows[0]["FirstName"].ToString()+" "+ dtdetail.Tables[0].Rows[0]["LastName"].ToString(),
                        CreatedDate=dtdetail.Tables[0].Rows[0]["smCreatedDate"].ToString(),
                    });
                }
                if (dtdetail.Tables[1].Rows.Count > 0)
                {

                    _ScehemeCreatedUpdated.Add(new ScehemeCreatedUpdated()
                    {
                        UserName = dtdetail.Tables[1].Rows[0]["FirstName"].ToString() + " " + dtdetail.Tables[1].Rows[0]["LastName"].ToString(),
                        UpdatedDate = dtdetail.Tables[1].Rows[0]["smUpdateDate"].ToString(),
                    });
                }

                return _ScehemeCreatedUpdated;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saves the link header and its relation rows in one procedure call. The relations travel
        /// as XML built by GetXmlPath.
        /// </summary>
        public schemeAccoutnLinkClass InsertUpdateSchemeAccountLinkMaster(schemeAccoutnLinkClass schemeAccountData)
        {
            try
            {
                int SchAcLinkId = 0;
                String msg = string.Empty;

                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@schAcclinkId", schemeAccountData.SchemeAccountLink.SchemeAclinkId);             
                cmd.Parameters.AddWithValue("@CustomerId", schemeAccountData.SchemeAccountLink.CustomerId);
                cmd.Parameters.AddWithValue("@OutputJson", schemeAccountData.SchemeAccountLink.OutputJson);
                // The status string is parsed to Int32 here. A null string becomes 0, and
                // non-numeric text throws FormatException before the procedure runs.
                cmd.Parameters.AddWithValue("@schAccLinkStatus", Convert.ToInt32(schemeAccountData.SchemeAccountLink.SchemeAccountstatus));
                cmd.Parameters.AddWithValue("@XMLData", GetXmlPath(schemeAccountData.SchemeAccountLinkRelationDetails));
                cmd.Parameters.AddWithValue("@UserId", schemeAccountData.SchemeAccountLink.UserId);
                cmd.Parameters.AddWithValue("@SchemeId", schemeAccountData.SchemeAccountLink.SchemeId);
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;
                cmd.Parameters.AddWithValue("@SchemeAccountLinkID", SqlDbType.Int);
                cmd.Parameters["@SchemeAccountLinkID"].Direction = ParameterDirection.Output;
                clsDatabase.GetDataSet("UDPInsertUpdateSchemeAccountLinkMaster", cmd);
                // Both outputs must be read before GetSchemeAcccountMasterLink is called, because
                // that call replaces the shared cmd field and these parameters would no longer be
                // reachable.
                msg = Convert.ToString(cmd.Parameters["@Message"].Value);
                SchAcLinkId = Convert.ToInt32(cmd.Parameters["@SchemeAccountLinkID"].Value);
                schemeAccoutnLinkClass schemeAccoutnLinkClassmod = new schemeAccoutnLinkClass();
                // Reloads the link by the id the procedure returned, so the caller receives stored
                // values, not the submitted ones. The procedure's message is then attached to the
                // reloaded object.
                schemeAccoutnLinkClassmod = GetSchemeAcccountMasterLink(SchAcLinkId);
                schemeAccoutnLinkClassmod.msg = msg;
                return schemeAccoutnLinkClassmod;

            }
            catch (Exception ex)
            {

                throw ex;
            }
        }


        /// <summary>
        /// Wraps each relation in a SchemeAccountLinkRelation element inside a rows root. Values
        /// are added with ToString and no escaping. For example, AccountId 5, ParentId 0, BlockId 3
        /// and relation id 0 give &lt;rows&gt;&lt;SchemeAccountLinkRelation&gt;
        /// &lt;AccountId&gt;5&lt;/AccountId&gt;&lt;ParentId&gt;0&lt;/ParentId&gt;&lt;BlockId&gt;3&lt;/BlockId&gt;&lt;scAcLinkRelationId&gt;0&lt;/scAcLinkRelationId&gt;&lt;/SchemeAccountLinkRelation&gt;&lt;/rows&gt;.
        /// </summary>
        public String GetXmlPath(List<SchemeAccountRelation> scAccList)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<rows>");

                // An empty list yields just <rows></rows>. A null list throws when enumerated.
                foreach (SchemeAccountRelation ba in scAccList)
                {
                    sb.Append("<SchemeAccountLinkRelation> <AccountId>" + ba.AccountId.ToString() + "</AccountId><ParentId>" + ba.ParentId.ToString() + "</ParentId><BlockId>" + ba.BlockId.ToString() + "</BlockId><scAcLinkRelationId>" + ba.scAcLinkRelationId.ToString() + "</scAcLinkRelationId></SchemeAccountLinkRelation>");
                }
                sb.Append("</rows>");
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Expects the procedure to return two tables: the link header in table 0 and its account
        /// relations in table 1. Either table may be empty, and the result then keeps its default
        /// header or empty relation list.
        /// </summary>
        public schemeAccoutnLinkClass GetSchemeAcccountMasterLink(int SchAcLinkId)
        {
            try
            {
                DataSet dtset;

                schemeAccoutnLinkClass scAccDetail = new schemeAccoutnLinkClass();
                scAccDetail.SchemeAccountLink = new SchemeAccountLinkMaster();
                scAccDetail.SchemeAccountLinkRelationDetails = new List<SchemeAccountRelation>();

                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@schAclinkID", SchAcLinkId);
                dtset = clsDatabase.GetDataSet("GetSchemeAccountMasterLink", cmd);


                // Tables[1] is read without a count check, so a result with fewer than two tables
                // throws here.
                DataTable dt = dtset.Tables[0];
                DataTable dtrelation = dtset.Tables[1];
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];

                    // Only the first header row is used. Any further rows are ignored.
                    scAccDetail.SchemeAccountLink.SchemeAclinkId = Convert.ToInt32(dr["schAccLinkId"].ToString());
                    scAccDetail.SchemeAccountLink.CustomerId = Convert.ToInt32(dr["CustomerId"].ToString());
                    scAccDetail.SchemeAccountLink.OutputJson = dr["OutputJson"].ToString();
                    scAccDetail.SchemeAccountLink.SchemeAccountstatus = dr["schAccLinkStatus"].ToString();
                }

                if (dtrelation.Rows.Count > 0)
                {
                    scAccDetail.SchemeAccountLinkRelationDetails = (from DataRow dr in dtrelation.Rows
                                                                    select new SchemeAccountRelation()
                                                                    {
                                                                        scAcLinkRelationId = Convert.ToInt32(dr["scAcLinkRelationId"].ToString()),
                                                                        scAclinkId = Convert.ToInt32(dr["SchAccLinkId"].ToString()),
                                                                        AccountId = Convert.ToInt32(dr["AccountId"].ToString()),
                                                                        ParentId = Convert.ToInt32(dr["ParentId"].ToString()),
                                                                        AccountNumber = dr["AccountNumber"].ToString(),
                                                                        CurrentBalance = Convert.ToDouble(dr["CurrentBalance"].ToString()),

                                                                    }).ToList();
                }

                return scAccDetail;

            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        public String InsertUpdateSchemeAccountProperties(SchemeAccountLinkProperty schemeAccountProperties)
        {
            try
            {
                String msg = string.Empty;
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@scAcPropertyId", schemeAccountProperties.SchemeAccountPropertyId);
                cmd.Parameters.AddWithValue("@scAcLinkRelationId", schemeAccountProperties.SchemeAccountLinkRelationId);
                cmd.Parameters.AddWithValue("@BudgetedFund", schemeAccountProperties.BudgetedFund);
                cmd.Parameters.AddWithValue("@UtilizedFund", schemeAccountProperties.UtilizedFund);
                cmd.Parameters.AddWithValue("@UnUtilizedFund", schemeAccountProperties.UnUtilizedFund);
                cmd.Parameters.AddWithValue("@TransferLimit", schemeAccountProperties.TransferLimit);
                cmd.Parameters.Add("@Message", SqlDbType.VarChar, 100);
                cmd.Parameters["@Message"].Direction = ParameterDirection.Output;
                clsDatabase.GetDataSet("UDPInsertUpdateSchemeAccountProperties", cmd);
                msg = Convert.ToString(cmd.Parameters["@Message"].Value);
                return msg;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Maps each property row for the customer. The funds are parsed as Double and
        /// TransferLimit as Int32, so a TransferLimit such as "10.5" throws FormatException. With
        /// no rows, the result is an empty list.
        /// </summary>
        public List<SchemeAccountLinkProperty> GetSchemeAccountProperties(int customerId)
        {
            DataTable dt;
            List<SchemeAccountLinkProperty> schemeRelationProp = new List<SchemeAccountLinkProperty>();
            {
                try
                {
                    cmd = new SqlCommand();
                    cmd.Parameters.AddWithValue("@CustomerId", customerId);
                    dt = clsDatabase.GetDataTable("UDPGetSchemeAccountProperties", cmd, "SchemeAccountProperties");

                    if (dt.Rows.Count > 0)
                    {
                        schemeRelationProp = (from DataRow dr in dt.Rows
                                              select new SchemeAccountLinkProperty()
                                              {
                                                  SchemeAccountPropertyId = Convert.ToInt32(dr["scAcPropertyId"].ToString()),
                                                  SchemeAccountLinkRelationId = Convert.ToInt32(dr["scAcLinkRelationId"].ToString()),
                                                  BudgetedFund = Convert.ToDouble(dr["BudgetedFund"].ToString()),
                                                  UtilizedFund = Convert.ToDouble(dr["UtilizedFund"].ToString()),
                                                  UnUtilizedFund = Convert.ToDouble(dr["UnUtilizedFund"].ToString()),
                                                  TransferLimit = Convert.ToInt32(dr["TransferLimit"].ToString()),
                                              }).ToList();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            return schemeRelationProp;
        }

    }
}
