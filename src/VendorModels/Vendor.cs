/*
 * Defines the data shapes for vendor handling. The flat Vendor class holds one vendor row plus
 * state, paging, filter and workflow values. Its bank accounts sit in a list of FinInstnIdXml rows
 * rather than in single fields. VndrOpt returns a page of vendors with a total count.
 * VendorRegRequest is the root of a nested tree. Its class names match those in the beneficiary
 * namespace but their members differ, so the namespace in scope decides which shape is built.
 */
using System;
using System.Collections.Generic;

namespace LMSBankApi.VendorModels
{


    /// <summary>
    /// One flat vendor row. Unlike Beneficiary it supports several bank accounts per vendor through
    /// FinInstnId, and it adds prevstatus beside status.
    /// </summary>
    public class Vendor
    {

        public int VendorId { get; set; }
        public string Id { get; set; }
        public string Cd { get; set; }
        public string MIVIVOId { get; set; }
        public string NmRegLang { get; set; }
        public string Tp { get; set; }
        public string BirthDt { get; set; }
        public string ReltnCd { get; set; }
        public string ReltnNm { get; set; }
        public string SOSE { get; set; }
        public string GSTNb { get; set; }
        public string PANNb { get; set; }
        public string SrvcTaxNb { get; set; }
        public string TINNb { get; set; }
        public string TANNb { get; set; }
        public string AdrLine1 { get; set; }
        public string AdrLine2 { get; set; }
        public string AdrLine3 { get; set; }
        public string CityNm { get; set; }
        public string CtryCd { get; set; }
        public string PrvcCd { get; set; }
        public string DstCd { get; set; }
        public string PstCd { get; set; }
        public string MobNb { get; set; }
        public string PhneNb { get; set; }
        public string EmailAdr { get; set; }


        public int fileId { get; set; }
        public int isExecuted { get; set; }
        public string status { get; set; }
        public string prevstatus { get; set; }
        public string batchId { get; set; }
        public string userId { get; set; }
        public string Action { get; set; }

        /// <summary>
        /// This is a public field rather than a property. It starts as an empty list, so callers
        /// can add rows without a null check. Each row's VendorId links it back to a vendor.
        /// </summary>
        public List<FinInstnIdXml> FinInstnId = new List<FinInstnIdXml>();


        public long CustomerId { get; set; }
        public string CustomerName { get; set; }

        /// <summary>
        /// Paging starts at PageNo 1 with PageSize 5 unless the caller sets them.
        /// </summary>
        public int PageNo { get; set; } = 1;
        public int PageSize { get; set; } = 5;
        public string SortValue { get; set; }

        public string filterCustomer { get; set; }
        public string filterMIVIVOId { get; set; }
        public string filterNmRegLang { get; set; }
        public string filterSOSE { get; set; }
        public string filterGSTNb { get; set; }
        public string filterPANNb { get; set; }


        public string filterStatus { get; set; }
        /// <summary>
        /// Filter values are kept apart from the data fields, so setting filterGSTNb leaves GSTNb
        /// unchanged.
        /// </summary>
        public string filterIds { get; set; } = "";

        public int canApproveRecord { get; set; }
        public int workflowStageNumber { get; set; }
        public string lastActionBy { get; set; }
        public string canUserCreate { get; set; } = "1";

        public string PFMSERRORS { get; set; }
        public string isVendorExist { get; set; }

        /// <summary>
        /// Modeltype is an int here, while Beneficiary has a string modeltype and the customer list
        /// types use an int ModelType.
        /// </summary>
        public int Modeltype { get; set; }

    }


    /// <summary>
    /// Vndr stays null until assigned, and TotalNoOfRecords is set on its own and does not track
    /// Vndr.Count.
    /// </summary>
    public class VndrOpt
    {
        public List<Vendor> Vndr { get; set; }
        public int TotalNoOfRecords { get; set; }
        public string canUserCreate { get; set; }

    }

    public class VendorCustomerList
    {
        public string CustPkId { get; set; }
        public string CustomerName { get; set; }
        public int ModelType { get; set; }

    }


    /// <summary>
    /// Holds the Vendor data columns without paging or workflow fields. CustomerId is an int here
    /// but a long on Vendor.
    /// </summary>
    public class UploadVndr
    {
        public string Id { get; set; }
        public string Cd { get; set; }
        public string isVendorExist { get; set; }
        public string MIVIVOId { get; set; }
        public string NmRegLang { get; set; }
        public string Tp { get; set; }
        public string BirthDt { get; set; }
        public string ReltnCd { get; set; }
        public string ReltnNm { get; set; }
        public string SOSE { get; set; }
        public string GSTNb { get; set; }
        public string PANNb { get; set; }
        public string SrvcTaxNb { get; set; }
        public string TINNb { get; set; }
        public string TANNb { get; set; }
        public string AdrLine1 { get; set; }
        public string AdrLine2 { get; set; }
        public string AdrLine3 { get; set; }
        public string CityNm { get; set; }
        public string CtryCd { get; set; }
        public string PrvcCd { get; set; }
        public string DstCd { get; set; }
        public string PstCd { get; set; }
        public string MobNb { get; set; }
        public string PhneNb { get; set; }
        public string EmailAdr { get; set; }
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }

