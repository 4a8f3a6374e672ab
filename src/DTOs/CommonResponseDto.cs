/*
 * Generic response envelope that holds only a numeric status and a message text.
 */
namespace LMSBankApi.DTOs
{
    public class CommonResponseDto<T>
    {
        public int status { get; set; }
        public string message { get; set; }
    }
}
