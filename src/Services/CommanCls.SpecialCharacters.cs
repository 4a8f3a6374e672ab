/*
 * Holds plain data carriers for account balances, fund transfers, RTGS, NEFT and IMPS transfer
 * details, IFSC checks, bulk TTUM upload rows and a queued transaction record, and adds a string
 * extension that drops every character except ASCII letters, digits, '.' and '_'. The rest of the
 * file is a tree of XmlSerializer-mapped classes: XmlRoot names the document element a root type
 * expects, and XmlElement maps child tags onto properties. That lets nested response documents
 * such as vendor registration, payment status, DSC enrolment and limit allocation acknowledgements
 * be read into objects. DbtBenStatusAck builds its tree with pre-created child objects. Apart from
 * the extension method, the types carry no behaviour beyond default property values.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.PlayIntegrity.v1;
using Google.Apis.PlayIntegrity.v1.Data;
using LMSBankApi.APIModels;
using LMSBankApi.Controllers;
using LMSBankApi.Models;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace LMSBankApi.Services
{
    public partial class CommanCls
    {

    }
    /// <summary>
    /// Balance snapshot for one account, keyed by FORACID; IsNotionalPoolAccount is a real bool
    /// here, unlike the string flags on TransactionQueue, so copying between the two needs a
    /// conversion.
    /// </summary>
    public class AccountBalanceDetails
    {
        public string FORACID { get; set; }
        public double clrBalAmt { get; set; }
        public bool IsNotionalPoolAccount { get; set; }
        public string mivivoAccountType { get; set; }
    }
    /// <summary>
    /// Carries both the input of a transfer between two accounts (accounts, amount, reference,
    /// particulars, remarks) and its outcome (creditStatus, tranId, stanId, reject code and
    /// description), plus a closure flag and freeze code for each side.
    /// </summary>
    public class FundTransferDetails
    {
        public string debitAcctNo { get; set; }
        public string creditAcctNo { get; set; }
        public double txnAmount { get; set; }
        public string refNo { get; set; }
        public string transParticular { get; set; }
        public string tranRemarks { get; set; }
        public string creditStatus { get; set; }
        public string tranId { get; set; }
        public string stanId { get; set; }
        public string credit_accClsFlag { get; set; }
        public string credit_freezCode { get; set; }
        public string debit_accClsFlag { get; set; }
        public string debit_freezCode { get; set; }
        public string rejectReasonDesc { get; set; }
        public string rejectReasonCode { get; set; }
        /// <summary>
        /// Being an int, chargeID reads 0 when no charge was set, not null.
        /// </summary>
        public int chargeID { get; set; }
    }
    /// <summary>
    /// Debit account, credit account and IFSC data for one RTGS transfer. Only the debit side has
    /// closure, freeze and status fields, and poolAcctNoP with poolSolId names a pool account next
    /// to the debit account.
    /// </summary>
    public class RtgsDetails
    {
        public string debitAcctNo { get; set; }
        public string creditAcctNo { get; set; }
        public string poolAcctNoP { get; set; }
        public double txnAmount { get; set; }
        public string refNo { get; set; }
        public string transParticular { get; set; }
        public string tranRemarks { get; set; }
        public string creditIfsc { get; set; }
        public string debitIfsc { get; set; }
        public string creditIfscStatus { get; set; }
        public string rejectReasonCode { get; set; }
        public string rejectReasonDesc { get; set; }
        public string creditStatus { get; set; }
        public string tranId { get; set; }
        public string stanId { get; set; }
        public string debitSolId { get; set; }
        public string poolSolId { get; set; }
        public string debit_accClsFlag { get; set; }
        public string debit_freezCode { get; set; }
        public string debit_accountStatus { get; set; }
        public string rtgsMsg_Posting { get; set; }
        public string creditAccName { get; set; }
        public string debitAccName { get; set; }
    }
    /// <summary>
    /// Same field set as RtgsDetails except that the posting message is named neftMsg_Posting, so
    /// mapping between the two by property name would not carry that field across.
    /// </summary>
    public class NeftDetails
    {
        public string debitAcctNo { get; set; }
        public string creditAcctNo { get; set; }
        public string poolAcctNoP { get; set; }
        public double txnAmount { get; set; }
        public string refNo { get; set; }
        public string transParticular { get; set; }
        public string tranRemarks { get; set; }
        public string creditIfsc { get; set; }
        public string debitIfsc { get; set; }
        public string creditIfscStatus { get; set; }
        public string rejectReasonCode { get; set; }
        public string rejectReasonDesc { get; set; }
        public string creditStatus { get; set; }
        public string tranId { get; set; }
        public string stanId { get; set; }
        public string debitSolId { get; set; }
        public string poolSolId { get; set; }
        public string debit_accClsFlag { get; set; }
        public string debit_freezCode { get; set; }
        public string debit_accountStatus { get; set; }
        public string neftMsg_Posting { get; set; }
        public string creditAccName { get; set; }
        public string debitAccName { get; set; }
    }
    /// <summary>
    /// Every field is a string, Amount and LocalTxnDtTime included, so any parsing into numbers or
    /// dates is left to the code that reads them.
    /// </summary>
    public class ImpsDetails
    {
        public string RemitterMobileNo { get; set; }
        public string RemitterAccNo { get; set; }
        public string RemitterCustomerName { get; set; }
        public string LocalTxnDtTime { get; set; }
        public string TranRefNo { get; set; }
        public string ActCode { get; set; }
        public string Response { get; set; }
        public string Amount { get; set; }
        public string Remark { get; set; }
        public string BankRRN { get; set; }
        public string beneficiaryIFSC { get; set; }
        public string beneficiaryAccNo { get; set; }
        public string BeneficiaryMMID { get; set; }
        public string BeneficiaryMobileNo { get; set; }
        public string RemitterMMID { get; set; }
    }
    /// <summary>
    /// Pairs an account number with a balance held as a double.
    /// </summary>
    public class TmpBalanceDetails
    {
        public string AccountNumber { get; set; }
        public double AccountBalance { get; set; }
    }
    /// <summary>
    /// Records the IFSC status found for one code and transaction type.
    /// </summary>
    public class IFSCValidationStatus
    {
        public string ifscCode { get; set; }
        public string transactionType { get; set; }
        public string bankIfscStatus { get; set; }
    }
    /// <summary>
    /// Result of an IFSC check: IfscDetails holds the looked-up record, and IsValid with
    /// ErrorMessage gives the outcome.
    /// </summary>
    public class ValidateIfscResponse
    {
        public IFSCValidationAPI IfscDetails { get; set; }
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }
    }
    /// <summary>
    /// Must stay static and non-generic so that RemoveSpecialCharacters can be called as an
    /// extension method on any string.
    /// </summary>
    public static class SpecialCharRemoveCls
    {
        /// <summary>
        /// Builds a copy that keeps only ASCII digits, ASCII letters, '.' and '_', dropping spaces,
        /// hyphens and non-ASCII letters. For example, "AB-12 c.d_é" becomes "AB12c.d_". An empty
        /// string gives an empty string; a null receiver makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        public static string RemoveSpecialCharacters(this string str)
        {
            // A StringBuilder collects the kept characters, so no new string is allocated for each
            // appended char.
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                // The explicit ranges admit ASCII only; char.IsLetterOrDigit would also pass
                // non-ASCII letters and digits such as 'é'.
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }

    public class Transactons
    {

    }

    /// <summary>
    /// One row of a bulk TTUM upload. Every field is a string, amounts and dates included, so
    /// formatting each value is the job of the code that fills the row.
    /// </summary>
    public class BulkUploadTtum
    {
      
        public string foracid { get; set; }
        public string sol_id { get; set; }
        public string part_tran_type { get; set; }
        public string tran_amt { get; set; }
        public string tran_particular { get; set; }
        /// <summary>
        /// Both currency codes default to "INR", so a row that never sets them still carries INR;
        /// other currencies must be set for each row.
        /// </summary>
        public string tran_crncy_code { get; set; } = "INR";
        public string ref_crncy_code { get; set; } = "INR";
        public string rpt_code { get; set; }
        public string ref_num { get; set; }
        public string instrmnt_type { get; set; }
        public string instrmnt_date { get; set; }
        public string instrmnt_alpha { get; set; }
        public string instrmnt_num { get; set; }

        public string navigation_flg { get; set; }
        public string ref_amt { get; set; }
        public string rate_code { get; set; }
        public string rate { get; set; }
        public string value_date { get; set; }
        public string gl_date { get; set; }
        public string category_code { get; set; }
        public string to_from_bank_code { get; set; }
        public string to_from_br_code { get; set; }
        public string advc_to_from_extn_cntr_code { get; set; }
        public string bar_advc_gen_ind { get; set; }
        public string bar_or_advc_num { get; set; }
        public string bar_or_advc_date { get; set; }
        public string bill_num { get; set; }
        public string hdr_text_code { get; set; }
        public string hdr_free_text { get; set; }
        public string particulars_1 { get; set; }
        public string particulars_2 { get; set; }
        public string particulars_3 { get; set; }
        public string particulars_4 { get; set; }
        public string particulars_5 { get; set; }
        public string amt_line_1 { get; set; }
        public string amt_line_2 { get; set; }
        public string amt_line_3 { get; set; }
        public string amt_line_4 { get; set; }
        public string amt_line_5 { get; set; }
        public string remarks { get; set; }
        public string payee_acct { get; set; }
        public string rcvd_bar_or_advc_num { get; set; }
        public string rcvd_bar_or_advc_date { get; set; }

    }

    /// <summary>
    /// One queued transfer with both sides' accounts, names, IFSC and sol ids, plus processing
    /// state (status, currentProcessId, postingStatus) and source-file and TDS data.
    /// </summary>
    public class TransactionQueue
    {
        public long TransactionQueueId { get; set; }
        public string debitAcctNo { get; set; }
        public string creditAcctNo { get; set; }
        public string creditPoolAcctNo { get; set; }
        public string refNo { get; set; }
        /// <summary>
        /// The amount exists twice, as the string txnAmount and the double Amount. Nothing here
        /// keeps the two in step, so whoever fills the record must set both.
        /// </summary>
        public string txnAmount { get; set; }
        public double Amount { get; set; }
        public string transParticular { get; set; }
        public string tranRemarks { get; set; }
        /// <summary>
        /// Remarks sits beside tranRemarks as a separate field; each is set on its own.
        /// </summary>
        public string Remarks { get; set; }
        public string tranId { get; set; }
        public string debitIfsc { get; set; }
        public string creditIfsc { get; set; }
        public string debitAccName { get; set; }
        public string creditAccName { get; set; }
        public string creditAccCode { get; set; }
        public string creditAccAddress { get; set; }
        /// <summary>
        /// Debit-side balance and debit amount are doubles, unlike the string txnAmount above.
        /// </summary>
        public double DebitAccountCurrentBalance { get; set; }
        public double DebitAmount { get; set; }
        public string creditAccEmailId { get; set; }
        public string transactionMode { get; set; }
        public string debitAccMobile { get; set; }
        public string mmid { get; set; }

        public string batchId { get; set; }
        public string creditAccMobile { get; set; }



        public string solId { get; set; }
        public string creditsolId { get; set; }
        public string creditPoolsolId { get; set; }
        public string status { get; set; }

        public int currentProcessId { get; set; }
        public string postingStatus { get; set; }
        public string moduleName { get; set; }
        public string ttoTransId { get; set; }
        /// <summary>
        /// The notional pool flags are strings here, while AccountBalanceDetails uses a bool, so
        /// their text form is decided by the code that writes them.
        /// </summary>
        public string DebitIsNotionalPoolAccount { get; set; }


        public string CreditIsNotionalPoolAccount { get; set; }
        public string DebitNotionalAccountNumber { get; set; }
        public string CreditNotionalAccountNumber { get; set; }
        public string fileName { get; set; }
        public int fileid { get; set; }
        public string schemecode { get; set; }
        public string debitAgencyCode { get; set; }
        public string tdsMatchId { get; set; }
        /// <summary>
        /// An int flag, so it reads 0 when never set.
        /// </summary>
        public int isTds { get; set; }



    }
    /// <summary>
    /// Result of a TTUM posting: a success code with tranId, or an error code, all kept as strings.
    /// </summary>
    public class TTUMOutput
    {
        public string successCode { get; set; }
        public string tranId { get; set; }
        public string errorCode { get; set; }
    }


    /// <summary>
    /// XmlRoot fixes the document element name expected when this type is deserialized as the root.
    /// XmlElement on a List means repeated CstmrDtls children sit directly under the root with no
    /// wrapper element.
    /// </summary>
    [XmlRoot(ElementName = "VendorRegResponse")]
    public class VendorRegResponse
    {
        [XmlElement (ElementName ="CstmrDtls")]
        public List<CstmrDtls> CstmrDtls { get; set; }
    }

    /// <summary>
    /// XmlRoot on a nested type only counts when that type is itself deserialized as a document
    /// root; when it is reached through a property, that property's XmlElement name decides the
    /// tag.
    /// </summary>
    [XmlRoot(ElementName = "CstmrDtls")]
    public class CstmrDtls
    {
        [XmlElement(ElementName = "GrpHdr")]
        public List<GrpHdr> GrpHdr { get; set; }
        [XmlElement(ElementName = "CstmrInf")]
        public List<CstmrInf> CstmrInf { get; set; }
    }
    /// <summary>
    /// Header shared by CstmrDtls, CstmrCdtTrfInitn, DSCEnrolmentAckRpt and CstmrCdtTrfInitnAck.
    /// Elements missing from a given document leave their properties null, and NbOfTxs stays text
    /// rather than being parsed as a count.
    /// </summary>
    [XmlRoot(ElementName = "GrpHdr")]
    public class GrpHdr
    {
        [XmlElement(ElementName = "MsgId")]
        public string MsgId { get; set; }
        [XmlElement(ElementName = "CreDtTm")]
        public string CreDtTm { get; set; }
        [XmlElement(ElementName = "NbOfTxs")]
        public string NbOfTxs { get; set; }
        [XmlElement(ElementName = "Src")]
        public string Src { get; set; }
        [XmlElement(ElementName = "Dest")]
        public string Dest { get; set; }
        /// <summary>
        /// The positional XmlElement("...") form sets the same element name as the ElementName form
        /// used elsewhere.
        /// </summary>
        [XmlElement("GrpStsRsnInf")]
        public List<GrpStsRsnInf> GrpStsRsnInf { get; set; }

        [XmlElement("PmtInf")]
        public List<PmtInf> PmtInf { get; set; }

        [XmlElement(ElementName = "OrgnlGrpInfAndSts")]
        public List<OrgnlGrpInfAndSts> OrgnlGrpInfAndSts { get; set; }
    }

    /// <summary>
    /// Group-level reasons, one Rsn per repeated Rsn element.
    /// </summary>
    [XmlRoot(ElementName = "GrpStsRsnInf")]
    public class GrpStsRsnInf
    {
        [XmlElement(ElementName = "Rsn")]
        public List<Rsn> Rsn { get; set; }
    }

    /// <summary>
    /// AddtlInf can appear both directly here and inside each Rsn; the two are mapped separately.
    /// </summary>
    [XmlRoot(ElementName = "StsRsnInf")]
    public class StsRsnInf
    {
        [XmlElement(ElementName = "Rsn")]
        public List<Rsn> Rsn { get; set; }
        [XmlElement(ElementName = "AddtlInf")]
        public string AddtlInf { get; set; }
    }

    /// <summary>
    /// Cd holds the reason code and AddtlInf its free text.
    /// </summary>
    [XmlRoot(ElementName = "Rsn")]
    public class Rsn
    {
        [XmlElement(ElementName = "Cd")]
        public string Cd { get; set; }
        [XmlElement(ElementName = "AddtlInf")]
        public string AddtlInf { get; set; }
    }
    /// <summary>
    /// Customer information block with an id, a date string and repeated CstmrTxInf entries.
    /// </summary>
    [XmlRoot(ElementName = "CstmrInf")]
    public class CstmrInf
    {
        [XmlElement(ElementName = "CstmrInfId")]
        public string CstmrInfId { get; set; }
        [XmlElement(ElementName = "CstmrInfDt")]
        public string CstmrInfDt { get; set; }
        [XmlElement(ElementName = "CstmrTxInf")]
        public List<CstmrTxInf> CstmrTxInf { get; set; }
    }
    [XmlRoot(ElementName = "CstmrTxInf")]
    public class CstmrTxInf
    {
        [XmlElement(ElementName = "Cstmr")]
        public List<Cstmr> Cstmr { get; set; }
    }

    /// <summary>
    /// Per-customer data: status, identifier, accounts, agent institutions and status reasons, each
    /// repeated element becoming a list item.
    /// </summary>
    [XmlRoot(ElementName = "Cstmr")]
    public class Cstmr
    {
        [XmlElement(ElementName = "Prtry")]
        public List<Prtry> Prtry { get; set; }
        [XmlElement(ElementName = "CstmrSts")]
        public string CstmrSts { get; set; }
        [XmlElement(ElementName = "MIVIVOId")]
        public string MIVIVOId { get; set; }
        [XmlElement(ElementName = "CstmrAcct")]
        public List<CstmrAcct> CstmrAcct { get; set; }
        [XmlElement(ElementName = "CstmrAgt")]
        public List<CstmrAgt> CstmrAgt { get; set; }
        [XmlElement(ElementName = "StsRsnInf")]
        public List<StsRsnInf> StsRsnInf { get; set; }

    }

    /// <summary>
    /// Distinct from PrTry below, because XML element names are case-sensitive: a "Prtry" tag maps
    /// here and a "PrTry" tag maps there.
    /// </summary>
    [XmlRoot(ElementName = "Prtry")]
    public class Prtry
    {
        [XmlElement(ElementName = "Id")]
        public string Id { get; set; }
    }

    [XmlRoot(ElementName = "CstmrAcct")]
    public class CstmrAcct
    {
        [XmlElement(ElementName = "AcctId")]
        public List<AcctId> AcctId { get; set; }
    }
    /// <summary>
    /// Under the CstmrAcct, AcctId and Othr nesting, each account's SOSE value sits three lists
    /// deep.
    /// </summary>
    [XmlRoot(ElementName = "AcctId")]
    public class AcctId
    {
        [XmlElement(ElementName = "Othr")]
        public List<Othr> Othr { get; set; }
    }

    [XmlRoot(ElementName = "Othr")]
    public class Othr
    {
        [XmlElement(ElementName = "SOSE")]
        public string SOSE { get; set; }
    }

    [XmlRoot(ElementName = "CstmrAgt")]
    public class CstmrAgt
    {
        [XmlElement(ElementName = "FinInstnId")]
        public List<FinInstnId> FinInstnId { get; set; }
    }
    /// <summary>
    /// Institution and account details for an agent, with every value kept as text.
    /// </summary>
    [XmlRoot(ElementName = "FinInstnId")]
    public class FinInstnId
    {
        [XmlElement(ElementName = "BBNm")]
        public string BBNm { get; set; }
        [XmlElement(ElementName = "BBAN")]
        public string BBAN { get; set; }
        [XmlElement(ElementName = "AcctSts")]
        public string AcctSts { get; set; }
        [XmlElement(ElementName = "BICFI")]
        public string BICFI { get; set; }
        [XmlElement(ElementName = "BrnchId")]
        public string BrnchId { get; set; }
    }

    /// <summary>
    /// Payment status document; it reuses GrpHdr and pairs it with per-transaction CdtTrfTxInf
    /// entries.
    /// </summary>
    [XmlRoot(ElementName = "EATPaymentStatus")]
    public class EATPaymentStatus
    {
        [XmlElement(ElementName = "CstmrCdtTrfInitn")]
        public List<CstmrCdtTrfInitn> CstmrCdtTrfInitn { get; set; }
    }
    [XmlRoot(ElementName = "CstmrCdtTrfInitn")]
    public class CstmrCdtTrfInitn
    {
        [XmlElement(ElementName = "GrpHdr")]
        public List<GrpHdr> GrpHdr { get; set; }

        [XmlElement(ElementName = "CdtTrfTxInf")]
        public List<CdtTrfTxInf> CdtTrfTxInf { get; set; }
    }

    /// <summary>
    /// Debit advice number plus the source-system order and payment identifiers.
    /// </summary>
    [XmlRoot(ElementName = "PmtInf")]
    public class PmtInf
    {
        [XmlElement(ElementName = "DbAdvcNo")]
        public string DbAdvcNo { get; set; }

        [XmlElement(ElementName = "SrcSystmIdntfr")]
        public List<SrcSystmIdntfr> SrcSystmIdntfr { get; set; }
    }

    [XmlRoot(ElementName = "SrcSystmIdntfr")]
    public class SrcSystmIdntfr
    {
        [XmlElement(ElementName = "OrdrNo")]
        public string OrdrNo { get; set; }
        [XmlElement(ElementName = "PmtInfId")]
        public string PmtInfId { get; set; }
    }
    /// <summary>
    /// Status of one credit transfer: identifiers, creditor, TxSts, date, reasons and extra APBS
    /// data.
    /// </summary>
    [XmlRoot(ElementName = "CdtTrfTxInf")]
    public class CdtTrfTxInf
    {
        [XmlElement(ElementName = "PmtId")]
        public List<PmtId> PmtId { get; set; }

        [XmlElement(ElementName = "Cdtr")]
        public List<Cdtr> Cdtr { get; set; }
        [XmlElement(ElementName = "TxSts")]
        public string TxSts { get; set; }
        [XmlElement(ElementName = "TxDt")]
        public string TxDt { get; set; }
        [XmlElement(ElementName = "StsRsnInf")]
        public List<StsRsnInf> StsRsnInf { get; set; }
        [XmlElement(ElementName = "AddtlInfAPBS")]
        public List<AddtlInfAPBS> AddtlInfAPBS { get; set; }
    }
    /// <summary>
    /// Reused by CdtTrfTxInf and TxInfAndSts; any of its four identifiers may be absent and then
    /// reads null.
    /// </summary>
    [XmlRoot(ElementName = "PmtId")]
    public class PmtId
    {
        [XmlElement(ElementName = "InstrId")]
        public string InstrId { get; set; }
        [XmlElement(ElementName = "EndToEndId")]
        public string EndToEndId { get; set; }
        [XmlElement(ElementName = "CrTxID")]
        public string CrTxID { get; set; }
        [XmlElement(ElementName = "OrgnlEndToEndId")]
        public string OrgnlEndToEndId { get; set; }
    }

    [XmlRoot(ElementName = "Cdtr")]
    public class Cdtr
    {
        [XmlElement(ElementName = "MIVIVOId")]
        public string MIVIVOId { get; set; }
    }

    [XmlRoot(ElementName = "AddtlInfAPBS")]
    public class AddtlInfAPBS
    {
        [XmlElement(ElementName = "BBSOSE")]
        public string BBSOSE { get; set; }
        [XmlElement(ElementName = "BBAccNo")]
        public string BBAccNo { get; set; }
        [XmlElement(ElementName = "BBNm")]
        public string BBNm { get; set; }
        [XmlElement(ElementName = "BN")]
        public string BN { get; set; }
    }

    /// <summary>
    /// The root tag "DscEnrolmentAck" and the child tag "DSCEnrolmentAckRpt" differ in case, and
    /// both must match the document exactly.
    /// </summary>
    [XmlRoot(ElementName = "DscEnrolmentAck")]
    public class DscEnrolmentAck
    {
        [XmlElement(ElementName = "DSCEnrolmentAckRpt")]
        public List<DSCEnrolmentAckRpt> DSCEnrolmentAckRpt { get; set; }
    }

    [XmlRoot(ElementName = "DSCEnrolmentAckRpt")]
    public class DSCEnrolmentAckRpt
    {
        [XmlElement(ElementName = "GrpHdr")]
        public List<GrpHdr> GrpHdr { get; set; }
        [XmlElement(ElementName = "OrgnlGrpInfAndSts")]
        public List<OrgnlGrpInfAndSts> OrgnlGrpInfAndSts { get; set; }
    }

    /// <summary>
    /// Status of an original group: message id, group status, reasons, signature status and payment
    /// info id and date.
    /// </summary>
    [XmlRoot(ElementName = "OrgnlGrpInfAndSts")]
    public class OrgnlGrpInfAndSts
    {
        [XmlElement(ElementName = "OrgnlMsgId")]
        public string OrgnlMsgId { get; set; }
        [XmlElement(ElementName = "GrpSts")]
        public string GrpSts { get; set; }
        [XmlElement(ElementName = "GrpStsRsnInf")]
        public List<GrpStsRsnInf> GrpStsRsnInf { get; set; }
        [XmlElement(ElementName = "OrgnlSigInfAndSts")]
        public List<OrgnlSigInfAndSts> OrgnlSigInfAndSts { get; set; }
        [XmlElement(ElementName = "PmtInfId")]
        public string PmtInfId { get; set; }
        [XmlElement(ElementName = "PmtInfDt")]
        public string PmtInfDt { get; set; }
    }

    /// <summary>
    /// Signature status, with certificate and thumbprint text nested under PrTry.
    /// </summary>
    [XmlRoot(ElementName = "OrgnlSigInfAndSts")]
    public class OrgnlSigInfAndSts
    {
        [XmlElement(ElementName = "PrTry")]
        public List<PrTry> PrTry { get; set; }
        [XmlElement(ElementName = "TxSts")]
        public string TxSts { get; set; }
        [XmlElement(ElementName = "StsRsnInf")]
        public List<StsRsnInf> StsRsnInf { get; set; }
    }

    [XmlRoot(ElementName = "PrTry")]
    public class PrTry
    {
        [XmlElement(ElementName = "Cert")]
        public string Cert { get; set; }
        [XmlElement(ElementName = "ThumbPrint")]
        public string ThumbPrint { get; set; }
    }
    /// <summary>
    /// The root name is matched exactly as written, so a document whose root tag is spelled
    /// differently fails to deserialize as this type.
    /// </summary>
    [XmlRoot(ElementName = "LimitAlocationAck")]
    public class LimitAlocationAck
    {
        [XmlElement(ElementName = "CstmrCdtTrfInitnAck")]
        public List<CstmrCdtTrfInitnAck> CstmrCdtTrfInitnAck { get; set; }
    }
    [XmlRoot(ElementName = "CstmrCdtTrfInitnAck")]
    public class CstmrCdtTrfInitnAck
    {
        [XmlElement(ElementName = "GrpHdr")]
        public List<GrpHdr> GrpHdr { get; set; }
        [XmlElement(ElementName = "OrgnlPmtInfAndSts")]
        public List<OrgnlPmtInfAndSts> OrgnlPmtInfAndSts { get; set; }
    }

    [XmlRoot(ElementName = "OrgnlPmtInfAndSts")]
    public class OrgnlPmtInfAndSts
    {
        [XmlElement(ElementName = "TxInfAndSts")]
        public List<TxInfAndSts> TxInfAndSts { get; set; }
    }
    /// <summary>
    /// Per-transaction acknowledgement: identifiers, organisation ids, TxSts and status reasons.
    /// </summary>
    [XmlRoot(ElementName = "TxInfAndSts")]
    public class TxInfAndSts
    {
        [XmlElement(ElementName = "PmtId")]
        public List<PmtId> PmtId { get; set; }
        [XmlElement(ElementName = "OrgId")]
        public List<OrgId> OrgId { get; set; }
        [XmlElement(ElementName = "TxSts")]
        public string TxSts { get; set; }
        [XmlElement(ElementName = "StsRsnInf")]
        public List<StsRsnInf> StsRsnInf { get; set; }
    }

    /// <summary>
    /// None of the properties in this tree carry XmlElement, so XmlSerializer uses the property
    /// names as element names. IsNullable = false means a null root is not written as an xsi:nil
    /// element.
    /// </summary>
    [XmlRoot("DbtBenStatusAck", IsNullable = false)]
    public class DbtBenStatusAck
    {
        /// <summary>
        /// Children are created up front, so code building an acknowledgement can set nested fields
        /// without null checks. When serialized, an untouched child still appears as an empty
        /// element.
        /// </summary>
        public CstmrPmtAckRpt CstmrPmtAckRpt { get; set; } = new CstmrPmtAckRpt();
    }
    public class CstmrPmtAckRpt
    {
        /// <summary>
        /// The type is BENEGrpHdr, but the element is named after the property, so it is written as
        /// GrpHdr.
        /// </summary>
        public BENEGrpHdr GrpHdr { get; set; } = new BENEGrpHdr();
        public BENEOrgnlGrpInfAndSts OrgnlGrpInfAndSts { get; set; } = new BENEOrgnlGrpInfAndSts();
        /// <summary>
        /// Without XmlElement, the list is written inside a wrapper element OrgnlPmtInfAndSts, and
        /// each item gets the type name BENEOrgnlPmtInfAndSts as its tag. This differs from the
        /// unwrapped lists above.
        /// </summary>
        public List<BENEOrgnlPmtInfAndSts> OrgnlPmtInfAndSts { get; set; } = new List<BENEOrgnlPmtInfAndSts>();

    }
    /// <summary>
    /// Carries the same five header fields as GrpHdr but none of its lists, so only these five
    /// elements are written.
    /// </summary>
    public class BENEGrpHdr
    {
        public string MsgId { get; set; }
        public string CreDtTm { get; set; }
        public string NbOfTxs { get; set; }
        public string Src { get; set; }
        public string Dest { get; set; }
        
    }

}
