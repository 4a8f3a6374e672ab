/*
 * SchemeHead bundles a head's limits, office order file details, review and audit fields, and a
 * list of HeadLimitConfig rows. Each HeadLimitConfig row carries both a SchemeHeadId and a
 * SchemeId. Both classes only store values.
 */
using System;
using System.Collections.Generic;
using System.Web;

using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.Models
{
    public class SchemeHead
    {
        public Int32 SchemeHeadId { get; set; }
        public String SchemeName { get; set; }
        public String SchemeCode { get; set; }
        public String SchemeSubHead { get; set; }
        public Int32 SchemeLimit { get; set; }
        public Int32 SubHeadLimit { get; set; }
        public Int32 OfficeOrderNo { get; set; }
        public string folderpath { get; set; }
        public String OfficeOrderFileName { get; set; }
        public String Remarks { get; set; }
        public String Description { get; set; }
        public Int32 SubHeadCompId { get; set; }
        public Int32 Reviewstatus { get; set; }

        public Int32 Isdelete { get; set; }

        public String CreatedBy { get; set; }
        public String CreatedDate { get; set; }
        public String Updatedby { get; set; }
        public String Updateddate { get; set; }

        public String msg { get; set; }




        /// <summary>
        /// A public field rather than a property, initialised to an empty list so rows can be added
        /// straight away; serializers that skip fields will neither read nor write it.
        /// </summary>
        public List<HeadLimitConfig> HeadLimitConfigarr = new List<HeadLimitConfig>();


        /// <summary>
        /// username and Username are two separate properties that differ only in letter case, and
        /// Updateddate and UpdatedDate are likewise distinct.
        /// </summary>
        public string username { get; set; }
        public string Status { get; set; }
        public string UserId { get; set; }
        public string Username { get; set; }
        public string RequestType { get; set; }
        public int SchemeHeadListCount { get; set; }
        public string ErrorMsg { get; set; }
        public string CreatedName { get; set; }
        public string UpdatedName { get; set; }

        public string UpdatedDate { get; set; }



        public string RoleNames { get; set; }
        public string RoleName { get; set; }






    }

    public class HeadLimitConfig
    {
        public Int32 HeadWiseLimitConfiguratonId { get; set; }
        public Int32 SchemeHeadId { get; set; }
        public Int32 SchemeId { get; set; }
        public String SchemeSubHead { get; set; }
        /// <summary>
        /// Isdelete is a String here but an Int32 on SchemeHead.
        /// </summary>
        public String Isdelete { get; set; }
        public string Status { get; set; }
    }
}
