/*
 * Holds the IFSC lookup reply: a root whose Data carries a list of directory entries, each
 * describing one bank branch by IFSC code, address, contact and bank details, all held as strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace LMSBankApi.APIModels
{
    public class IFSCValidationAPI
    {
        public Data Data { get; set; }
    }

    public class Data
    {
        public List<IFSCDirList> IFSCDirLists { get; set; }
    }

    public class IFSCDirList
    {
        public string IFSCCode { get; set; }
        public string NetworkServiceId { get; set; }
        public string Address { get; set; }
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        /// <summary>
        /// Phone, PIN and STD codes are strings, so any leading zeros are kept.
        /// </summary>
        public string PhoneNo { get; set; }
        public string PinCode { get; set; }
        public string State { get; set; }
        public string StdCode { get; set; }
        public string BankCode { get; set; }
    }
}
