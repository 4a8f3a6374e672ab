/*
 * Four plain lookup shapes with no behaviour: a state record, a district record keyed by string
 * codes, and two classes with the same Id/Name/Value shape for designations and grades.
 */
using System;
using System.Web;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.Models
{
    public class StateMaster
    {
        public string StateId { get; set; }
        public string StateName { get; set; }
        public int ICountry { get; set; }
        /// <summary>
        /// CreatedDate is not nullable, so when it is never set it holds DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public string StateCode { get; set; }
    }
    public class DistrictMaster
    {        
        public string DistrictLgdCodeId { get; set; }
        public string DistrictName { get; set; }
        public string DistrictLgdCode { get; set; }
        public string StateLgdCode { get; set; }

    }
    public class EmpDesignation {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }


    }
    public class EmpGrade {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

    }
}
