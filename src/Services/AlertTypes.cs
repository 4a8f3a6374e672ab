/*
 * Alert categories: userMaster is 1, customerMaster is 2.
 */
using System.Web;

namespace LMSBankApi.Services
{
    public enum AlertTypes
    {
        userMaster = 1,
        customerMaster = 2
    }
}
