/*
 * Three value holders for schemes. SchemeMasterModel carries a scheme's amounts, status, customer
 * and account link data. ScehemeCreatedUpdated carries audit users and dates, and
 * SchemeMasterReport carries one report row. The amounts here are strings, so any arithmetic needs
 * parsing first.
 */
using System.Web;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.Models
{
    public class SchemeMasterModel
    {
        public int SchemeId { get; set; }
        public string SchemeName { get; set; }
        public string Amount { get; set; }
        public string BudgetAmount { get; set; }
        public string UtilizedAmount { get; set; }
        public string UnutilizedAmount { get; set; }
        public string TransferLimit { get; set; }
        public string SweepAmount { get; set; }
        /// <summary>
        /// Typed as object, so it can hold a DateTime, a string or any other value; readers must
        /// check the runtime type before using it.
        /// </summary>
        public object SchemestartDate { get; set; }
        public string Createdby { get; set; }
        public string Updatedby { get; set; }
        public string CorporationCode { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// Status is an int, and StatusTitle beside it is a separate string; nothing in this class
        /// keeps the two in step.
        /// </summary>
        public int Status { get; set; }
        public string StatusTitle { get; set; }
        public int CustomerId { get; set; }
        public string userid { get; set; }
        public int SchAccLinkId { get; set; }
        public int SchAccLinkStatus { get; set; }

        public string CreatedName { get; set; }
        public string UpdatedName { get; set; }
        public int reviewstatus { get; set; }

        public string CustomerName { get; set; }

        public bool IsSchemeDisabled { get; set; }

        public int sclinkCreatedBy { get; set; }

        public int sclinkUpdatedBy { get; set; }

        public int AccountId { get; set; }
        public string AccountName { get; set; }


        /// <summary>
        /// Explicitly set to null, which is also the default for a string property.
        /// </summary>
        public string  outputjson { get; set; } = null;



    }

    public class ScehemeCreatedUpdated
    {
        /// <summary>
        /// Audit users are int ids here, while SchemeMasterModel stores Createdby and Updatedby as
        /// strings.
        /// </summary>
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
        public string UserName { get; set; }


    }

    public class SchemeMasterReport
    {

        public string SchemeName { get; set; }
        public string SubSchemeName { get; set; }
        public string SchemeLimit { get; set; }
        public string SchemeCode { get; set; }

        public string CreatedOn { get; set; }

        public string ModifiedOn { get; set; }

        public string UtilizedAmount { get; set; }

        /// <summary>
        /// NoOfSubscheme is the only numeric member of SchemeMasterReport; CreatedOn and
        /// CreatedDate, and ModifiedOn and ModifiedDate, are separate strings.
        /// </summary>
        public int  NoOfSubscheme  { get; set; }
        public string CreatedDate { get; set; }
        public string ModifiedDate { get; set; }

    }
}
