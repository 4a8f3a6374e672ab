// Placeholder of helper A: empty classes, to be replaced by real files.
namespace LMSBankApi.Models
{
    public class Holidays
    {
    }
    public class UploadHoliday
    {
    }
    public class HolidayCreatedUpdated
    {
    }
    public class BranchModel
    {
    }
    public class UploadBranch
    {
    }
    public class Talathi
    {
    }
}
