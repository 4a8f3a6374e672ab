/*
 * Defines the data shapes for beneficiary handling, in two forms. The flat Beneficiary and
 * UploadBenef classes hold one row of beneficiary data. Beneficiary also carries processing state,
 * paging, filters and workflow flags, so one object can serve as both a record and a query.
 * BenefOpt returns a page of Beneficiary rows with a total count. DbtBeneficiaries is the root of
 * a nested tree in which the same fields are spread over small classes, and the flat property
 * names line up with tree paths, such as OrgIdCd with OrgId.Cd. The lookup classes at the end hold
 * id, name and code rows.
 */
using System;
using System.Collections.Generic;

namespace LMSBankApi.BeneficiaryModels
{


    /// <summary>
    /// One flat beneficiary row. Identity, address, personal and bank fields come first; every
    /// field from fileId on holds state, paging, filter or workflow values that have no place in
    /// the DbtBeneficiaries tree.
    /// </summary>
    public class Beneficiary
    {

        public int BeneficiaryId { get; set; }
        public string OrgIdCd { get; set; }
        public string OrgIdNm { get; set; }
        public string OrgIdSchmeCd { get; set; }
        public string CstmrPurpCd { get; set; }
        public string CstmrPrTryId { get; set; }
        public string CPSMSId { get; set; }
        public string Tp { get; set; }
        public string Titl { get; set; }
        public string Nm { get; set; }
        public string NmRegLang { get; set; }

        public string AdrLine1 { get; set; }
        public string AdrLine2 { get; set; }
        public string AdrLine3 { get; set; }
        public string LctnCd { get; set; }
        public string TwnCd { get; set; }
        public string BlokCd { get; set; }
        public string SubDvsnCd { get; set; }
        public string DstCd { get; set; }
        public string PrvcCd { get; set; }
        public string CtryCd { get; set; }
        public string PstCd { get; set; }
        public string Gendr { get; set; }
        public string BirthDt { get; set; }
        public string ReltnCd { get; set; }
        public string ReltnNm { get; set; }
        public string ReltnNmRegLang { get; set; }
        public string Ctg { get; set; }
        public string Rlg { get; set; }
        public string YrOfPs { get; set; }
        public string PhneNb { get; set; }
        public string MobNb { get; set; }
        public string EmailAdr { get; set; }
        public string BICFI { get; set; }
        public string BrnchId { get; set; }
        public string BBAN { get; set; }
        public string SOSE { get; set; }
        /// <summary>
        /// From here to Action the values track processing rather than describe the beneficiary.
        /// isExecuted is an int, not a bool, so callers compare it against numbers.
        /// </summary>
        public int fileId { get; set; }
        public int isExecuted { get; set; }
        public string status { get; set; }
        public string batchId { get; set; }
        public string userId { get; set; }
        public string Action { get; set; }
        /// <summary>
        /// CustomerId is a long here, while UploadBenef uses int and BeneficiaryCustomerList uses a
        /// string CustPkId, so moving the id between these types needs a conversion.
        /// </summary>
        public long CustomerId { get; set; }
        public string CustomerName { get; set; }



        /// <summary>
        /// Unless the caller sets them, paging starts at PageNo 1 with PageSize 5.
        /// </summary>
        public int PageNo { get; set; } = 1;
        public int PageSize { get; set; } = 5;
        public string SortValue { get; set; }


        /// <summary>
        /// The filter values are kept apart from the data properties they resemble, so setting
        /// filterNm leaves Nm untouched and the other way round.
        /// </summary>
        public string filterCustomer { get; set; }
        public string filterOrgIdNm { get; set; }
        public string filterOrgIdSchmeCd { get; set; }
        public string filterCstmrPrTryId { get; set; }
        public string filterCPSMSId { get; set; }
        public string filterNm { get; set; }

        public string filterStatus { get; set; }
        public string filterIds { get; set; } = "";

        /// <summary>
        /// Workflow flags use mixed types: canApproveRecord is an int but canUserCreate is a string
        /// that starts as "1", so each must be compared as its own type.
        /// </summary>
        public int canApproveRecord { get; set; }
        public int workflowStageNumber { get; set; }
        public string lastActionBy { get; set; }
        public string canUserCreate { get; set; } = "1";

        public string isBeneficiaryExist { get; set; }
        public string modeltype { get; set; }


    }

