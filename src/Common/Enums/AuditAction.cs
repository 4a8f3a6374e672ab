/*
 * Audit actions numbered from 1: Edit is 1, Delete 2, Add 3, Upload 4.
 */
namespace LMSBankApi.Common.Enums
{
    public enum AuditAction
    {
        Edit = 1,
        Delete,
        Add,
        Upload
    }
}
