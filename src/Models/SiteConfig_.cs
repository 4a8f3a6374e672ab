/*
 * SiteConfig holds one site configuration record: sweep settings, a date window, a CBS integration
 * setting, and BOD and EOD execution types and times. SiteconfigurationCreatedUpdated holds audit
 * user ids, dates and a user name.
 */
using System;
using System.Web;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.Models
{
    public class SiteConfig
    {



        public Int32 SiteConfId { get; set; }


        public String SweepMethod { get; set; }

        public String SweepTransactionToCustomer { get; set; }


        /// <summary>
        /// Flags such as IsFinancialYear and CBSIntegration are strings, not bools, so nothing here
        /// limits them to two values.
        /// </summary>
        public String IsFinancialYear { get; set; }

        public String DateFrom { get; set; }

    
        public String DateTo { get; set; }

        public String CBSIntegration { get; set; }


        public String CreatedBy { get; set; }

        public String CreatedDate { get; set; }

        public String UpdatedBy { get; set; }

        public String UpdatedDate { get; set; }



        public String message { get; set; }

        public String   BODExecutionType { get; set; }

        public String EODExecutionType { get; set; }

         /// <summary>
         /// BODTime and EODTime are strings, and this class enforces no format on them.
         /// </summary>
         public String BODTime { get; set; }

        public  String  EODTime { get; set; }

}

    public class SiteconfigurationCreatedUpdated
    {
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
        public string UserName { get; set; }


    }
}
