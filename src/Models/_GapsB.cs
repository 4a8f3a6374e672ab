// Placeholder of helper B: empty classes, to be replaced by real files.
namespace LMSBankApi.Models
{
    public class UploadCustomer
    {
    }
    public class UploadUser
    {
    }
    public class Login
    {
    }
    public class UserCreatedUpdated
    {
    }
    public class UserCustomerModel
    {
    }
    public class CustomerCreatedUpdated
    {
    }
    public class to
    {
    }
}
namespace LMSBankApi.DTOs
{
    public class ULBDetailsDTO
    {
    }
}
