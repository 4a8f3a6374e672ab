/*
 * Loads a user's menu and module rows through the MenuModuleList stored procedure, either as the
 * raw table or grouped into dashboard menu items. Both methods AES-decrypt the user id first and
 * write numbered progress steps to the information log. GetMenuModuleListForDashboard groups rows
 * by menuId and takes each group's title from menuName, with a fixed icon name for six known
 * titles. It turns every row into a child link built from moduleName and modulePath.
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
    public class MenuModuleOrclBAL
    {
        /// <summary>
        /// Replaced with a new command on each call, so calls running at the same time on one
        /// instance share it.
        /// </summary>
        public OracleCommand cmd;
        /// <summary>
        /// Returns the cursor rows unchanged; a decrypted id that is not numeric throws in
        /// Convert.ToInt32 before the procedure runs.
        /// </summary>
        public DataTable GetMenuModuleList(string UserId)
        {
            try
            {
                CommanCls.informationLog("MenuModuleOrclBAL", "GetMenuModuleList", "Parameters Declare", "Step 2");
                clsEncr objEncr = new clsEncr();
                string _userId = objEncr.DecryptStringAES(UserId);
                DataTable dt = new DataTable();
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_userID", OracleDbType.Int32).Value = Convert.ToInt32(_userId);
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                CommanCls.informationLog("MenuModuleOrclBAL", "GetMenuModuleList", "SP MenuModuleList", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("MenuModuleList", cmd, "");
                CommanCls.informationLog("MenuModuleOrclBAL", "GetMenuModuleList", "Return Menu module List ", "Step 4");
                return dt;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public List<MenuItems> GetMenuModuleListForDashboard(string UserId)
        {
            List<MenuItems> menuItemsModel = new List<MenuItems>();
            try
            {
                CommanCls.informationLog("MenuModuleOrclBAL", "GetMenuModuleListForDashboard", "Decrypt string values", "Step 2");
                clsEncr objEncr = new clsEncr();
                string _userId = objEncr.DecryptStringAES(UserId);
                DataTable dt = new DataTable();
                cmd = new OracleCommand();
                // Here the decrypted string is bound directly to the Int32 parameter, leaving the
                // conversion to the Oracle provider.
                cmd.Parameters.Add("v_userID", OracleDbType.Int32).Value = _userId;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                CommanCls.informationLog("MenuModuleOrclBAL", "GetMenuModuleListForDashboard", "SP MenuModuleList", "Step 3");
                dt = ClsOracleDataBase.GetDataTable("MenuModuleList", cmd, "");

                DataView view = new DataView(dt);
                // ToTable(true, "menuId") keeps one row per distinct menuId, giving one MenuItems
                // per menu.
                DataTable distinctValues = view.ToTable(true, "menuId");


                foreach (DataRow rr in distinctValues.Rows)
                {
                    MenuItems menuItems = new MenuItems();
                    List<ChildrenMenu> ChildrenMenu = new List<ChildrenMenu>();
                    // Filters the full table by this id, for example "menuId = 3", so each menu
                    // collects all of its module rows as children; title and icon are set again
                    // for every row and keep the last row's values.
                    DataRow[] menuList = dt.Select("menuId = " + Convert.ToInt32(rr["menuId"]).ToString());

                    foreach (DataRow r in menuList)
                    {
                        menuItems.title = r["menuName"].ToString();
                        // Titles other than these six get no icon assigned here.
                        if (menuItems.title == "Account")
                        {
                            menuItems.icon = "home-outline";
                        }
                        if (menuItems.title == "Manage Master")
                        {
                            menuItems.icon = "settings-outline";
                        }
                        if (menuItems.title == "Sweep Management")
                        {
                            menuItems.icon = "keypad-outline";
                        }
                        if (menuItems.title == "Dashboard")
                        {
                            menuItems.icon = "pie-chart-outline";
                        }
                        if (menuItems.title == "Reports")
                        {
                            menuItems.icon = "browser-outline";
                        }
                        if (menuItems.title == "Payments")
                        {
                            menuItems.icon = "shopping-cart-outline";
                        }
                        ChildrenMenu c = new ChildrenMenu();
                        c.title = r["moduleName"].ToString();
                        c.link = r["modulePath"].ToString();
                        ChildrenMenu.Add(c);
                    }
                    menuItems.children = ChildrenMenu;
                    menuItemsModel.Add(menuItems);
                }

            }
            catch (Exception)
            {
                throw;
            }
            // Reached only when no exception was thrown; the list holds one entry per distinct
            // menuId.
            CommanCls.informationLog("MenuModuleOrclBAL", "GetMenuModuleListForDashboard", "Return the list menu items", "Step 4");
            return menuItemsModel;
        }
    }
}
