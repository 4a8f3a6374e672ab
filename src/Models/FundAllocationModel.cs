/*
 * An empty class with no members, so it carries no data.
 */
namespace LMSBankApi.Models
{
    public class FundAllocationModel
    {
    }
}
