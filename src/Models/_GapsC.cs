// Placeholder of helper C: empty classes, to be replaced by real files.
namespace LMSBankApi.Models
{
    public class AccountAuditReport
    {
    }
    public class AdminExpensePayeeAuditReport
    {
    }
    public class CustomerAuditReport
    {
    }
    public class PayeeAuditHistory
    {
    }
    public class UserAuditReport
    {
    }
    public class WorkOrderAuditReport
    {
    }
    public class AccountCreatedUpdateDetail
    {
    }
    public class AOEandIECPayeeCreatedUpdateDetail
    {
    }
    public class PayeeCreatedUpdateDetail
    {
    }
    public class BeneficiaryCreatedUpdated
    {
    }
    public class BizCreatedUpdated
    {
    }
    public class FundDisbursemenetAccount
    {
    }
    public class nodesTiles
    {
    }
    public class accountList
    {
    }
    public class FundAllocationModel
    {
    }
    public class RegistrationModel
    {
    }
}
namespace LMSBankApi.DTOs
{
    public class ChangePaymentStatusDto
    {
    }
    public class CommonResponseDto<T>
    {
    }
}
