namespace LMSBankApi.Models
{
    /// <summary>
    /// A customer as listed for a user; UserId and CustomerId are text (encrypted by the Oracle service).
    /// </summary>
    public class UserCustomerModel
    {
        public string UserId { get; set; }
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public int CountryId { get; set; }
        public int StateId { get; set; }
        public int CityId { get; set; }
        public string CorporationCode { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Status { get; set; }
        public bool isCustomerSelected { get; set; }
    }
}
