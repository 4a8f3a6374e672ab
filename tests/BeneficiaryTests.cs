/*
 * Drives the beneficiary endpoints of BeneficiaryMasterApi and BenefApi over HTTP through Api.
 * BeneficiaryTests covers the master page: LGD lookups loaded once through UpdateLGDCode, save,
 * list, edit and export, the duplicate check, the two-step review codes, file uploads and header
 * checks. BeneficiaryFlowTests first saves and approves a customer through CustomerMasterApi, then
 * adds, updates, approves, rejects and uploads beneficiaries through BenefApi. It reads generated
 * files and the database through UserDb where the API gives no answer. Ids and filters go out
 * encrypted by clsEncr and URL-escaped by E, and encrypted reply fields are read back with D or
 * DecryptStringAES.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>
    /// Master-page tests that use made-up customer ids and fresh account numbers, so rows from
    /// other runs do not match their filters.
    /// </summary>
    public class BeneficiaryTests
    {
        const string Master = "/api/BeneficiaryMasterApi/";
        const string Benef = "/api/BenefApi/";
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// The admin user's id, encrypted, as the save form's loggedInUser expects it.
        /// </summary>
        static readonly string AdminId = Api.Field("1");
        static readonly Random Rnd = new Random();
        /// <summary>
        /// Read once while the class's static fields initialize: the LGD code of the district named
        /// Pune, taken from the district lookup.
        /// </summary>
        static readonly string Pune = (string)Api.Get(Master + "GetDistrictCodeList?statelgdcode=27").First(d => (string)d["districtname"] == "Pune")["districtlgdcode"];

        /// <summary>
        /// Encrypts, then URL-escapes so the cipher text can go into a query string.
        /// </summary>
        static string E(string plain) { return Uri.EscapeDataString(Enc.EncryptStringAES(plain)); }
        static string D(JToken cipher) { return Enc.DecryptStringAES((string)cipher); }

        /// <summary>A customer id of this run's own, and an account number no other run uses.</summary>
        static int NewCustomerId() { return 800000 + Rnd.Next(100000); }
        /// <summary>
        /// The last fourteen digits of the current ticks. For example, ticks 638412345678901234
        /// give "12345678901234".
        /// </summary>
        static string NewAccount() { return (DateTime.Now.Ticks % 100000000000000L).ToString(); }

        /// <summary>
        /// An empty id adds a beneficiary, and a decrypted existing id edits it. Block 4327 and
        /// panchayat 180001 are fixed, and the list later shows their names.
        /// </summary>
        static JToken Save(int customerId, string name, string account, string id = "", string ifsc = "SBIN0000300")
        {
            return Api.Post(Master + "SaveBeneficiaryMasterDetails", new
            {
                BeneficiaryId = id, CustomerId = customerId.ToString(), CustomerName = "Customer " + customerId,
                BeneficiaryTitle = "Mr", BeneficiaryName = name, Gender = "M", BirthDate = "1990-05-17",
                MobileNumber = "9876543210", Email = "benef@example.com", BankName = "State Bank", IFSCCode = ifsc,
                BankAccountNumber = account, AadharNumber = "123412341234", StateLGDCode = "27", DistrictLGDCode = Pune,
                BlockLGDCode = "4327", PanchayatLGDCode = "180001", PinCode = "411001", Address = "1 Main Road",
                IsActive = "1", loggedInUser = AdminId
            });
        }

        static JToken List(string name)
        {
            // Filters on the encrypted beneficiary name alone, with page size 10. The edit test
            // shows the filter still finds a row after text is appended to its name.
            return Api.Get(Master + "GetBeneficiaryData?userId=" + E("1") + "&BeneficiaryId=&PageNo=" + E("1") + "&PageSize=" + E("10")
                + "&Customername=&BeneficiaryName=" + E(name) + "&BankName=&AccountNumber=&CreatedBy=&CreatedDate=&RequestType=&Status=&SortOrder=&flag=");
        }

        static void Authorize(JToken row, string status)
        {
            // Sends the row's id as the list gave it, with the row's current reviewStatus. The
            // rejection test shows that a status no longer current changes nothing, so callers
            // pass a freshly read row.
            Api.Post(Master + "BulkBeneficiaryAuthorize?UserID=" + E("1") + "&AuthorizeStatus=" + E(status),
                new[] { new { BeneficiaryId = (string)row["BeneficiaryId"], reviewStatus = (int)row["reviewStatus"] } });
        }

        /// <summary>The LGD codes of MIVIVO's LocationAPI (the gateway stand-in), brought in once by UpdateLGDCode.</summary>
        static readonly bool LgdLoaded = (string)Api.Get(Benef + "UpdateLGDCode") == "";

        /// <summary>
        /// xUnit builds one instance per test, so every test checks that the one-time LGD load
        /// answered an empty string, meaning success, before it runs.
        /// </summary>
        public BeneficiaryTests() { Assert.True(LgdLoaded); }

        /// <summary>
        /// The master and Benef routes differ in parameter names and field casing, for example
        /// PANCHAYATLGDCODE. An unknown state (99) or district (1) gives an empty list.
        /// </summary>
        [Fact]
        public void LgdLookups_ListStatesDistrictsBlocksAndPanchayatsOfBothPages()
        {
            Assert.Contains(Api.Get(Master + "GetStateCodeList"), s => (int)s["statelgdcode"] == 27 && (string)s["statename"] == "Maharashtra");
            Assert.Contains(Api.Get(Master + "GetDistrictCodeList?statelgdcode=27"), d => (string)d["districtname"] == "Pune");
            Assert.Empty(Api.Get(Master + "GetDistrictCodeList?statelgdcode=99"));
            Assert.Contains(Api.Get(Master + "GetBlockCodeList?distLGD=519"), b => (string)b["blockname"] == "Haveli");
            Assert.Empty(Api.Get(Master + "GetBlockCodeList?distLGD=1"));
            Assert.Contains(Api.Get(Master + "GetPanchayatCodeList?blockLGD=4327"), p => (string)p["panchayatName"] == "Lohegaon");

            Assert.Contains(Api.Get(Benef + "GetStateCodeList"), s => (int)s["statelgdcode"] == 27);
            Assert.Contains(Api.Get(Benef + "GetDistrictCodeList?statelgdcode=27"), d => (string)d["districtname"] == "Nagpur");
            Assert.Contains(Api.Get(Benef + "GetBlockCodeList"), b => (int)b["blocklgdcode"] == 4301);
            Assert.Contains(Api.Get(Benef + "GetVillageCodeList"), v => (string)v["villagename"] == "Koradi");
            Assert.Contains(Api.Get(Benef + "GetTownCodeList"), t => (int)t["townlgdcode"] == 802001);
            Assert.Contains(Api.Get(Benef + "GetTehsilCode"), t => (string)t["tehsilname"] == "Haveli");
            Assert.Equal(181001, (int)Api.Get(Benef + "GetPanchayatCodeList?BlockLGD=4301").Single()["PANCHAYATLGDCODE"]);
        }

        /// <summary>
        /// A new beneficiary lists with review status 1 and the district, block and panchayat
        /// names. An edit by id renames it, and the history holds a created row and an updated row.
        /// </summary>
        [Fact]
        public void SaveListViewEditExport_KeepTheBeneficiaryAndItsCodeNames()
        {
            int customer = NewCustomerId();
            string name = "Asha " + DateTime.Now.Ticks, account = NewAccount();
            var saved = Save(customer, name, account);
            Assert.Equal("Beneficiary details saved successfully", (string)saved["msg"]);
            // The reply's id is encrypted; it is decrypted here and that plain id is used for the
            // edit.
            string id = D(saved["BeneficiaryId"]);

            var row = List(name).Single();
            Assert.Equal(id, D(row["BeneficiaryId"]));
            Assert.Equal(account, D(row["BankAccountNumber"]));
            Assert.Equal("Pune", (string)row["DistrictName"]);
            Assert.Equal("Wagholi", (string)row["PanchayatName"]);
            Assert.Equal("Haveli", (string)row["BlockName"]);
            Assert.Equal(1, (int)row["reviewStatus"]);
            Assert.Equal(1, (int)row["BeneficiarylistCount"]);

            // The view answers an array; BirthDate comes back encrypted.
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
            // Answers the id of the beneficiary matching account, customer and IFSC, or 0 when any
            // of them differs. This route takes plain values.
            Assert.Equal(int.Parse(id), (int)Api.Get(Master + "IFBENEFICIARYEXISTS?BankAccountNumber=" + account + "&CustomerId=" + customer + "&IFSCCode=SBIN0000300"));
            Assert.Equal(0, (int)Api.Get(Master + "IFBENEFICIARYEXISTS?BankAccountNumber=" + account + "&CustomerId=" + customer + "&IFSCCode=HDFC0000001"));
        }

        /// <summary>
        /// The same account and IFSC are refused for one customer, and the refused row is not
        /// stored. The same account with another IFSC is accepted.
        /// </summary>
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

        /// <summary>
        /// With AuthorizeStatus "2", the review codes go from 1 to 10 and then to 2, approved. A
        /// delete request moves the row to 7, then 13, and the second approval removes it from the
        /// list.
        /// </summary>
        [Fact]
        public void ReviewSteps_CustomerThenBankApproveAndADeleteRequestTakesBothToo()
        {
            string name = "Review " + DateTime.Now.Ticks;
            Save(NewCustomerId(), name, NewAccount());
            Authorize(List(name).Single(), "2");
            Assert.Equal(10, (int)List(name).Single()["reviewStatus"]);
            // The row is read again before each call, because Authorize sends the row's current
            // reviewStatus.
            Authorize(List(name).Single(), "2");
            var approved = List(name).Single();
            Assert.Equal(2, (int)approved["reviewStatus"]);

            string id = (string)approved["BeneficiaryId"];
            // The list's encrypted id is only URL-escaped, not encrypted again.
            Assert.Equal("Beneficiary delete request sent for approval", (string)Api.Get(Master + "DeleteBeneficiaryMasterById?id=" + Uri.EscapeDataString(id) + "&loggedinUserId=" + E("1")));
            Assert.Equal(7, (int)List(name).Single()["reviewStatus"]);
            Authorize(List(name).Single(), "2");
            Assert.Equal(13, (int)List(name).Single()["reviewStatus"]);
            Authorize(List(name).Single(), "2");
            Assert.Empty(List(name));
        }

        /// <summary>
        /// AuthorizeStatus "3" rejects from review status 1 to 3. An unapproved beneficiary is
        /// deleted at once, and a second delete answers "Beneficiary not found".
        /// </summary>
        [Fact]
        public void ReviewSteps_RejectionAndTheDeleteOfAnUnapprovedBeneficiary()
        {
            string name = "Reject " + DateTime.Now.Ticks;
            Save(NewCustomerId(), name, NewAccount());
            var row = List(name).Single();
            // This row is kept and reused below, so the next call sends its old reviewStatus of 1.
            Authorize(row, "3");
            Assert.Equal(3, (int)List(name).Single()["reviewStatus"]);
            Authorize(row, "2"); // the step the page showed has passed: nothing changes
            Assert.Equal(3, (int)List(name).Single()["reviewStatus"]);

            Assert.Equal("Beneficiary deleted successfully", (string)Api.Get(Master + "DeleteBeneficiaryMasterById?id=" + Uri.EscapeDataString((string)row["BeneficiaryId"]) + "&loggedinUserId=" + E("1")));
            Assert.Empty(List(name));
            Assert.Equal("Beneficiary not found", (string)Api.Get(Master + "DeleteBeneficiaryMasterById?id=" + Uri.EscapeDataString((string)row["BeneficiaryId"]) + "&loggedinUserId=" + E("1")));
        }

        /// <summary>
        /// PostFile answers a stored name beginning "benef_". GetAndInsertImportFileData registers
        /// it and lists it first. The expected original name is rebuilt from the part after the
        /// first underscore.
        /// </summary>
        [Fact]
        public void PostFile_StoresTheUploadAndGetAndInsertImportFileDataListsIt()
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "benef.xlsx");
            var response = Api.Send(HttpMethod.Post, Master + "PostFile", Api.AdminToken, form);
            string stored = JToken.Parse(response.Content.ReadAsStringAsync().Result).ToString();
            Assert.StartsWith("benef_", stored);

            var files = Api.Get(Master + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(stored));
            var file = files.First();
            Assert.Equal(stored, (string)file["FileName"]);
            Assert.Equal("benef_" + stored.Split('_')[1] + ".xlsx", (string)file["OriginalFileName"]);

            form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(new byte[] { 4, 5 }), "file", "mivivo.xlsx");
            stored = JToken.Parse(Api.Send(HttpMethod.Post, Benef + "PostFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result).ToString();
            // Without a token the upload route answers 401.
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Send(HttpMethod.Post, Benef + "PostFile", null,
                new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 6 }), "file", "anon.xlsx" } }).StatusCode);
            Assert.Equal(stored, (string)Api.Get(Benef + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(stored)).First()["FileName"]);

            form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(new byte[] { 7, 8, 9 }), "file", "order.pdf");
            // Answers a two-item array: the original name and the saved file's path. The test
            // reads that path directly, so the host must write where the test can read.
            var affidavit = JArray.Parse(Api.Send(HttpMethod.Post, Master + "PostOfficeOrderFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result);
            Assert.Equal("order.pdf", (string)affidavit[0]);
            Assert.Equal(new byte[] { 7, 8, 9 }, File.ReadAllBytes((string)affidavit[1]));
        }

        /// <summary>
        /// The header alone is checked: an unknown column is refused even with no rows.
        /// </summary>
        [Fact]
        public void Upload_RefusesAColumnThatDoesNotBelong()
        {
            var result = (string)Api.Post(Master + "UploadBeneficiaryFromService?headerColumns=" + Uri.EscapeDataString("Customer Name,Shoe Size") + "&UserId=1&FileName=b.xlsx&importId=0",
                new object[0]);
            Assert.Equal("Red,@Shoe Size,  Column does not belong to the table ,<br/>", result);
        }
    

        [Fact]
        public void ValidateIfscBankListAndAccountIfsc_AnswerFromTheBankLookups()
        {
            // An unknown account number yields a null IFSC rather than an error.
            Assert.Equal("LMSB0000001", (string)Api.Get(Master + "fnGetAccountDetails?accountNumber=" + E("100000000001"))["accountIfsc"]);
            Assert.Null((string)Api.Get(Master + "fnGetAccountDetails?accountNumber=" + E("999"))["accountIfsc"]);
            // The check is a POST with a null body, which Api serializes as JSON null; it answers
            // 1 for a known code and 0 for an unknown one.
            Assert.Equal(1, (int)Api.Post(Benef + "valiDateIFSC?IFSC=HDFC0000001", null));
            Assert.Equal(0, (int)Api.Post(Benef + "valiDateIFSC?IFSC=XXXX0000000", null));
            Assert.Contains(Api.Get(Benef + "GetMivivoBankDetails"), b => (string)b["BankName"] == "State Bank of India");
        }

        [Fact]
        public void UploadBenef_RefusesAColumnThatDoesNotBelong()
        {
            // This upload route answers a serialized StringBuilder, so its text is read from
            // m_StringValue.
            var result = Api.Post(Benef + "UploadBenefFromService?headerColumns=" + Uri.EscapeDataString("CustomerName,Colour") + "&UserId=1&FileName=b.xlsx&importId=0", new object[0]);
            Assert.Equal("Red,@Colour,  Column does not belong to the table ,<br/>", (string)result["m_StringValue"]);
        }
    }

    /// <summary>The MIVIVO beneficiaries of api/BenefApi, for customers made by the customers' jobs.</summary>
    public class BeneficiaryFlowTests
    {
        const string Master = "/api/BeneficiaryMasterApi/";
        const string Benef = "/api/BenefApi/";
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// The ticks text from its ninth character on; 18-digit ticks give ten characters. For
        /// example, "638412345678901234" gives "5678901234". It is used to tag every name and code
        /// this class creates.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);
        /// <summary>
        /// Incremented with Interlocked, so each call in the run gets its own number.
        /// </summary>
        static int serial;

        static string E(string plain) { return Uri.EscapeDataString(Enc.EncryptStringAES(plain)); }

        /// <summary>An approved customer (MIVIVO model 2) through the customers' save and authorize jobs: id and name.</summary>
        static Tuple<int, string> ActiveCustomer()
        {
            // Builds a GSTIN from the run and the serial. For example, Run "5678901234" with n 7
            // gives "5678901234007". Its last nine digits are "901234007". The first five digits
            // map to letters from K, giving TKLMN, which is followed by "4007", so the GSTIN is
            // "27TKLMN4007B1Z5".
            int n = System.Threading.Interlocked.Increment(ref serial);
            string name = "Benef Customer " + Run + " " + n;
            var digits = (Run + n.ToString("D3")).Substring(Run.Length + 3 - 9);
            string gstin = "27" + new string(digits.Substring(0, 5).Select(d => (char)('K' + d - '0')).ToArray()) + digits.Substring(5, 4) + "B1Z5";
            // An encrypted "0" CustPkId asks for a new customer. The reply's CustPkId is encrypted
            // and is decrypted below.
            var saved = Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetailsGlms", new
            {
                CustPkId = Api.Field("0"), CustomerType = "DBT", CustomerId = Api.Field("B" + Run + n), BranchName = "Mumbai Main",
                CustomerName = name, GSTIN = gstin, ContactPerson = "Contact", CorporationCode = "BC" + Run + n,
                DateOfEshtablishment = "2001-02-03", Description = "Made by BeneficiaryFlowTests", LoggedInUser = Api.Field("1"),
                Status = "2", ReviewStatus = 0, CountryId = 1, StateId = 1, CityId = 2, ModelType = "2", TransactionProcess = 1,
                numberOfSignatories = 1, accountNumber = Api.Field("5550000" + Run + n), accountHolderName = "Holder", iFSCCode = "LMSB0000001",
            });
            string id = Enc.DecryptStringAES((string)saved["CustPkId"]);
            // Approves the new customer with ReviewStatus 1. The customer-list test then finds the
            // customer with its model type of 2.
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + E("1") + "&AuthorizeStatus=1", new[] { new { CustPkId = id, ReviewStatus = 1 } });
            return Tuple.Create(int.Parse(id), name);
        }

        static object Fields(int customerId, string name, string action, int id = 0)
        {
            // One body for every GetBenef action. add uses BeneficiaryId 0, update and delete pass
            // the real id, and only get sets filterNm, which makes the reply a name-filtered page.
            return new
            {
                userId = Api.Field("1"), Action = action, BeneficiaryId = id, CustomerId = customerId, OrgIdCd = "AG" + Run, OrgIdNm = "Agency",
                OrgIdSchmeCd = "SCH1", CstmrPrTryId = "SS" + Run, CPSMSId = "", Tp = "IND", Titl = "Mr", Nm = name, NmRegLang = "",
                AdrLine1 = "1 Main Road", AdrLine2 = "", AdrLine3 = "", LctnCd = "556101", TwnCd = "", BlokCd = "4327", SubDvsnCd = "4327",
                DstCd = "519", PrvcCd = "27", CtryCd = "91", PstCd = "411001", Gendr = "M", BirthDt = "1990-01-02", ReltnCd = "F",
                ReltnNm = "Father", ReltnNmRegLang = "", Ctg = "GEN", Rlg = "", YrOfPs = "", PhneNb = "", MobNb = "9876543210",
                EmailAdr = "", BICFI = "LMS Bank", BrnchId = "LMSB0000002", BBAN = "3330" + Run, SOSE = "", PageNo = 1, PageSize = 50,
                filterNm = action == "get" ? name : null
            };
        }

        /// <summary>
        /// The add reply is the page's list; the new row is picked out by its run-tagged name.
        /// </summary>
        static JToken Add(int customerId, string name) { return Api.Post(Benef + "GetBenef", Fields(customerId, name, "add"))["Benef"].First(b => (string)b["Nm"] == name); }

        static JToken Find(int customerId, string name)
        {
            // Null when nothing matches the name; throws if more than one row does.
            return Api.Post(Benef + "GetBenef", Fields(customerId, name, "get"))["Benef"].SingleOrDefault();
        }

        static JToken Decide(int id, string approveReject)
        {
            // selectedIds is "AllUnchecked," followed by the id. The reply lists the rows the
            // decision changed and is empty when none changed.
            return Api.Post(Benef + "ApproveReject?userId=" + E("1") + "&selectedIds=AllUnchecked," + id + "&approveReject=" + approveReject, new { PageNo = 1, PageSize = 50 });
        }

        [Fact]
        public void CustomerLists_GiveTheApprovedCustomerAndItsModel()
        {
            var customer = ActiveCustomer();
            var listed = Api.Get(Benef + "GetCustomerListForBenef?userId=" + E("1")).Single(c => (string)c["Customername"] == customer.Item2);
            Assert.Equal(customer.Item1.ToString(), Enc.DecryptStringAES((string)listed["CustPkId"]));
            Assert.Equal(2, (int)listed["ModelType"]);
            Assert.Contains(Api.Get(Master + "GetCustomerListForBenef?userId=" + E("1")), c => (string)c["Customername"] == customer.Item2);
        }

        [Fact]
        public void AddUpdateAndDelete_WaitForApprovalAndKeepAnAuditTrail()
        {
            var customer = ActiveCustomer();
            string name = "Ravi " + Run;
            var added = Add(customer.Item1, name);
            // In this API the id is a plain integer, unlike the encrypted ids of the master page.
            int id = (int)added["BeneficiaryId"];
            // The purpose code follows the action: A after add, U after update and D after delete,
            // each still pending approval.
            Assert.Equal("A", (string)added["CstmrPurpCd"]);
            Assert.Equal(customer.Item2, (string)added["CustomerName"]);
            var listed = Find(customer.Item1, name);
            Assert.Equal("Pending Approval", (string)listed["status"]);
            Assert.Equal(1, (int)listed["canApproveRecord"]);

            Api.Post(Benef + "GetBenef", Fields(customer.Item1, name + " K", "update", id));
            listed = Find(customer.Item1, name + " K");
            Assert.Equal("U", (string)listed["CstmrPurpCd"]);
            Assert.Equal("Pending Approval", (string)listed["status"]);
            // One audit row exists after the single update; count(*) is read as a long, hence 1L.
            Assert.Equal(1L, UserDb.Scalar("select count(*) from beneficiaryaudittrail where beneficiaryid = :0", id));

            Api.Post(Benef + "GetBenef", Fields(customer.Item1, name + " K", "delete", id));
            Assert.Equal("D", (string)Find(customer.Item1, name + " K")["CstmrPurpCd"]);
        }

        /// <summary>
        /// A rejected row stays rejected, and a later approval of it changes nothing. An approved
        /// row is marked executed and is written into a file registered in sftpfileregister, whose
        /// path is relative to the source tree four levels above the test binaries.
        /// </summary>
        [Fact]
        public void ApproveReject_AnApprovedOneGoesIntoTheCpsmsFileAndARejectedOneStays()
        {
            var customer = ActiveCustomer();
            int yes = (int)Add(customer.Item1, "Yes " + Run)["BeneficiaryId"];
            int no = (int)Add(customer.Item1, "No " + Run)["BeneficiaryId"];

            Assert.Equal("Rejected", (string)Decide(no, "R").Single()["status"]);
            Assert.Empty(Decide(no, "A"));
            Assert.Equal("Rejected", (string)Find(customer.Item1, "No " + Run)["status"]);

            Decide(yes, "A");
            var pushed = Find(customer.Item1, "Yes " + Run);
            Assert.Equal("Pushed to mivivo queue", (string)pushed["status"]);
            Assert.Equal(1, (int)pushed["isExecuted"]);
            string file = (string)UserDb.Scalar("select filestoragepath from sftpfileregister where fileid = :0", (int)pushed["fileId"]);
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));  // the host runs in the tree
            string xml = File.ReadAllText(Path.Combine(root, file));
            Assert.Contains("<Nm>Yes " + Run + "</Nm>", xml);
            // Whitespace and line breaks are removed before comparing, and the id is zero-padded
            // to twelve digits: id 345 gives "GLMS000000000345".
            Assert.Contains("<PrTry><Id>GLMS" + yes.ToString().PadLeft(12, '0') + "</Id>", xml.Replace("\r", "").Replace("\n", "").Replace(" ", ""));

            // Only the approved beneficiary is offered for payments.
            var payable = Api.Get(Benef + "GetCustomGetBeneficiaryForPayments?cid=" + E(customer.Item1.ToString()));
            Assert.Equal(yes.ToString(), Enc.DecryptStringAES((string)payable.Single()["beneficiaryId"]));
        }

        [Fact]
        public void MivivoErrors_AreNumberedOneALine()
        {
            var customer = ActiveCustomer();
            int id = (int)Add(customer.Item1, "Err " + Run)["BeneficiaryId"];
            // MIVIVO's reply is read by no job of this API: its reasons are written as that reader would.
            UserDb.Scalar("update beneficiary set mivivoerrors = :0 where beneficiaryid = :1 returning beneficiaryid", "Invalid IFSC|Name mismatch", id);
            // The stored reasons are separated by "|"; the download numbers them from 1, one
            // reason per line.
            Assert.Equal("1: Invalid IFSC" + Environment.NewLine + "2: Name mismatch" + Environment.NewLine,
                (string)Api.Get(Benef + "DownloadBeneficiaryMivivoErrors?BeneficiaryId=" + E(id.ToString())));
        }

        /// <summary>An upload's import id through PostFile and GetAndInsertImportFileData.</summary>
        static int ImportId(string controller) { return (int)Imports(controller).First()["ImportId"]; }

        /// <summary>The user's uploads, newest first, after one more file.</summary>
        static JToken Imports(string controller)
        {
            // Uploads a one-byte file and registers it. The first row answered is taken as that
            // new upload's row.
            var form = new System.Net.Http.MultipartFormDataContent();
            form.Add(new System.Net.Http.ByteArrayContent(new byte[] { 1 }), "file", "upload.xlsx");
            string stored = JToken.Parse(Api.Send(System.Net.Http.HttpMethod.Post, controller + "PostFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result).ToString();
            return Api.Get(controller + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(stored));
        }

        /// <summary>
        /// BirthDate goes in as dd-MM-yyyy and is stored as yyyy-MM-dd, which the import test
        /// checks. The district is the first one listed for state 27.
        /// </summary>
        static object MasterRow(string customer, string name, string mobile)
        {
            return new
            {
                CustomerName = customer, BeneficiaryTitle = "Ms", BeneficiaryName = name, Gender = "F", BirthDate = "17-05-1990",
                Email = "asha@example.com", BankName = "LMS Bank", IFSCCode = "LMSB0000002", BankAccountNumber = "7770" + Run,
                AadharNumber = "123412341234", MobileNumber = mobile, StateLGDCode = "27",
                DistrictLGDCode = (string)Api.Get(Master + "GetDistrictCodeList?statelgdcode=27").First()["districtlgdcode"],
                Address = "2 Hill Road", PinCode = "411005"
            };
        }

        /// <summary>
        /// One bad row (mobile "98765") refuses the whole two-row file, with the reason prefixed 3.
        /// The import is marked "Processed with errors", and the reasons file under FailureDetail
        /// holds them. A single valid row then imports as pending, with review status 1.
        /// </summary>
        [Fact]
        public void MasterUpload_ImportsOnlyWhenEveryRowIsValidAndFilesTheErrors()
        {
            var customer = ActiveCustomer();
            string name = "Upload " + Run, header = Uri.EscapeDataString("Customer Name,Beneficiary Name,Gender,Birth Date,Bank Name,IFSC Code,Bank Account Number,Mobile Number,State Code,District Code");
            int import = ImportId(Master);
            string refused = (string)Api.Post(Master + "UploadBeneficiaryFromService?headerColumns=" + header + "&UserId=1&FileName=upload.xlsx&importId=" + import,
                new[] { MasterRow(customer.Item2, name, "9876543210"), MasterRow(customer.Item2, name + " B", "98765") });
            Assert.StartsWith("Red,@Records 0 / 2 imported", refused);
            Assert.Contains("3 Mobile Number length should be 10.", refused);
            // Imports uploads one more file first, so the import is found by its id and not by
            // position.
            var file = Imports(Master).First(f => (int)f["ImportId"] == import);
            Assert.Equal("Processed with errors", (string)file["Status"]);
            Assert.Contains("Mobile Number length should be 10.", File.ReadAllText(Path.Combine(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../..")), (string)file["FailureDetail"])));

            string imported = (string)Api.Post(Master + "UploadBeneficiaryFromService?headerColumns=" + header + "&UserId=1&FileName=upload.xlsx&importId=" + ImportId(Master),
                new[] { MasterRow(customer.Item2, name, "9876543210") });
            Assert.Equal("Green,@Records 1 / 1 imported,<br/>", imported);
            var row = Api.Get(Master + "GetBeneficiaryData?userId=" + E("1") + "&BeneficiaryId=&PageNo=" + E("1") + "&PageSize=" + E("10") + "&Customername=" + E(customer.Item2)
                + "&BeneficiaryName=" + E(name) + "&BankName=&AccountNumber=&CreatedBy=&CreatedDate=&RequestType=&Status=&SortOrder=&flag=").Single();
            Assert.Equal(1, (int)row["reviewStatus"]);
            Assert.Equal("1990-05-17", Enc.DecryptStringAES((string)row["BirthDate"]));
        }

        /// <summary>
        /// An upload row for BenefApi; CtryCd is the country code that the column "Country (must be
        /// 91)" checks.
        /// </summary>
        static object BenefRow(string customer, string name, string country)
        {
            return new
            {
                ExistingBeneficiaryinMIVIVO = "No", CPSMSId = "", CustomerName = customer, OrgIdCd = "AG" + Run, OrgIdNm = "Agency", OrgIdSchmeCd = "SCH1",
                CstmrPrTryId = "SS" + Run, Tp = "IND", Titl = "Mr", Nm = name, NmRegLang = "", AdrLine1 = "1 Main Road", AdrLine2 = "", AdrLine3 = "",
                LctnCd = "556101", TwnCd = "", BlokCd = "", SubDvsnCd = "", PrvcCd = "27",
                DstCd = (string)Api.Get(Master + "GetDistrictCodeList?statelgdcode=27").First()["districtlgdcode"],
                CtryCd = country, PstCd = "411001", Gendr = "M", BirthDt = "1990-01-02", ReltnCd = "F", ReltnNm = "Father", ReltnNmRegLang = "",
                Ctg = "GEN", Rlg = "", YrOfPs = "", PhneNb = "", MobNb = "9876543210", EmailAdr = "", BICFI = "LMS Bank", BrnchId = "LMSB0000002",
                BBAN = "4440" + Run, SOSE = ""
            };
        }

        [Fact]
        public void BenefUpload_AddsValidRowsThatStartTheirWorkflowAndRefusesAWrongCountry()
        {
            var customer = ActiveCustomer();
            string header = Uri.EscapeDataString("ExistingBeneficiaryinMIVIVO,CustomerName,AgencyID,SchemeCode,BeneficiaryName,StateLGDCode,DistrictLGDCode,Country (must be 91),BankAccountNumber");
            // Import id 0 is used for the refused run; the country code 92 keeps the row from
            // being added.
            var refused = Api.Post(Benef + "UploadBenefFromService?headerColumns=" + header + "&UserId=1&FileName=benef.xlsx&importId=0",
                new[] { BenefRow(customer.Item2, "Up " + Run, "92") });
            Assert.Contains("1 Country code should be 91.", (string)refused["m_StringValue"]);
            Assert.Null(Find(customer.Item1, "Up " + Run));

            var imported = Api.Post(Benef + "UploadBenefFromService?headerColumns=" + header + "&UserId=1&FileName=benef.xlsx&importId=" + ImportId(Benef),
                new[] { BenefRow(customer.Item2, "Up " + Run, "91") });
            // After a valid upload the row is pending and can be approved, the same as a row added
            // through the form.
            Assert.Equal("Green,@Records 1 / 1 imported,<br/>", (string)imported["m_StringValue"]);
            var listed = Find(customer.Item1, "Up " + Run);
            Assert.Equal("Pending Approval", (string)listed["status"]);
            Assert.Equal(1, (int)listed["canApproveRecord"]);
        }

        static object Stage(int customerId, int number, string name, int afterRejection)
        {
            // stageNumberAfterRejection names the stage a rejected record returns to, and
            // workflowParamaters names the role that may act.
            return new
            {
                workFlowModuleId = 17, workFlowRoleId = 0, workFlowStageName = name, workFlowStageNumber = number, approveButtonName = "Approve",
                rejectButtonName = "Reject", stageNumberAfterRejection = afterRejection, workflowParamaters = new[] { "Administrator" },
                enLoginUserId = Api.Field("1"), customerId = customerId
            };
        }

        [Fact]
        public void ConfiguredWorkflow_MovesStageByStageAndOneUserApprovesOnce()
        {
            var customer = ActiveCustomer();
            // Three stages for this customer: Maker returns to 0, Checker to 1 and Approver to 2.
            Api.Post("/api/WorkFlowConfigApi/SendWorkflowConfig", new[]
            {
                Stage(customer.Item1, 1, "Maker", 0), Stage(customer.Item1, 2, "Checker " + Run, 1), Stage(customer.Item1, 3, "Approver " + Run, 2)
            });
            // Keeps names without spaces, this run's stage names and "Pending Approval", dropping
            // other runs' stage names, then checks their order.
            Assert.Equal(new[] { "Checker " + Run, "Approver " + Run, "Pending Approval", "Approved", "Rejected" },
                Api.Get(Benef + "GetWorkflowStageNames?moduleName=Beneficiaries").Select(s => (string)s).Where(s => !s.Contains(" ") || s.EndsWith(Run) || s == "Pending Approval").ToArray());

            var page = Api.Post(Benef + "GetBenef", Fields(customer.Item1, "Staged " + Run, "add"));
            Assert.Equal("1", (string)page["canUserCreate"]);
            // A customer with no configured stages gets canUserCreate "0".
            Assert.Equal("0", (string)Api.Post(Benef + "GetBenef", Fields(ActiveCustomer().Item1, "Free " + Run, "add"))["canUserCreate"]);  // no stages
            int id = (int)page["Benef"].First(b => (string)b["Nm"] == "Staged " + Run)["BeneficiaryId"];
            var row = Find(customer.Item1, "Staged " + Run);
            Assert.Equal("Checker " + Run, (string)row["status"]);
            Assert.Equal(2, (int)row["workflowStageNumber"]);
            Assert.Equal(1, (int)row["canApproveRecord"]);

            // Approving at the checker stage (2) moves the row to the approver stage (3).
            Assert.Equal("Approver " + Run, (string)Decide(id, "A").Single()["status"]);
            row = Find(customer.Item1, "Staged " + Run);
            Assert.Equal(3, (int)row["workflowStageNumber"]);
            Assert.Equal(0, (int)row["canApproveRecord"]);  // approved at the stage before
            // The same user cannot approve again at the next stage, and Execute changes nothing
            // either.
            Assert.Empty(Decide(id, "A"));
            Assert.Empty(Api.Post(Benef + "Execute?userId=" + E("1") + "&selectedIds=AllUnchecked," + id, new { PageNo = 1, PageSize = 50 }));
            Assert.Equal("Approver " + Run, (string)Find(customer.Item1, "Staged " + Run)["status"]);

            // a rejection at the checker's stage sends the record back to the stage it names (the maker's);
            // the page shows it rejected, and the user who rejected it may not act on it
            int back = (int)Add(customer.Item1, "Back " + Run)["BeneficiaryId"];
            // Rejecting at the checker stage sends the row to stage 1, which
            // stageNumberAfterRejection named.
            Assert.Equal("Rejected", (string)Decide(back, "R").Single()["status"]);
            row = Find(customer.Item1, "Back " + Run);
            Assert.Equal(1, (int)row["workflowStageNumber"]);
            Assert.Equal(0, (int)row["canApproveRecord"]);
        }

        [Fact]
        public void CustomerUsers_SeeOnlyTheirCustomersAndTheirBeneficiaries()
        {
            var mine = ActiveCustomer();
            var other = ActiveCustomer();
            Add(mine.Item1, "Mine " + Run);
            Add(other.Item1, "Other " + Run);
            // Tags the user's name, email and mobile with the run and a serial. The mobile is "6"
            // plus the tag's last nine characters: tag "56789012348" gives "6789012348".
            string tag = Run + System.Threading.Interlocked.Increment(ref serial);
            var user = Api.Post("/api/UserMasterApi/SaveUserMasterDetails", new JObject
            {
                ["UserId"] = "0", ["RoleId"] = new JArray(new JObject { ["RoleId"] = "1" }), ["UserName"] = "B" + tag, ["FirstName"] = "B" + tag,
                ["MiddleName"] = "", ["LastName"] = "Tester", ["Password"] = "Welcome@123", ["Gender"] = "F", ["BirthDate"] = "1990-05-01",
                ["EmailId"] = "b" + tag + "@benef.test", ["EmailId2"] = "", ["AdUserId"] = "", ["MobileNumber"] = "6" + tag.PadLeft(9, '0').Substring(tag.Length > 9 ? tag.Length - 9 : 0),
                ["AltMobileNumber"] = "", ["TransactionLimit"] = "5000", ["CountryId"] = 1, ["StateId"] = 1, ["CityId"] = 1, ["Pincode"] = "400001",
                ["IsActive"] = "1", ["limit"] = "", ["UserType"] = "2", ["BankCorpUser"] = "0", ["BranchUser"] = "0", ["CreatedBy"] = Api.Field("1"),
                ["UpdatedBy"] = Api.Field("1"), ["loggedInUser"] = Api.Field("1"), ["reviewStatus"] = 1, ["NetBankingLoginId"] = "", ["ULBID"] = "",
                ["ULBChildID"] = "", ["EMPDESIGNATION"] = "Clerk", ["EMPGRADE"] = "A", ["AssociatedAcNoCustomer"] = new JArray()
            });
            string userId = Enc.DecryptStringAES((string)user["UserId"]);
            // Links the new user to one customer only, and the lists below are limited to it.
            Api.Post("/api/UserMasterApi/AddUpadateUserCustomer", new
            {
                UserId = int.Parse(userId), CustomerId = 0, UserCustomerlist = new[] { new { UserId = userId, CustomerId = mine.Item1.ToString() } }
            });

            // The customer user sees only the linked customer and its beneficiaries, while the
            // admin still sees the other customer.
            Assert.Equal(new[] { mine.Item2 }, Api.Get(Benef + "GetCustomerListForBenef?userId=" + E(userId)).Select(c => (string)c["Customername"]).ToArray());
            var seen = Api.Post(Benef + "GetBenef", new { userId = Api.Field(userId), Action = "get", PageNo = 1, PageSize = 500 })["Benef"].Select(b => (string)b["Nm"]).ToList();
            Assert.Contains("Mine " + Run, seen);
            Assert.DoesNotContain("Other " + Run, seen);
            Assert.Contains(Api.Get(Benef + "GetCustomerListForBenef?userId=" + E("1")), c => (string)c["Customername"] == other.Item2);
        }
    }
}
