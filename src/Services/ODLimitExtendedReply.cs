/*
 * Has no members, so an ExtendedReply of this type carries no data.
 */
namespace LMSBankApi.Services
{
    public class ODLimitExtendedReply
    {
    }
}
