/*
 * A flat user record that holds identity, contact, location, role, status flags, session data and
 * OTP state together in one object.
 */
using System;

namespace LMSBankApi.Models
{
    /// <summary>
    /// Login result returned by LoginOrclBAL.GetLoginData / VerifyOTP and sent to the browser.
    /// </summary>
    public class Login
    {
        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Separate text fields hold the password and an encrypted form of it.
        /// </summary>
        public string Password { get; set; }
        public string encryptPassword { get; set; }
        public string Email { get; set; }
        public int EmployeeId { get; set; }
        public string Gender { get; set; }
        public string MobileNumber { get; set; }
        public string AltMobileNumber { get; set; }
        public string Address { get; set; }
        public string AlternateAddress { get; set; }
        public string Ulbname { get; set; }
        public int CountryId { get; set; }
        public int StateId { get; set; }
        public int CityId { get; set; }
        public int Pincode { get; set; }
        /// <summary>
        /// IsActive, Isdelete, UserStatus and isDormant are integers, not booleans, while IsGFBS
        /// and IsOTPEnabled are bool.
        /// </summary>
        public int IsActive { get; set; }
        public int UserType { get; set; }
        public string RoleName { get; set; }
        public int Isdelete { get; set; }
        public int UserStatus { get; set; }
        public int isDormant { get; set; }
        public bool IsGFBS { get; set; }
        public bool IsOTPEnabled { get; set; }
        /// <summary>
        /// The login dates are text, while OTPCreatedTime is a nullable DateTime.
        /// </summary>
        public string LastLoginDate { get; set; }
        public string Mobilelastlogin { get; set; }
        public string Sessionid { get; set; }
        public string MobileSessionId { get; set; }
        public string IsUserLoggedIn { get; set; }
        public int PassExpiry { get; set; }
        /// <summary>
        /// The OTP codes are integers, so a code with leading zeros such as 012345 is held as
        /// 12345.
        /// </summary>
        public int UserOTP { get; set; }
        public int MobileOTP { get; set; }
        /// <summary>
        /// Null when no OTP time has been set.
        /// </summary>
        public DateTime? OTPCreatedTime { get; set; }
        public bool HasResetPassword { get; set; }
        public string ErrorMsg { get; set; }
    }
}
