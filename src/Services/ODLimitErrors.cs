/*
 * Top of the error chain: a list of ODLimitError entries, which is null until assigned.
 */
using System.Collections.Generic;

namespace LMSBankApi.Services
{
    public class ODLimitErrors
    {
        public List<ODLimitError> Errors { get; set; }
    }
}