    /// <summary>
    /// One page of results. Benef has no initializer and stays null until assigned.
    /// TotalNoOfRecords is set on its own and does not track Benef.Count, so it can exceed the page
    /// size; for example, a total of 23 with PageSize 5 spans five pages.
    /// </summary>
    public class BenefOpt
    {
        public List<Beneficiary> Benef { get; set; }
        public int TotalNoOfRecords { get; set; }
        public string canUserCreate { get; set; }

    }

    /// <summary>
    /// CustPkId is a string, unlike the numeric CustomerId on Beneficiary.
    /// </summary>
    public class BeneficiaryCustomerList
    {
        public string CustPkId { get; set; }
        public string Customername { get; set; }
        public int ModelType { get; set; }

    }
    /// <summary>
    /// Holds the same data columns as Beneficiary but no state, paging or workflow fields.
    /// CustomerId is an int here, so a Beneficiary CustomerId above the int range cannot be copied
    /// in without overflow. ExistingBeneficiaryinMIVIVO has no match in Beneficiary.
    /// </summary>
    public class UploadBenef
    {
        public string OrgIdCd { get; set; }
        public string OrgIdNm { get; set; }
        public string OrgIdSchmeCd { get; set; }
        public string CstmrPurpCd { get; set; }
        public string CstmrPrTryId { get; set; }
        public string CPSMSId { get; set; }
        public string Tp { get; set; }
        public string Titl { get; set; }
        public string Nm { get; set; }
        public string NmRegLang { get; set; }
        public string AdrLine1 { get; set; }
        public string AdrLine2 { get; set; }
        public string AdrLine3 { get; set; }
        public string LctnCd { get; set; }
        public string TwnCd { get; set; }
        public string BlokCd { get; set; }
        public string SubDvsnCd { get; set; }
        public string DstCd { get; set; }
        public string PrvcCd { get; set; }
        public string CtryCd { get; set; }
        public string PstCd { get; set; }
        public string Gendr { get; set; }
        public string BirthDt { get; set; }
        public string ReltnCd { get; set; }
        public string ReltnNm { get; set; }
        public string ReltnNmRegLang { get; set; }
        public string Ctg { get; set; }
        public string Rlg { get; set; }
        public string YrOfPs { get; set; }
        public string PhneNb { get; set; }
        public string MobNb { get; set; }
        public string EmailAdr { get; set; }
        public string BICFI { get; set; }
        public string BrnchId { get; set; }
        public string BBAN { get; set; }
        public string SOSE { get; set; }
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string ExistingBeneficiaryinMIVIVO { get; set; }

    }


    #region Beneficiaries 
    /// <summary>
    /// Root of the nested tree. Every level is built by a property initializer, so a new instance
    /// is already a complete empty tree and deep assignments such as
    /// CstmrDtls.GrpHdr.InitgPty.PrTry.Id need no null checks.
    /// </summary>
    public class DbtBeneficiaries
    {


        public CstmrDtls CstmrDtls { get; set; } = new CstmrDtls();
    }

    public class CstmrDtls

    {
        public GrpHdr GrpHdr { get; set; } = new GrpHdr();
        public CstmrInf CstmrInf { get; set; } = new CstmrInf();
    }

    public class GrpHdr
    {
        /// <summary>
        /// NbOfTxs is a string, and nothing here ties it to the length of CstmrInf.loopCstmrTxInf,
        /// so the code that fills the tree must keep the two consistent.
        /// </summary>
        public InitgPty InitgPty { get; set; } = new InitgPty();

        public string MsgId { get; set; }
        public string CreDtTm { get; set; }
        public string NbOfTxs { get; set; }
        public string Src { get; set; }
        public string Dest { get; set; }

    }
    public class InitgPty
    {
        public string Nm { get; set; }
        public PrTry PrTry { get; set; } = new PrTry();
    }



    public class CstmrInf
    {
        /// <summary>
        /// Starts as an empty list. Each entry carries one Cstmr plus its OrgId.
        /// </summary>
        public List<CstmrTxInf> loopCstmrTxInf { get; set; } = new List<CstmrTxInf>();  // Make sure itsis Singular
        public string CstmrInfId { get; set; }
        public string CstmrInfDt { get; set; }
    }

    public class CstmrTxInf
    {
        /// <summary>
        /// Holds the flat OrgIdCd, OrgIdNm and OrgIdSchmeCd values under the shorter names Cd, Nm
        /// and SchmeCd.
        /// </summary>
        public OrgId OrgId { get; set; } = new OrgId();
        public Cstmr Cstmr { get; set; } = new Cstmr();
    }

