/*
 * Value holders for vendor beneficiaries. VendorBeneficiaryMaster is the full record, with address
 * codes, bank and identity data, and review and audit fields. VendorUploadBeneficiaryMaster is a
 * reduced form without the block, panchayat, affidavit and created or updated id members. The
 * remaining classes are an audit report row, a created and updated holder, and small state,
 * district, block, panchayat and customer list items. No class holds logic.
 */
using System;
using System.Web;

using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.Models
{
    public class VendorBeneficiaryMaster
    {
        /// <summary>
        /// Every member is a string except reviewStatus and BeneficiarylistCount, so ids, dates and
        /// flags such as IsActive arrive as text.
        /// </summary>
        public String BeneficiaryId { get; set; }
        public String BeneficiaryTitle { get; set; }
        public String BeneficiaryName { get; set; }
        public String Address { get; set; }
        public String StateLGDCode { get; set; }
        public String StateName { get; set; }
        public String DistrictLGDCode { get; set; }
        public String DistrictName { get; set; }
        public String BlockLGDCode { get; set; }
        public String BlockName { get; set; }
        public String PanchayatLGDCode { get; set; }
        public String PanchayatName { get; set; }
        public String PinCode { get; set; }
        public String Gender { get; set; }
        public String BirthDate { get; set; }
        public String MobileNumber { get; set; }
        public String Email { get; set; }
        public String BankName { get; set; }
        public String IFSCCode { get; set; }
        public String BankAccountNumber { get; set; }
        public String AadharNumber { get; set; }
        public String CustomerId { get; set; }
        public String CustomerName { get; set; }
        public String IsActive { get; set; }
        public String Status { get; set; }
        /// <summary>
        /// CreatedId and CreatedBy are separate strings, as are UpdatedId and UpdatedBy; nothing in
        /// this class derives one from the other.
        /// </summary>
        public String CreatedId { get; set; }

        public String CreatedBy { get; set; }

        public String CreatedDate { get; set; }
        public String UpdatedId { get; set; }

        public String UpdatedBy { get; set; }
        public String UpdatedDate { get; set; }
        public int reviewStatus { get; set; }
        /// <summary>
        /// Affidavit, AffidavitfileName and AffidavitfilePath are three independent strings; none
        /// is computed from the others.
        /// </summary>
        public String Affidavit { get; set; }
        public String AffidavitfileName { get; set; }
        public String AffidavitfilePath { get; set; }
        public String RequestType { get; set; }
        /// <summary>
        /// BeneficiarylistCount is an int carried on each record and is 0 when unset.
        /// </summary>
        public int BeneficiarylistCount { get; set; }
        public String msg { get; set; }
        /// <summary>
        /// loggedInUser is a plain string supplied with the record; nothing in this class checks
        /// it.
        /// </summary>
        public String loggedInUser { get; set; }

    }


    public class VendorBeneficiaryAuditReport
    {
        public string BeneficiaryName { get; set; }
        /// <summary>
        /// fieldValue, oldValue and newValue are strings, so any typed value is held in its text
        /// form.
        /// </summary>
        public string fieldValue { get; set; }
        public string oldValue { get; set; }
        public string newValue { get; set; }
        public string action { get; set; }
        public string modifiedUser { get; set; }
        public string createdDate { get; set; }
        public string DateCreated { get; set; }
    }

    public class VendorBeneficiaryCreatedUpdated
    {
        /// <summary>
        /// CreatedBy and UpdatedBy are int ids here, unlike the string members with the same names
        /// in VendorBeneficiaryMaster.
        /// </summary>
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
        public string UserName { get; set; }


    }
    public class VendorBeneficiaryStatelist
    {
        /// <summary>
        /// statelgdcode is an int here, while the district, block and panchayat lists hold their
        /// codes as strings, and VendorBeneficiaryMaster keeps all of these codes as strings.
        /// </summary>
        public int statelgdcodeid { get; set; }
        public string statename { get; set; }
        public int statelgdcode { get; set; }
    }

    public class VendorBeneficiaryDistrictlist
    {
        public int districtlgdcodeid { get; set; }
        public string districtname { get; set; }
        public string districtlgdcode { get; set; }
    }

    public class VendorBeneficiaryBlocklist
    {
        public int blocklgdcodeid { get; set; }
        public string blockname { get; set; }
        public string blocklgdcode { get; set; }
    }

    public class VendorBeneficiaryMasterCustomerList
    {
        /// <summary>
        /// CustPkId and CustomerId are separate strings.
        /// </summary>
        public string CustPkId { get; set; }
        public string Customername { get; set; }
        public string CustomerId { get; set; }
    }

    public class VendorBeneficiaryPanchayatList
    {
        public int panchayatLGDCodeid { get; set; }
        public string panchayatName { get; set; }
        public string panchayatLGDCode { get; set; }
    }


    public class VendorUploadBeneficiaryMaster
    {
        /// <summary>
        /// Shares its member names and types with VendorBeneficiaryMaster wherever both classes
        /// define the same member.
        /// </summary>
        public String BeneficiaryId { get; set; }
        public String BeneficiaryTitle { get; set; }
        public String BeneficiaryName { get; set; }
        public String Address { get; set; }
        public String StateLGDCode { get; set; }
        public String StateName { get; set; }
        public String DistrictLGDCode { get; set; }
        public String DistrictName { get; set; }
        public String PinCode { get; set; }
        public String Gender { get; set; }
        public String BirthDate { get; set; }
        public String MobileNumber { get; set; }
        public String Email { get; set; }
        public String BankName { get; set; }
        public String IFSCCode { get; set; }
        public String BankAccountNumber { get; set; }
        public String AadharNumber { get; set; }
        public String CustomerId { get; set; }
        public String CustomerName { get; set; }
        public String IsActive { get; set; }
        public String Status { get; set; }
       

        public String CreatedBy { get; set; }

        public String CreatedDate { get; set; }

       

        public String UpdatedBy { get; set; }
        public String UpdatedDate { get; set; }
        
        public int reviewStatus { get; set; }

        public String RequestType { get; set; }
        public int BeneficiarylistCount { get; set; }
        public String msg { get; set; }

        public String loggedInUser { get; set; }

    }
}
