/*
 * Reads and writes workflow stage configuration through Oracle stored procedures. Each method
 * replaces the shared cmd field with a new OracleCommand, adds its input values and an output ref
 * cursor named v_cursor, runs one named procedure through ClsOracleDataBase, and maps the returned
 * rows into models. Ids cross this boundary in AES-encrypted form: incoming user and customer ids
 * are decrypted, and outgoing role and customer keys are encrypted. Saving turns the stage list
 * into one XML string with GetXmlPath, and reading parses that stored parameter text back into
 * roleName.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Oracle.ManagedDataAccess.Client;
using Newtonsoft.Json;
using System.Text;
using LMSBankApi.Models;
using Newtonsoft.Json.Linq;
using LMSBankApi.DAL;

namespace LMSBankApi.Services
{
    public class WorkFlowConfigOrclBAL
    {
        /// <summary>
        /// A single command field that every public method overwrites at its start, so each call
        /// builds its parameters from scratch.
        /// </summary>
        private OracleCommand cmd;
        /// <summary>
        /// Only SendWorkflowConfig uses this instance field; the other methods create their own
        /// local clsEncr.
        /// </summary>
        clsEncr encryptDecrypt = new clsEncr();
        /// <summary>
        /// Runs MenuModuleListForWorkFlow, which takes only the output cursor, and turns each row
        /// into a MenuModule with an integer id and a name. No rows gives an empty list.
        /// </summary>
        public List<MenuModule> GetMenuModuleListForWorkFlow()
        {
            List<MenuModule> menuModuleList = new List<MenuModule>();
            try
            {
                CommanCls.informationLog("WorkFlowConfigOrclBAL", "GetMenuModuleListForWorkFlow", "Function start for get WorkFlow", "Step 2");
                clsEncr encryptDecrypt = new clsEncr();
                DataTable dt = new DataTable();
                cmd = new OracleCommand();
                // The procedure returns its rows through this output ref cursor, and GetDataTable
                // reads them into dt.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkFlowConfigOrclBAL", "GetMenuModuleListForWorkFlow", "SP MenuModuleListForWorkFlow Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("MenuModuleListForWorkFlow", cmd);
                foreach (DataRow MenuModulesDataRow in dt.Rows)
                {
                    MenuModule inserteMenuModuleobj = new MenuModule();

                    // A null MODULEID becomes "" through ToString, so Convert.ToInt32 throws a
                    // FormatException, which the catch below logs and rethrows.
                    inserteMenuModuleobj.moduleID = Convert.ToInt32(MenuModulesDataRow["MODULEID"].ToString());
                    inserteMenuModuleobj.moduleName = MenuModulesDataRow["MODULENAME"].ToString();
                    menuModuleList.Add(inserteMenuModuleobj);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WorkFlowConfigOrclBAL", "GetMenuModuleListForWorkFlow", ex);
                // The bare throw rethrows after logging and keeps the original stack trace.
                throw;
            }
            CommanCls.informationLog("WorkFlowConfigOrclBAL", "GetMenuModuleListForWorkFlow", "Function End for get WorkFlow", "Step 4 End");
            return menuModuleList;
        }

        /// <summary>
        /// Decrypts the encrypted customer id and passes it to RolesForWorkFlow. Each role id is
        /// AES-encrypted again before it is returned, so callers only ever handle encrypted role
        /// ids.
        /// </summary>
        public List<RoleModel> GetRolesForWorkFlow(string customerId)
        {

            DataTable dt;
            clsEncr encryptDecrypt = new clsEncr();
            // This runs before the try, so a decryption or number-format failure propagates
            // without reaching the catch.
            Int32 CustomerId = Convert.ToInt32(encryptDecrypt.DecryptStringAES(customerId));

            List<RoleModel> roleList = new List<RoleModel>();
            try
            {
                CommanCls.informationLog("WorkFlowConfigOrclBAL", "GetRolesForWorkFlow", "Function Start to get Roles for WorkFlow", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_customerid", OracleDbType.Int32).Value = CustomerId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkFlowConfigOrclBAL", "GetRolesForWorkFlow", "SP RolesForWorkFlow Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("RolesForWorkFlow", cmd);
                foreach (DataRow dtOrclRow in dt.Rows)
                {
                    RoleModel roleObj = new RoleModel();
                    // An empty roleId stays empty instead of being encrypted.
                    roleObj.roleID = dtOrclRow["roleId"].ToString() == "" ? "" : encryptDecrypt.EncryptStringAES(dtOrclRow["roleId"].ToString());
                    roleObj.roleName = dtOrclRow["roleName"].ToString();
                    roleList.Add(roleObj);
                }
            }
            catch (Exception ex)
            {
                // Rethrows without logging.
                throw ex;
            }
            CommanCls.informationLog("WorkFlowConfigOrclBAL", "GetRolesForWorkFlow", "Function End to get Roles for WorkFlow", "Step 4 End");
            return roleList;
        }


        /// <summary>
        /// Saves a whole set of stages in one procedure call. The list becomes XML through
        /// GetXmlPath, and the method returns the first cell of the first result table as the
        /// status string.
        /// </summary>
        public string SendWorkflowConfig(List<WORKFLOWCONFIG> workflowArr)
        {
            string result = "";
            // Only the first element's user id is used, so the list must not be empty. An empty
            // list throws here, before the try.
            string UserId = encryptDecrypt.DecryptStringAES(workflowArr[0].enLoginUserId);
            try
            {
                CommanCls.informationLog("WorkFlowConfigOrclBAL", "SendWorkflowConfig", "Function Start to send WorkFlow config", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // The entire stage list travels as a single Varchar2 XML string.
                cmd.Parameters.Add("p_XMLData", OracleDbType.Varchar2).Value = GetXmlPath(workflowArr);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkFlowConfigOrclBAL", "SendWorkflowConfig", "SP SendWorkflowConfig Exe", "Step 3");
                DataSet dt = ClsOracleDataBase.GetDataSet("SendWorkflowConfig", cmd);
                // If the procedure returns no rows, Rows[0] throws an IndexOutOfRangeException,
                // which the catch rethrows.
                result = dt.Tables[0].Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("WorkFlowConfigOrclBAL", "SendWorkflowConfig", "Function End to send WorkFlow config", "Step 4 End");
            return result;
        }

        /// <summary>
        /// Wraps each stage in a WORKFLOWCONFIG element inside one rows element. An empty list
        /// yields "&lt;rows&gt;&lt;/rows&gt;". Numeric fields go in as they are. Text fields pass
        /// through SecurityElement.Escape so that characters such as &amp; and &lt; stay valid XML,
        /// and a null text field becomes an empty element.
        /// </summary>
        public string GetXmlPath(List<WORKFLOWCONFIG> accWORKFLOWCONFIG)
        {

            StringBuilder sb = new StringBuilder();

            try
            {
                sb.Append("<rows>");
                foreach (WORKFLOWCONFIG WORKFLOWCONFIG in accWORKFLOWCONFIG)
                {

                    // Example: ["Maker","Checker"] becomes "Maker,Checker". A null
                    // workflowParamaters makes string.Join throw an ArgumentNullException, which
                    // is logged and rethrown.
                    var workflowParametersList = string.Join(",", WORKFLOWCONFIG.workflowParamaters);

                    // Example: a stage name "A&B" is written as
                    // <workFlowStageName>A&amp;B</workFlowStageName>. The parameters are wrapped
                    // as [roleName:Maker,Checker], the same format GetWorkflowConfig later strips
                    // back off.
                    sb.Append("<WORKFLOWCONFIG> " +
                    "<workFlowModuleId>" + WORKFLOWCONFIG.workFlowModuleId + "</workFlowModuleId>" +
                    "<workFlowRoleId>" + WORKFLOWCONFIG.workFlowRoleId + "</workFlowRoleId>" +
                    "<workFlowStageName>" + System.Security.SecurityElement.Escape(WORKFLOWCONFIG.workFlowStageName) + "</workFlowStageName>" +
                    "<workFlowStageNumber>" + WORKFLOWCONFIG.workFlowStageNumber + "</workFlowStageNumber>" +
                    "<approveButtonName>" + System.Security.SecurityElement.Escape(WORKFLOWCONFIG.approveButtonName) + "</approveButtonName>" +
                    "<rejectButtonName>" + System.Security.SecurityElement.Escape(WORKFLOWCONFIG.rejectButtonName) + "</rejectButtonName>" +
                    "<stageNumberAfterRejection>" + WORKFLOWCONFIG.stageNumberAfterRejection + "</stageNumberAfterRejection>" +
                    "<customerId>" + WORKFLOWCONFIG.customerId + "</customerId>" +
                    "<workflowParamaters>[roleName:" + System.Security.SecurityElement.Escape(workflowParametersList) + "]</workflowParamaters>" +
                    "</WORKFLOWCONFIG>");
                }

                sb.Append("</rows>");
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WorkFlowConfigOrclBAL", "GetXmlPath", ex);
                throw ex;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Runs GetWorkflowConfig for a user, module and customer, and maps each row into a
        /// WORKFLOWCONFIG. The stored parameter text is reduced to a plain role list in roleName.
        /// workflowParamaters, workFlowRoleId and customerId are left at their defaults.
        /// </summary>
        public List<WORKFLOWCONFIG> GetWorkflowConfig(WORKFLOWCONFIG objidWORKFLOWCONFIG)
        {
            DataTable dt;
            clsEncr encryptDecrypt = new clsEncr();
            // Decrypted outside the try, so failures here are not logged by this method.
            string UserId = encryptDecrypt.DecryptStringAES(objidWORKFLOWCONFIG.enLoginUserId);

            List<WORKFLOWCONFIG> AccInsertedBankAdviceList = new List<WORKFLOWCONFIG>();
            try
            {
                CommanCls.informationLog("WorkFlowConfigOrclBAL", "GetWorkflowConfig", "Function start to get Work flow config", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_userId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // The integer module id and customer id are bound as Varchar2 parameters.
                cmd.Parameters.Add("p_workFlowModuleId", OracleDbType.Varchar2).Value = objidWORKFLOWCONFIG.workFlowModuleId;
                cmd.Parameters.Add("p_customerId", OracleDbType.Varchar2).Value = objidWORKFLOWCONFIG.customerId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkFlowConfigOrclBAL", "GetWorkflowConfig", "SP GetWorkflowConfig Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetWorkflowConfig", cmd);
                foreach (DataRow dtOrclRow in dt.Rows)
                {
                    WORKFLOWCONFIG inserteWORKFLOWCONFIGobj = new WORKFLOWCONFIG();

                    // A null value in any of these integer columns becomes "", and Convert.ToInt32
                    // throws on it.
                    inserteWORKFLOWCONFIGobj.workFlowConfigId = Convert.ToInt32(dtOrclRow["WORKFLOWCONFIGID"].ToString());
                    inserteWORKFLOWCONFIGobj.workFlowModuleId = Convert.ToInt32(dtOrclRow["WORKFLOWMODULEID"].ToString());
                    inserteWORKFLOWCONFIGobj.workFlowStageName = dtOrclRow["WORKFLOWSTAGENAME"].ToString();
                    inserteWORKFLOWCONFIGobj.workFlowStageNumber = Convert.ToInt32(dtOrclRow["WORKFLOWSTAGENUMBER"].ToString());
                    inserteWORKFLOWCONFIGobj.approveButtonName = dtOrclRow["APPROVEBUTTONNAME"].ToString();
                    inserteWORKFLOWCONFIGobj.rejectButtonName = dtOrclRow["REJECTBUTTONNAME"].ToString();
                    inserteWORKFLOWCONFIGobj.stageNumberAfterRejection = Convert.ToInt32(dtOrclRow["STAGENUMBERAFTERREJECTION"].ToString());
                    inserteWORKFLOWCONFIGobj.moduleName = dtOrclRow["MODULENAME"].ToString();
                    // This temporarily holds the raw stored text; the next steps overwrite it with
                    // the parsed form.
                    inserteWORKFLOWCONFIGobj.roleName = dtOrclRow["WORKFLOWPARAMATERS"].ToString();
                    inserteWORKFLOWCONFIGobj.customerName = dtOrclRow["CUSTOMERNAME"].ToString();
                    // Splits on ':' and keeps only the second piece, minus any ']'. Example:
                    // "[roleName:Maker,Checker]" gives "Maker,Checker", and "[roleName:A:B]" gives
                    // "A". Text with no colon makes index 1 throw, which the catch logs and
                    // rethrows.
                    inserteWORKFLOWCONFIGobj.roleName = inserteWORKFLOWCONFIGobj.roleName.Split(':')[1].Replace("]", "");
                    AccInsertedBankAdviceList.Add(inserteWORKFLOWCONFIGobj);
                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors("WorkFlowConfigOrclBAL", "GetWorkflowConfig", ex);
                throw ex;
            }
            CommanCls.informationLog("WorkFlowConfigOrclBAL", "GetWorkflowConfig", "Function End to get Work flow config", "Step 4 End");
            return AccInsertedBankAdviceList;
        }

        /// <summary>
        /// Deletes one stage by its id through RemoveWorkflowConfig and returns the first cell of
        /// the first result table as the status string.
        /// </summary>
        public string RemoveWorkflowConfig(WORKFLOWCONFIG workFlowConfig)
        {
            string result = "";
            try
            {
                CommanCls.informationLog("WorkFlowConfigOrclBAL", "RemoveWorkflowConfig", "Function start to remove workflow config", "Step 2");
                cmd = new OracleCommand();
                // A null argument sends 0 as the id instead of failing here.
                cmd.Parameters.Add("p_workFlowConfigId", OracleDbType.Int32).Value = workFlowConfig == null ? 0 : Convert.ToInt32(workFlowConfig.workFlowConfigId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("WorkFlowConfigOrclBAL", "RemoveWorkflowConfig", "SP RemoveWorkflowConfig Exe", "Step 3");
                DataSet dt = ClsOracleDataBase.GetDataSet("RemoveWorkflowConfig", cmd);
                // An empty result throws an IndexOutOfRangeException, which the catch rethrows.
                result = dt.Tables[0].Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            CommanCls.informationLog("WorkFlowConfigOrclBAL", "RemoveWorkflowConfig", "Function End to remove workflow config", "Step 4 End");
            return result;
        }


        /// <summary>
        /// Decrypts the user id, lists the customers the procedure returns for that user, and
        /// encrypts each customer key before returning it.
        /// </summary>
        public List<CustomerModel> GetCustomerListForWorkFlow(string UserId)
        {
            DataTable dt;
            clsEncr encryptDecrypt = new clsEncr();
            UserId = encryptDecrypt.DecryptStringAES(UserId);

            List<CustomerModel> customerList = new List<CustomerModel>();
            try
            {
                CommanCls.informationLog("WorkFlowConfigOrclBAL", "GetCustomerListForWorkFlow", "Function Start to get Customer list for workflow", "Step 2");
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The cursor is added before v_UserId here, the reverse of the order used in the
                // other methods. Unless the command binds by name, this order must match the
                // procedure's parameter order.
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                CommanCls.informationLog("WorkFlowConfigOrclBAL", "GetCustomerListForWorkFlow", "SP GetCustomerListForWorkFlow Exe", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("GetCustomerListForWorkFlow", cmd);
                foreach (DataRow dtOrclRow in dt.Rows)
                {
                    CustomerModel customerObj = new CustomerModel();
                    // Unlike role ids in GetRolesForWorkFlow, there is no empty-value check here,
                    // so every CUSTPKID is encrypted.
                    customerObj.CustPkId = encryptDecrypt.EncryptStringAES(dtOrclRow["CUSTPKID"].ToString());
                    customerObj.CustomerName = dtOrclRow["CUSTOMERNAME"].ToString();
                    customerList.Add(customerObj);
                }
            }
            catch (Exception ex)
            {
                // Rethrows without logging.
                throw ex;
            }
            CommanCls.informationLog("WorkFlowConfigOrclBAL", "GetCustomerListForWorkFlow", "Function End to get Customer list for workflow", "Step 4 End");
            return customerList;
        }
    }
}
