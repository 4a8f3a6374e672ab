/*
 * Shapes for limit allocations. UploadLimitConfig is one row from an uploaded sheet, and
 * LimitAlocation is a nested message that uses the element names of an ISO 20022 customer credit
 * transfer initiation, with limit fields added. Every nested object is created by its initializer,
 * so a new LimitAlocation can be filled down to PmtId and OrgId without null checks.
 */
using System.Data.OleDb;
using System.Web;

namespace LMSBankApi.Models
{
    public class UploadLimitConfig
    {
        public string CustomerName { get; set; }
        public string StructureType { get; set; }
        public string Frequency { get; set; }
        public string FinancialYear { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// Amount is a long, while the other money fields in this row are strings.
        /// </summary>
        public long Amount { get; set; }
        public string ControlSum { get; set; }
        public string TotalLimit { get; set; }
        public string ChildAgencyLimit { get; set; }
        public string Month { get; set; }
        public string Quarter { get; set; }
        public string Renark { get; set; }
    }

    public class LimitAlocation
    {
        /// <summary>
        /// The initializer builds the whole nested tree, so callers can assign deep properties
        /// straight away.
        /// </summary>
        public CstmrCdtTrfInitn CstmrCdtTrfInitn { get; set; } = new CstmrCdtTrfInitn();
    }

    public class CstmrCdtTrfInitn
    {
        public GrpHdr GrpHdr { get; set; } = new GrpHdr();
        public PmtInf PmtInf { get; set; } = new PmtInf();
    }

    public class GrpHdr
    {
        public string MsgId { get; set; }
        public string CreDtTm { get; set; }
        public string Src { get; set; }
        public string Dest { get; set; }
        /// <summary>
        /// Control sum and transaction count for the whole message.
        /// </summary>
        public double CtrlSum { get; set; }
        public int NoTxts { get; set; }
        public InitgPty InitgPty { get; set; } = new InitgPty();
    }

    public class InitgPty
    {
        public string Id { get; set; }
    }

    public class PmtInf
    {
        public string PmtInfId { get; set; }
        public string PmtInfDt { get; set; }
        /// <summary>
        /// Holds one transaction rather than a list, so each message carries a single allocation.
        /// </summary>
        public CdtTrfTxInf1 CdtTrfTxInf { get; set; } = new CdtTrfTxInf1();
    }

    public class CdtTrfTxInf1
    {
        public string FinYr { get; set; }
        /// <summary>
        /// LmtAmt, ExpAmt and ChildAgencyAmt are strings, so their number format is up to whoever
        /// fills them.
        /// </summary>
        public string LmtAmt { get; set; }
        public string ExpAmt { get; set; }
        public string ChildAgencyAmt { get; set; }
        public string AllocationDt { get; set; }
        public string Remarks { get; set; }
        public string AcctTp { get; set; }
        public PmtId PmtId { get; set; } = new PmtId();
        public OrgId OrgId { get; set; } = new OrgId();
    }

    public class PmtId
    {
        public string EndToEndId { get; set; }
    }

    public class OrgId
    {
        public string SchmeCd { get; set; }
        public string Cd { get; set; }
        public string DstCd { get; set; }
        public string PrvcCd { get; set; }
    }
}
