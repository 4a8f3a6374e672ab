/*
 * Data shapes for menus and the modules under them, including per-user add, edit, view and delete
 * rights on a module.
 */
using System.Collections.Generic;
using System.Web;

namespace LMSBankApi.Models
{
    /// <summary>
    /// One module of a menu for one user, with its four permission flags.
    /// </summary>
    public class MenuModule
    {
        public int moduleID { get; set; }
        public bool add { get; set; }
        public bool edit { get; set; }
        public bool view { get; set; }
        public bool Delete { get; set; }
        public int userId { get; set; }
        public int menuId { get; set; }
        public string moduleName { get; set; }
        public string menuName { get; set; }
        public string modulePath { get; set; }

    }

    /// <summary>
    /// A menu name with its modules; ErrorMsg carries a failure message in place of data.
    /// </summary>
    public class MenuMaster
    {
        public string menuName { get; set; }
        public string ErrorMsg { get; set; }
        public List<ModulesList> moduleList { get; set; }
    }

    public class ModulesList
    {
        public string moduleName { get; set; }
        public string modulePath { get; set; }
    }
}
