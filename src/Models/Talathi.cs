/*
 * Plain record with contact, credentials, city, URL code, status and review fields, and audit
 * data.
 */
using System;

namespace LMSBankApi.Models
{
    /// <summary>
    /// Talathi master record.
    /// </summary>
    public class Talathi
    {
        /// <summary>
        /// Talathiid is text, and so is Isdelete, which Login stores as an integer.
        /// </summary>
        public string Talathiid { get; set; }
        public string Name { get; set; }
        public string MobileNumber { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string City { get; set; }
        public string UrlCode { get; set; }
        public string TalathiStatus { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Reviewstatus is an integer, while TalathiStatus and Status are text.
        /// </summary>
        public int Reviewstatus { get; set; }
        public string Isdelete { get; set; }
        public string RequestType { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string Updateddate { get; set; }
        public string Username { get; set; }
        public int TalathiListCount { get; set; }
        public string msg { get; set; }
    }
}
