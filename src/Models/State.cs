/*
 * Minimal state lookup with an Int32 id, unlike StateMaster, whose StateId is a string.
 */
using System;
using System.Web;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.Models
{
    public class State
    {
        public Int32 StateId { get; set; }
        public String StateName { get; set; }
    }
}
