/*
 * Review states for add, edit and delete requests, each pending, approved or rejected, numbered 1
 * to 9 in that order.
 */
namespace LMSBankApi.Common.Enums
{
    public enum ReviewStatusEnum
    {
        AddApprovalPending = 1,
        AddApproved = 2,
        AddRejected = 3,
        EditApprovalPending = 4,
        EditApproved = 5,
        EditRejected = 6,
        DeleteApprovalPending = 7,
        DeleteApproved = 8,
        DeleteRejected = 9

    }
}
