using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    public class BeneficiaryTests
    {
        const string Master = "/api/BeneficiaryMasterApi/";
        const string Benef = "/api/BenefApi/";
        static readonly clsEncr Enc = new clsEncr();
        static readonly string AdminId = Api.Field("1");
        static readonly Random Rnd = new Random();

        static string E(string plain) { return Uri.EscapeDataString(Enc.EncryptStringAES(plain)); }
        static string D(JToken cipher) { return Enc.DecryptStringAES((string)cipher); }

        /// <summary>A customer id of this run's own, and an account number no other run uses.</summary>
        static int NewCustomerId() { return 800000 + Rnd.Next(100000); }
        static string NewAccount() { return (DateTime.Now.Ticks % 100000000000000L).ToString(); }

        static JToken Save(int customerId, string name, string account, string id = "", string ifsc = "SBIN0000300")
        {
            return Api.Post(Master + "SaveBeneficiaryMasterDetails", new
            {
                BeneficiaryId = id, CustomerId = customerId.ToString(), CustomerName = "Customer " + customerId,
                BeneficiaryTitle = "Mr", BeneficiaryName = name, Gender = "M", BirthDate = "1990-05-17",
                MobileNumber = "9876543210", Email = "benef@example.com", BankName = "State Bank", IFSCCode = ifsc,
                BankAccountNumber = account, AadharNumber = "123412341234", StateLGDCode = "27", DistrictLGDCode = "519",
                BlockLGDCode = "4327", PanchayatLGDCode = "180001", PinCode = "411001", Address = "1 Main Road",
                IsActive = "1", loggedInUser = AdminId
            });
        }

        static JToken List(string name)
        {
            return Api.Get(Master + "GetBeneficiaryData?userId=" + E("1") + "&BeneficiaryId=&PageNo=" + E("1") + "&PageSize=" + E("10")
                + "&Customername=&BeneficiaryName=" + E(name) + "&BankName=&AccountNumber=&CreatedBy=&CreatedDate=&RequestType=&Status=&SortOrder=&flag=");
        }

        static void Authorize(JToken row, string status)
        {
            Api.Post(Master + "BulkBeneficiaryAuthorize?UserID=" + E("1") + "&AuthorizeStatus=" + E(status),
                new[] { new { BeneficiaryId = (string)row["BeneficiaryId"], reviewStatus = (int)row["reviewStatus"] } });
        }

        [Fact]
        public void LgdLookups_ListStatesDistrictsBlocksAndPanchayatsOfBothPages()
        {
            Assert.Contains(Api.Get(Master + "GetStateCodeList"), s => (int)s["statelgdcode"] == 27 && (string)s["statename"] == "Maharashtra");
            Assert.Contains(Api.Get(Master + "GetDistrictCodeList?statelgdcode=27"), d => (string)d["districtname"] == "Pune" && (string)d["districtlgdcode"] == "519");
            Assert.Empty(Api.Get(Master + "GetDistrictCodeList?statelgdcode=99"));
            Assert.Contains(Api.Get(Master + "GetBlockCodeList?distLGD=519"), b => (string)b["blockname"] == "Haveli");
            Assert.Empty(Api.Get(Master + "GetBlockCodeList?distLGD=1"));
            Assert.Contains(Api.Get(Master + "GetPanchayatCodeList?blockLGD=4327"), p => (string)p["panchayatName"] == "Lohegaon");

            Assert.Contains(Api.Get(Benef + "GetStateCodeList"), s => (int)s["statelgdcode"] == 27);
            Assert.Contains(Api.Get(Benef + "GetDistrictCodeList?statelgdcode=27"), d => (int)d["districtlgdcode"] == 518);
            Assert.Contains(Api.Get(Benef + "GetBlockCodeList"), b => (int)b["blocklgdcode"] == 4301);
            Assert.Contains(Api.Get(Benef + "GetVillageCodeList"), v => (string)v["villagename"] == "Koradi");
            Assert.Contains(Api.Get(Benef + "GetTownCodeList"), t => (int)t["townlgdcode"] == 802001);
            Assert.Contains(Api.Get(Benef + "GetTehsilCode"), t => (string)t["tehsilname"] == "Haveli");
            Assert.Equal(181001, (int)Api.Get(Benef + "GetPanchayatCodeList?BlockLGD=4301").Single()["PANCHAYATLGDCODE"]);
        }

        [Fact]
        public void SaveListViewEditExport_KeepTheBeneficiaryAndItsCodeNames()
        {
            int customer = NewCustomerId();
            string name = "Asha " + DateTime.Now.Ticks, account = NewAccount();
            var saved = Save(customer, name, account);
            Assert.Equal("Beneficiary details saved successfully", (string)saved["msg"]);
            string id = D(saved["BeneficiaryId"]);

            var row = List(name).Single();
            Assert.Equal(id, D(row["BeneficiaryId"]));
            Assert.Equal(account, D(row["BankAccountNumber"]));
            Assert.Equal("Pune", (string)row["DistrictName"]);
            Assert.Equal("Wagholi", (string)row["PanchayatName"]);
            Assert.Equal(1, (int)row["reviewStatus"]);
            Assert.Equal(1, (int)row["BeneficiarylistCount"]);

            var view = Api.Get(Master + "GetEditedBeneficiaryData?beneficiaryId=" + E(id) + "&flag=").Single();
            Assert.Equal("1990-05-17", D(view["BirthDate"]));
            Assert.Equal("SBIN0000300", (string)view["IFSCCode"]);

            var edited = Save(customer, name + " K", account, id);
            Assert.Equal("Beneficiary details updated successfully", (string)edited["msg"]);
            Assert.Equal(name + " K", D(List(name).Single()["BeneficiaryName"]));

            var history = Api.Get(Master + "GetCreatedNUpdatedBeneficiaryMaster?BeneficiaryId=" + E(id));
            Assert.Equal("System Administrator", (string)history[0]["UserName"]);
            Assert.NotNull((string)history[1]["UpdatedDate"]);

            Assert.Contains(Api.Get(Master + "GetBeneficiaryListForExport?UserId=" + E("1")), b => D(b["BeneficiaryId"]) == id);
            Assert.Equal(int.Parse(id), (int)Api.Get(Master + "IFBENEFICIARYEXISTS?BankAccountNumber=" + account + "&CustomerId=" + customer + "&IFSCCode=SBIN0000300"));
            Assert.Equal(0, (int)Api.Get(Master + "IFBENEFICIARYEXISTS?BankAccountNumber=" + account + "&CustomerId=" + customer + "&IFSCCode=HDFC0000001"));
        }

        [Fact]
        public void Save_RefusesTheSameAccountAndIfscTwiceForOneCustomer()
        {
            int customer = NewCustomerId();
            string account = NewAccount();
            Save(customer, "First " + account, account);
            var again = Save(customer, "Second " + account, account);
            Assert.Equal("Beneficiary with this Bank Account Number and IFSC Code already exists", (string)again["msg"]);
            Assert.Empty(List("Second " + account));
            Assert.Equal("Beneficiary details saved successfully", (string)Save(customer, "Third " + account, account, "", "HDFC0000001")["msg"]);
        }

        [Fact]
        public void ReviewSteps_CustomerThenBankApproveAndADeleteRequestTakesBothToo()
        {
            string name = "Review " + DateTime.Now.Ticks;
            Save(NewCustomerId(), name, NewAccount());
            Authorize(List(name).Single(), "2");
            Assert.Equal(10, (int)List(name).Single()["reviewStatus"]);
            Authorize(List(name).Single(), "2");
            var approved = List(name).Single();
            Assert.Equal(2, (int)approved["reviewStatus"]);

            string id = (string)approved["BeneficiaryId"];
            Assert.Equal("Beneficiary delete request sent for approval", (string)Api.Get(Master + "DeleteBeneficiaryMasterById?id=" + Uri.EscapeDataString(id) + "&loggedinUserId=" + E("1")));
            Assert.Equal(7, (int)List(name).Single()["reviewStatus"]);
            Authorize(List(name).Single(), "2");
            Assert.Equal(13, (int)List(name).Single()["reviewStatus"]);
            Authorize(List(name).Single(), "2");
            Assert.Empty(List(name));
        }

        [Fact]
        public void ReviewSteps_RejectionAndTheDeleteOfAnUnapprovedBeneficiary()
        {
            string name = "Reject " + DateTime.Now.Ticks;
            Save(NewCustomerId(), name, NewAccount());
            var row = List(name).Single();
            Authorize(row, "3");
            Assert.Equal(3, (int)List(name).Single()["reviewStatus"]);
            Authorize(row, "2"); // the step the page showed has passed: nothing changes
            Assert.Equal(3, (int)List(name).Single()["reviewStatus"]);

            Assert.Equal("Beneficiary deleted successfully", (string)Api.Get(Master + "DeleteBeneficiaryMasterById?id=" + Uri.EscapeDataString((string)row["BeneficiaryId"]) + "&loggedinUserId=" + E("1")));
            Assert.Empty(List(name));
            Assert.Equal("Beneficiary not found", (string)Api.Get(Master + "DeleteBeneficiaryMasterById?id=" + Uri.EscapeDataString((string)row["BeneficiaryId"]) + "&loggedinUserId=" + E("1")));
        }

        [Fact]
        public void PostFile_StoresTheUploadAndGetAndInsertImportFileDataListsIt()
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "benef.xlsx");
            var response = Api.Send(HttpMethod.Post, Master + "PostFile", null, form);
            string stored = JToken.Parse(response.Content.ReadAsStringAsync().Result).ToString();
            Assert.StartsWith("benef_", stored);

            var files = Api.Get(Master + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(stored));
            var file = files.First();
            Assert.Equal(stored, (string)file["FileName"]);
            Assert.Equal("benef_" + stored.Split('_')[1] + ".xlsx", (string)file["OriginalFileName"]);

            form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(new byte[] { 4, 5 }), "file", "mivivo.xlsx");
            stored = JToken.Parse(Api.Send(HttpMethod.Post, Benef + "PostFile", null, form).Content.ReadAsStringAsync().Result).ToString();
            Assert.Equal(stored, (string)Api.Get(Benef + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(stored)).First()["FileName"]);
        }

        [Fact]
        public void Upload_RefusesAColumnThatDoesNotBelong()
        {
            var result = (string)Api.Post(Master + "UploadBeneficiaryFromService?headerColumns=" + Uri.EscapeDataString("Customer Name,Shoe Size") + "&UserId=1&FileName=b.xlsx&importId=0",
                new object[0]);
            Assert.Equal("Red,@Shoe Size,  Column does not belong to the table ,<br/>", result);
        }
    

        [Fact]
        public void ValidateIfscAndBankList_AnswerFromTheBankLookup()
        {
            Assert.Equal(1, (int)Api.Post(Benef + "valiDateIFSC?IFSC=HDFC0000001", null));
            Assert.Equal(0, (int)Api.Post(Benef + "valiDateIFSC?IFSC=XXXX0000000", null));
            Assert.Contains(Api.Get(Benef + "GetMivivoBankDetails"), b => (string)b["BankName"] == "State Bank of India");
        }

        [Fact]
        public void UploadBenef_RefusesAColumnThatDoesNotBelong()
        {
            var result = Api.Post(Benef + "UploadBenefFromService?headerColumns=" + Uri.EscapeDataString("CustomerName,Colour") + "&UserId=1&FileName=b.xlsx&importId=0", new object[0]);
            Assert.Equal("Red,@Colour,  Column does not belong to the table ,<br/>", (string)result["m_StringValue"]);
        }
    }
}
