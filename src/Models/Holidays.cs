/*
 * Defines three holiday shapes. Holidays is the full record, with location ids, bank and branch,
 * single-date and date-range fields, and audit and review data. UploadHoliday is one imported row
 * with location given by name. HolidayCreatedUpdated holds the creating or updating user with text
 * dates.
 */
using System;

namespace LMSBankApi.Models
{
    /// <summary>
    /// Holiday master record.
    /// </summary>
    public class Holidays
    {
        public int HolidayId { get; set; }
        public int CountryId { get; set; }
        public int StateId { get; set; }
        public int CityId { get; set; }
        public string CorrespondentBank { get; set; }
        public string CorrespondentName { get; set; }
        public string BankName { get; set; }
        /// <summary>
        /// BranchId is text, while HolidayId and the location ids are integers.
        /// </summary>
        public string BranchId { get; set; }
        public string BranchName { get; set; }
        public string BranchCode { get; set; }
        public string Leave { get; set; }
        /// <summary>
        /// Every date here is text: a single Date, plus a range from DateFrom to DateTo. NoDays is
        /// an integer kept beside them, and nothing here derives one value from another.
        /// </summary>
        public string Date { get; set; }
        public string HolidayType { get; set; }
        public string Holiday { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        public int NoDays { get; set; }
        public string IsHolidayWorking { get; set; }
        public string IsHolidayWorkingName { get; set; }
        /// <summary>
        /// The formated* fields are separate text fields alongside Date, DateFrom and DateTo;
        /// nothing here fills them.
        /// </summary>
        public string formatedDate { get; set; }
        public string formatedFrDate { get; set; }
        public string formatedToDate { get; set; }
        /// <summary>
        /// CreatedBy and UpdatedBy are integers here, but UserId is text.
        /// </summary>
        public int CreatedBy { get; set; }
        public string CreatedName { get; set; }
        public string DateCreated { get; set; }
        public string CreatedDate { get; set; }
        public int UpdatedBy { get; set; }
        public string UpdatedName { get; set; }
        public string UpdatedDate { get; set; }
        /// <summary>
        /// The text Status and the integer HolidayStatusNumber are stored side by side.
        /// </summary>
        public string Status { get; set; }
        public int HolidayStatusNumber { get; set; }
        public string RequestType { get; set; }
        public int ReviewStatus { get; set; }
        public bool IsholidayDisabled { get; set; }
        public int HolidayListCount { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// Message and ErrorMsg are two separate texts.
        /// </summary>
        public string Message { get; set; }
        public string ErrorMsg { get; set; }
    }

    /// <summary>
    /// One row of an uploaded holiday file.
    /// </summary>
    public class UploadHoliday
    {
        public string CorrespondentBank { get; set; }
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string BranchCode { get; set; }
        public string Leave { get; set; }
        public string Date { get; set; }
        public string HolidayType { get; set; }
        public string Holiday { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        /// <summary>
        /// NoDays is an integer, while every other upload column is text.
        /// </summary>
        public int NoDays { get; set; }
        public string IsHolidayWorking { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
    }

    public class HolidayCreatedUpdated
    {
        public string UserName { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
    }
}
