/*
 * One SMS template record, identified by a template code. It carries creator and updater details,
 * the logged-in user's id, and a msg field for returning a status message.
 */
using System.Web;

namespace LMSBankApi.Models
{
    public class OTPTemplateModel
    {
        /// <summary>
        /// Ids here are strings, except LoggedInUser and CurrentId.
        /// </summary>
        public string Id { get; set; }
        public string SmsMessage { get; set; }
        public string TemplateCode { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string CreatedName { get; set; }
        public string DateCreated { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedDate { get; set; }
        public int LoggedInUser { get; set; }
        public string msg { get; set; }
        public string userId { get; set; }
        public int CurrentId { get; set; }
        public string UserName { get; set; }
    }
}