        private List<FinInstnIdXml> FinInstnId = new List<FinInstnIdXml>();

    }



    /// <summary>
    /// Root of the vendor tree. Every nested object and list is created by an initializer, so a new
    /// instance is an empty but complete tree.
    /// </summary>
    public class VendorRegRequest
    {
        public CstmrDtls CstmrDtls { get; set; } = new CstmrDtls();
    }

    public class CstmrDtls

    {
        public GrpHdr GrpHdr { get; set; } = new GrpHdr();

        public CstmrInf CstmrInf { get; set; } = new CstmrInf();  // Make sure itsis Singular

    }

    /// <summary>
    /// Unlike the beneficiary GrpHdr, this one has no InitgPty. NbOfTxs is again a string that is
    /// not tied to any list length.
    /// </summary>
    public class GrpHdr
    {
        public string MsgId { get; set; }
        public string CreDtTm { get; set; }
        public string NbOfTxs { get; set; }
        public string Src { get; set; }
        public string Dest { get; set; }
    }


    public class CstmrInf
    {
        public string CstmrInfId { get; set; }
        public string CstmrInfDt { get; set; }
        /// <summary>
        /// Starts empty. Each CstmrTxInf wraps exactly one Cstmr and, unlike the beneficiary tree,
        /// has no OrgId level.
        /// </summary>
        public List<CstmrTxInf> CstmrTxInfloop { get; set; } = new List<CstmrTxInf>();

    }

    public class CstmrTxInf
    {

        public Cstmr Cstmr { get; set; } = new Cstmr();  // Make sure itsis Singular

    }

    public class Cstmr
    {

        public string NmRegLang { get; set; }
        public string Tp { get; set; }
        public string BirthDt { get; set; }
        public string ReltnCd { get; set; }
        public string ReltnNm { get; set; }

        public PrTry PrTry { get; set; } = new PrTry();

        /// <summary>
        /// Purp carries MIVIVOId alongside Cd, while the flat Vendor keeps MIVIVOId as its own
        /// property.
        /// </summary>
        public Purp Purp { get; set; } = new Purp();

        public CstmrAcct CstmrAcct { get; set; } = new CstmrAcct();

        public PstlAdr PstlAdr { get; set; } = new PstlAdr();

        public CtctDtls CtctDtls { get; set; } = new CtctDtls();

        /// <summary>
        /// Here CstmrAgt hangs directly off Cstmr instead of sitting inside CstmrAcct, and
        /// CstmrAcct.AcctId.Othr holds SOSE and the tax numbers instead of BBAN.
        /// </summary>
        public CstmrAgt CstmrAgt { get; set; } = new CstmrAgt();


    }

    public class Purp
    {
        public string Cd { get; set; }
        public string MIVIVOId { get; set; }

    }
    public class PrTry
    {
        public string Id { get; set; }
    }
    public class CstmrAcct
    {
        public AcctId AcctId { get; set; } = new AcctId();
    }

    public class AcctId

    {
        public Othr Othr { get; set; } = new Othr();

    }


    public class Othr
    {
        public string SOSE { get; set; }
        public string GSTNb { get; set; }
        public string PANNb { get; set; }
        public string SrvcTaxNb { get; set; }
        public string TINNb { get; set; }
        public string TANNb { get; set; }
    }

    public class PstlAdr
    {
        public string AdrLine1 { get; set; }
        public string AdrLine2 { get; set; }
        public string AdrLine3 { get; set; }
        public string CityNm { get; set; }
        public string CtryCd { get; set; }
        public string PrvcCd { get; set; }
        public string DstCd { get; set; }
        public string PstCd { get; set; }
    }

    public class CtctDtls
    {
        public string MobNb { get; set; }
        public string PhneNb { get; set; }
        public string EmailAdr { get; set; }
    }

    public class CstmrAgt

    {
        /// <summary>
        /// Each FinInstnId entry carries its own BBAN, BICFI and BrnchId, so one vendor can list
        /// several accounts.
        /// </summary>
        public List<FinInstnId> FinInstnIdloop { get; set; } = new List<FinInstnId>();

    }

    /// <summary>
    /// The flat account row. Beyond the fields of FinInstnId it adds FinInstnIdId, VendorId and
    /// acctstatus, and these three are dropped when copying into the tree's FinInstnId.
    /// </summary>
    public class FinInstnIdXml
    {
        public int FinInstnIdId { get; set; }
        public int VendorId { get; set; }
        public string BBAN { get; set; }
        public string AcctActn { get; set; }
        public string BICFI { get; set; }
        public string BrnchId { get; set; }
        public string acctstatus { get; set; }
        public string NmRegLang { get; set; }
    }

    public class FinInstnId
    {
        public string NmRegLang { get; set; }
        public string BBAN { get; set; }
        public string AcctActn { get; set; }
        public string BICFI { get; set; }
        public string BrnchId { get; set; }
    }

    /// <summary>
    /// sftpFiles, districtlist and statelist repeat the members of the beneficiary namespace's
    /// classes, but they are separate types, so an instance of one must be copied field by field to
    /// become the other.
    /// </summary>
    public class sftpFiles
    {
        public string filpath { get; set; }
        public string batchid { get; set; }
        /// <summary>
        /// connectedids stays null until assigned.
        /// </summary>
        public List<int> connectedids { get; set; }
    }
    public class districtlist
    {
        public int districtlgdcodeid { get; set; }
        public string districtname { get; set; }
        public int districtlgdcode { get; set; }
    }
    public class statelist
    {
        public int statelgdcodeid { get; set; }
        public string statename { get; set; }
        public int statelgdcode { get; set; }
    }
}