    public class OrgId
    {
        public string Cd { get; set; }
        public string Nm { get; set; }
        public string SchmeCd { get; set; }
    }
    public class Cstmr
    {
        public string CPSMSId { get; set; }
        public string Tp { get; set; }
        public string Titl { get; set; }
        public string Nm { get; set; }
        public string NmRegLang { get; set; }
        /// <summary>
        /// Purp.Cd matches the flat CstmrPurpCd, and PrTry.Id below matches CstmrPrTryId.
        /// </summary>
        public Purp Purp { get; set; } = new Purp();
        public string Gendr { get; set; }
        public string BirthDt { get; set; }
        public string ReltnCd { get; set; }
        public string ReltnNm { get; set; }
        public string ReltnNmRegLang { get; set; }
        public string Ctg { get; set; }
        public string Rlg { get; set; }
        public string YrOfPs { get; set; }

        public PrTry PrTry { get; set; } = new PrTry();

        /// <summary>
        /// The address lines and PstCd sit directly on PstlAdr, while the code fields (LctnCd
        /// through CtryCd) go one level deeper under Prtry.
        /// </summary>
        public PstlAdr PstlAdr { get; set; } = new PstlAdr();


        // Child Node
        public CtctDtls CtctDtls { get; set; } = new CtctDtls();

        /// <summary>
        /// The bank details are split across two branches: CstmrAgt.FinInstnId holds BICFI and
        /// BrnchId, and AcctId.Othr holds BBAN and SOSE.
        /// </summary>
        public CstmrAcct CstmrAcct { get; set; } = new CstmrAcct();

    }
    public class Purp
    {
        public string Cd { get; set; }

    }
    public class PrTry
    {
        public string Id { get; set; }
    }
    public class PstlAdr
    {
        public string AdrLine1 { get; set; }
        public string AdrLine2 { get; set; }
        public string AdrLine3 { get; set; }

        /// <summary>
        /// Prtry1 is a different class from PrTry, even though the property names differ only in
        /// letter case.
        /// </summary>
        public Prtry1 Prtry { get; set; } = new Prtry1();

        public string PstCd { get; set; }
    }
    public class Prtry1
    {
        public string LctnCd { get; set; }
        public string TwnCd { get; set; }
        public string BlokCd { get; set; }
        public string SubDvsnCd { get; set; }
        public string DstCd { get; set; }
        public string PrvcCd { get; set; }
        public string CtryCd { get; set; }
    }

    public class CtctDtls
    {
        public string PhneNb { get; set; }
        public string MobNb { get; set; }
        public string EmailAdr { get; set; }
    }
    public class CstmrAcct
    {
        public CstmrAgt CstmrAgt { get; set; } = new CstmrAgt();

        public AcctId AcctId { get; set; } = new AcctId();
    }

    public class CstmrAgt
    {
        public FinInstnId FinInstnId { get; set; } = new FinInstnId();

    }

    public class FinInstnId
    {
        public string BICFI { get; set; }
        public string BrnchId { get; set; }
    }
    public class AcctId
    {

        public Othr Othr { get; set; } = new Othr();
    }

    public class Othr
    {
        public string BBAN { get; set; }

        public string SOSE { get; set; }
    }

    #endregion Beneficiaries 
    /// <summary>
    /// connectedids has no initializer and stays null until assigned.
    /// </summary>
    public class sftpFiles
    {
        public string filpath { get; set; }
        public string batchid { get; set; }
        public List<int> connectedids { get; set; }
    }
    /// <summary>
    /// Each lookup row pairs a row id, a name and an int code. Because the codes are ints, any
    /// leading zeros in a code are not kept.
    /// </summary>
    public class townlist
    {
        public int id { get; set; }
        public string townname { get; set; }
        public int townlgdcode { get; set; }
    }
    public class villagelist
    {
        public int id { get; set; }
        public string villagename { get; set; }
        public int villagelgdcode { get; set; }
    }
    public class blocklist
    {
        public int id { get; set; }
        public string blockname { get; set; }
        public int blocklgdcode { get; set; }
    }
    public class tehsillist
    {
        public int id { get; set; }
        public string tehsilname { get; set; }
        public int tehsillgdcode { get; set; }
    }
    /// <summary>
    /// districtlist and statelist name their row id with an lgdcodeid suffix instead of a plain id,
    /// unlike the town, village, block and tehsil lists.
    /// </summary>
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
