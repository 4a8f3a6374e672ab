/*
 * Integration tests drive the vendor beneficiary API and the vendor API over HTTP, then check the
 * results through further API reads and direct queries on the user database. VendorData holds
 * state shared by all tests of a run: the encryptor, a run suffix taken from the clock, a call
 * counter, and the Pune district code read once after the LGD codes are loaded. Its ActiveCustomer
 * saves and authorizes a new customer, so each test owns its customer. Query values go out through
 * E, which encrypts and then URL-escapes, and encrypted reply fields are read back with D. Files
 * that the host writes are read from the source tree root, four directories above the test binary.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>Customers of the vendor tests, made by the customers' own save and authorize jobs.</summary>
    static class VendorData
    {
        /// <summary>
        /// Shared by E, D and ActiveCustomer, so every helper encrypts and decrypts with the same
        /// instance.
        /// </summary>
        public static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// The tick count is cut from index 8 on, which keeps its fastest-changing digits. For
        /// present-day clocks the count has 18 digits, so Run has 10, and names built from it
        /// differ from one run to the next.
        /// </summary>
        public static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);
        /// <summary>
        /// Counter behind ActiveCustomer; each call takes the next value so that customers made in
        /// one run get distinct names and codes.
        /// </summary>
        static int serial;

        /// <summary>The LGD codes of MIVIVO's LocationAPI (the gateway stand-in), brought in by UpdateLGDCode.</summary>
        static readonly bool LgdLoaded = (string)Api.Get("/api/BenefApi/UpdateLGDCode") == "";
        /// <summary>
        /// Relies on LgdLoaded being initialized first: static initializers run in declaration
        /// order, so UpdateLGDCode has already run when this district list is read. First throws if
        /// no district of state 27 is named Pune, which stops every test that touches VendorData.
        /// </summary>
        public static readonly string Pune = (string)Api.Get("/api/VndrApi/GetDistrictCodeList?statelgdcode=27").First(d => (string)d["districtname"] == "Pune")["districtlgdcode"];

        /// <summary>
        /// The value is encrypted and then escaped, so any character of the cipher text that is
        /// reserved in a URL survives the query string.
        /// </summary>
        public static string E(string plain) { return Uri.EscapeDataString(Enc.EncryptStringAES(plain)); }
        /// <summary>
        /// Takes the token as a string before decrypting, so a reply field must hold the cipher
        /// text as a plain JSON string.
        /// </summary>
        public static string D(JToken cipher) { return Enc.DecryptStringAES((string)cipher); }

        /// <summary>An approved customer (MIVIVO model 2): id and name.</summary>
        public static Tuple<int, string> ActiveCustomer()
        {
            // Interlocked keeps the numbers distinct when xUnit runs test classes in parallel and
            // two of them create customers at once.
            int n = System.Threading.Interlocked.Increment(ref serial);
            string name = "Vendor Customer " + Run + " " + n;
            // Keeps the last nine characters of Run followed by n as three digits. With a 10-digit
            // Run and n = 1, the string "…0001" has 13 characters, and Substring(4) returns its
            // last 9. Past n = 999 the padding grows, but only the first nine characters are used
            // below.
            var digits = (Run + n.ToString("D3")).Substring(Run.Length + 3 - 9);
            // Builds a 15-character GSTIN in the public layout: state code 27, a PAN-shaped block
            // of five letters, four digits and V, then 1Z5. Each of the first five digits maps to
            // a letter (0→A … 9→J). For the digits 123456789 the result is 27BCDEF6789V1Z5.
            string gstin = "27" + new string(digits.Substring(0, 5).Select(d => (char)('A' + d - '0')).ToArray()) + digits.Substring(5, 4) + "V1Z5";
            // CustPkId "0" asks for a new customer. ModelType "2" is the model that the vendor
            // lookup test later expects to read back as 2.
            var saved = Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetailsGlms", new
            {
                CustPkId = Api.Field("0"), CustomerType = "DBT", CustomerId = Api.Field("V" + Run + n), BranchName = "Mumbai Main",
                CustomerName = name, GSTIN = gstin, ContactPerson = "Contact", CorporationCode = "VC" + Run + n,
                DateOfEshtablishment = "2001-02-03", Description = "Made by VendorTests", LoggedInUser = Api.Field("1"),
                Status = "2", ReviewStatus = 0, CountryId = 1, StateId = 1, CityId = 2, ModelType = "2", TransactionProcess = 1,
                numberOfSignatories = 1, accountNumber = Api.Field("5560000" + Run + n), accountHolderName = "Holder", iFSCCode = "LMSB0000001",
            });
            // The save reply returns the new key encrypted.
            string id = Enc.DecryptStringAES((string)saved["CustPkId"]);
            // Approves the saved customer in bulk. The user id in the query is encrypted, while
            // the body carries the plain key and review status 1.
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + E("1") + "&AuthorizeStatus=1", new[] { new { CustPkId = id, ReviewStatus = 1 } });
            // int.Parse throws if the decrypted key is not a number, which fails the calling test
            // at once.
            return Tuple.Create(int.Parse(id), name);
        }

        /// <summary>
        /// Uploads a three-byte file under the given name with the admin token. It returns the
        /// reply text; for a JSON string reply, ToString gives the bare value. The tests treat that
        /// value as the stored file name when they register the import.
        /// </summary>
        public static string PostFile(string route, string name)
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", name);
            var response = Api.Send(HttpMethod.Post, route, Api.AdminToken, form);
            // Reading .Result blocks until the body has arrived, so the caller always gets the
            // complete reply.
            return JToken.Parse(response.Content.ReadAsStringAsync().Result).ToString();
        }
    }

    /// <summary>api/VendorBeneficiaryMasterApi: vendor beneficiaries, kept in the beneficiary master.</summary>
    public class VendorBeneficiaryTests
    {
        const string Master = "/api/VendorBeneficiaryMasterApi/";
        /// <summary>
        /// One generator for the class, used to spread customer ids over 700000–799999 so reruns
        /// seldom meet rows from earlier runs.
        /// </summary>
        static readonly Random Rnd = new Random();
        static string E(string plain) { return VendorData.E(plain); }
        static string D(JToken cipher) { return VendorData.D(cipher); }
        /// <summary>
        /// At most 14 digits, from the clock. Two calls within the same tick return the same
        /// account, so each test calls it once per beneficiary.
        /// </summary>
        static string NewAccount() { return (DateTime.Now.Ticks % 100000000000000L).ToString(); }

        /// <summary>
        /// An empty id saves a new beneficiary, and a decrypted existing id updates that one. Every
        /// other field is fixed, so tests vary only the customer, name and account.
        /// </summary>
        static JToken Save(int customerId, string name, string account, string id = "")
        {
            return Api.Post(Master + "SaveBeneficiaryMasterDetails", new
            {
                BeneficiaryId = id, CustomerId = customerId.ToString(), CustomerName = "Customer " + customerId,
                BeneficiaryTitle = "M/s", BeneficiaryName = name, Gender = "M", BirthDate = "1985-03-04",
                MobileNumber = "9876501234", Email = "vendor@example.com", BankName = "State Bank", IFSCCode = "SBIN0000300",
                BankAccountNumber = account, AadharNumber = "123412341234", StateLGDCode = "27", DistrictLGDCode = VendorData.Pune,
                BlockLGDCode = "4327", PanchayatLGDCode = "180001", PinCode = "411001", Address = "2 Market Road",
                IsActive = "1", loggedInUser = Api.Field("1")
            });
        }

        /// <summary>
        /// Lists page 1, at up to 10 rows, filtered only by the encrypted beneficiary name. Tests
        /// call Single or Empty on the result, so each test uses a name containing the current
        /// ticks.
        /// </summary>
        static JToken List(string name)
        {
            return Api.Get(Master + "GetBeneficiaryData?userId=" + E("1") + "&BeneficiaryId=&PageNo=" + E("1") + "&PageSize=" + E("10")
                + "&Customername=&BeneficiaryName=" + E(name) + "&BankName=&AccountNumber=&CreatedBy=&CreatedDate=&RequestType=&Status=&SortOrder=&flag=");
        }

        /// <summary>
        /// Sends back the row's BeneficiaryId exactly as listed, still encrypted, together with its
        /// current reviewStatus. The authorize status itself is encrypted in the query.
        /// </summary>
        static void Authorize(JToken row, string status)
        {
            Api.Post(Master + "BulkBeneficiaryAuthorize?UserID=" + E("1") + "&AuthorizeStatus=" + E(status),
                new[] { new { BeneficiaryId = (string)row["BeneficiaryId"], reviewStatus = (int)row["reviewStatus"] } });
        }

        [Fact]
        public void SaveListViewEditExportAndDelete_AVendorBeneficiary()
        {
            // A random customer, so the account-and-IFSC duplicate rule does not see beneficiaries
            // left by other tests.
            int customer = 700000 + Rnd.Next(100000);
            string name = "Vendor Asha " + DateTime.Now.Ticks, account = NewAccount();
            var saved = Save(customer, name, account);
            Assert.Equal("Vendor Beneficiary details saved successfully", (string)saved["msg"]);
            string id = D(saved["BeneficiaryId"]);

            // Single also proves that the save created exactly one row under this name.
            var row = List(name).Single();
            Assert.Equal(account, D(row["BankAccountNumber"]));
            // District and block names come back resolved from the LGD codes that Save sent.
            Assert.Equal("Pune", (string)row["DistrictName"]);
            Assert.Equal("Haveli", (string)row["BlockName"]);
            Assert.Equal(1, (int)row["BeneficiarylistCount"]);
            // The edit view returns the birth date encrypted, and the date keeps the format it was
            // saved in.
            Assert.Equal("1985-03-04", D(Api.Get(Master + "GetEditedBeneficiaryData?beneficiaryId=" + E(id) + "&flag=").Single()["BirthDate"]));

            // Passing the decrypted id makes the same save route update instead of insert, which
            // the changed message shows.
            Assert.Equal("Vendor Beneficiary details updated successfully", (string)Save(customer, name + " K", account, id)["msg"]);
            // List(name) still finds the renamed row because the new name starts with the old one
            // and the name filter matches it.
            Assert.Equal(name + " K", D(List(name).Single()["BeneficiaryName"]));
            // One history row is expected for the creation and one for the update, both by the
            // admin user.
            var history = Api.Get(Master + "GetCreatedNUpdatedBeneficiaryMaster?BeneficiaryId=" + E(id));
            Assert.Equal("System Administrator", (string)history[0]["UserName"]);
            Assert.Equal("System Administrator", (string)history[1]["UserName"]);

            Assert.Contains(Api.Get(Master + "GetBeneficiaryListForExport?UserId=" + E("1")), b => D(b["BeneficiaryId"]) == id);
            // This lookup takes the account and customer in plain text. For an existing match it
            // returns the beneficiary key, compared here with the decrypted id.
            Assert.Equal(int.Parse(id), (int)Api.Get(Master + "IFBENEFICIARYEXISTS?BankAccountNumber=" + account + "&CustomerId=" + customer + "&IFSCCode=SBIN0000300"));

            // A beneficiary that was never approved is deleted outright. The second call at the
            // end shows that the row is gone.
            Assert.Equal("Vendor Beneficiary deleted successfully", (string)Api.Get(Master + "DeleteBeneficiaryMasterById?id=" + E(id) + "&loggedinUserId=" + E("1")));
            Assert.Empty(List(name));
            Assert.Equal("Vendor Beneficiary not found", (string)Api.Get(Master + "DeleteBeneficiaryMasterById?id=" + E(id) + "&loggedinUserId=" + E("1")));
        }

        [Fact]
        public void Save_RefusesTheSameAccountAndIfscTwiceForOneCustomer()
        {
            int customer = 700000 + Rnd.Next(100000);
            string account = NewAccount();
            Save(customer, "First " + account, account);
            // Same customer, account and IFSC, with a different name: the save is refused, and the
            // check below shows that no row was written.
            Assert.Equal("Vendor Beneficiary with this Bank Account Number and IFSC Code already exists", (string)Save(customer, "Second " + account, account)["msg"]);
            Assert.Empty(List("Second " + account));
        }

        [Fact]
        public void BulkAuthorize_CustomerThenBankApproveAndADeleteRequestWaitsForThem()
        {
            string name = "Vendor Review " + DateTime.Now.Ticks;
            Save(700000 + Rnd.Next(100000), name, NewAccount());
            // The first authorize ("2") moves the new row to reviewStatus 10, and the second
            // authorize moves it to 2. Every step re-lists the row, so it sends the current
            // status.
            Authorize(List(name).Single(), "2");
            Assert.Equal(10, (int)List(name).Single()["reviewStatus"]);
            Authorize(List(name).Single(), "2");
            var approved = List(name).Single();
            Assert.Equal(2, (int)approved["reviewStatus"]);

            // The listed id is already encrypted, so it is only escaped. Deleting an approved row
            // opens a request, status 7, instead of removing the row.
            Assert.Equal("Vendor Beneficiary delete request sent for approval",
                (string)Api.Get(Master + "DeleteBeneficiaryMasterById?id=" + Uri.EscapeDataString((string)approved["BeneficiaryId"]) + "&loggedinUserId=" + E("1")));
            Assert.Equal(7, (int)List(name).Single()["reviewStatus"]);
            // Authorize status "3" on the delete request returns the row to status 2, and the
            // beneficiary stays.
            Authorize(List(name).Single(), "3");
            Assert.Equal(2, (int)List(name).Single()["reviewStatus"]);
        }

        [Fact]
        public void Lookups_StatesDistrictsBlocksPanchayatsCustomersAndAccountIfsc()
        {
            // First use of VendorData in this class, so its static fields, the LGD load among
            // them, are set no later than here. The lookups below depend on that data.
            var customer = VendorData.ActiveCustomer();
            Assert.Contains(Api.Get(Master + "GetStateCodeList"), s => (int)s["statelgdcode"] == 27);
            Assert.Contains(Api.Get(Master + "GetDistrictCodeList?statelgdcode=27"), d => (string)d["districtname"] == "Nagpur");
            Assert.Contains(Api.Get(Master + "GetBlockCodeList?distLGD=518"), b => (string)b["blockname"] == "Kamptee");
            Assert.Equal("Koradi", (string)Api.Get(Master + "GetPanchayatCodeList?blockLGD=4301").Single()["panchayatName"]);
            // Single fails if the new customer is missing from this list or listed twice. CustPkId
            // comes back encrypted.
            var listed = Api.Get(Master + "GetCustomerListForBenef?userId=" + E("1")).Single(c => (string)c["Customername"] == customer.Item2);
            Assert.Equal(customer.Item1.ToString(), D(listed["CustPkId"]));
            // Picks any account in finaclegam that has an IFSC, and lowest by account number so
            // repeated runs use the same row. The API must report that same IFSC.
            string account = (string)UserDb.Scalar("select foracid from finaclegam where ifsc_code is not null order by foracid limit 1");
            string ifsc = (string)UserDb.Scalar("select ifsc_code from finaclegam where foracid = :0", account);
            Assert.Equal(ifsc, (string)Api.Get(Master + "fnGetAccountDetails?accountNumber=" + E(account))["accountIfsc"]);
        }

        [Fact]
        public void Files_PostFileListsTheImportAndPostOfficeOrderFileKeepsTheAffidavit()
        {
            string stored = VendorData.PostFile(Master + "PostFile", "vendorbenef.xlsx");
            // Registering the upload returns the import rows, and the first one carries the stored
            // file name.
            var file = Api.Get(Master + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(stored)).First();
            Assert.Equal(stored, (string)file["FileName"]);

            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(new byte[] { 7, 8, 9 }), "file", "order.pdf");
            // The reply is a two-element array of the original name and the path where the bytes
            // were written. The test reads that path directly, so the host must share this file
            // system.
            var kept = JToken.Parse(Api.Send(HttpMethod.Post, Master + "PostOfficeOrderFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result);
            Assert.Equal("order.pdf", (string)kept[0]);
            Assert.Equal(new byte[] { 7, 8, 9 }, File.ReadAllBytes((string)kept[1]));
        }

        [Fact]
        public void Upload_ImportsCheckedRowsAndReportsTheOthers()
        {
            var customer = VendorData.ActiveCustomer();
            string stored = VendorData.PostFile(Master + "PostFile", "vendorup.xlsx");
            int importId = (int)Api.Get(Master + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(stored)).First()["ImportId"];
            string name = "Upload Vendor " + DateTime.Now.Ticks, account = NewAccount();
            // Builds one upload row. The birth date here is in day-month-year order, unlike the
            // save route. Every row shares the same account.
            Func<string, string, object> row = (n, gender) => new
            {
                CustomerName = customer.Item2, BeneficiaryTitle = "M/s", BeneficiaryName = n, Gender = gender, BirthDate = "04-03-1985",
                Email = "", BankName = "State Bank", IFSCCode = "SBIN0000300", BankAccountNumber = account, AadharNumber = "",
                MobileNumber = "9876501234", StateLGDCode = "27", DistrictLGDCode = VendorData.Pune, Address = "3 Lane", PinCode = "411001"
            };
            // The column names the upload checks against, sent escaped because of their spaces and
            // commas.
            string header = Uri.EscapeDataString("Customer Name,Beneficiary Name,Gender,Bank Name,IFSC Code,Bank Account Number,Mobile Number,State Code,District Code");
            string query = "UploadBeneficiaryFromService?headerColumns=" + header + "&UserId=1&FileName=vendorup.xlsx&importId=";

            // With the real import id, a valid row is imported and the import record is marked
            // Processed.
            Assert.Equal("Green,@Records 1 / 1 imported,<br/>", (string)Api.Post(Master + query + importId, new[] { row(name, "M") }));
            // Uploaded beneficiaries start at reviewStatus 1, unlike the saved ones approved in
            // the other test.
            Assert.Equal(1, (int)List(name).Single()["reviewStatus"]);
            Assert.Equal("Processed", (string)UserDb.Scalar("select status from importdetails where importid = :0", importId));

            // Import id 0 and a gender outside M and F give a red reply that counts 0 of 1. The
            // reason appears prefixed with 2.
            var refused = (string)Api.Post(Master + query + "0", new[] { row(name + " X", "Q") });
            Assert.StartsWith("Red,@Records 0 / 1 imported", refused);
            Assert.Contains("2Gender should be in 'M' or 'F'.", refused);
            // An unknown header column is refused before any row is read, so an empty row array is
            // enough.
            Assert.Equal("Red,@Shoe Size,  Column does not belong to the table ,<br/>",
                (string)Api.Post(Master + "UploadBeneficiaryFromService?headerColumns=Shoe%20Size&UserId=1&FileName=v.xlsx&importId=0", new object[0]));
        }
    }

    /// <summary>api/VndrApi: vendors registered with MIVIVO, for customers made by the customers' jobs.</summary>
    public class VendorFlowTests
    {
        const string Vndr = "/api/VndrApi/";
        static readonly string Run = VendorData.Run;
        static string E(string plain) { return VendorData.E(plain); }

        /// <summary>
        /// One payload serves add, get, update and delete, chosen by Action. Only get fills the
        /// name filter. With no accounts given, a single new account (FinInstnIdId 0) is sent, and
        /// its BBAN is "4440" plus Run.
        /// </summary>
        static object Fields(long customerId, string name, string action, int id = 0, object accounts = null, string status = null)
        {
            return new
            {
                userId = Api.Field("1"), Action = action, VendorId = id, CustomerId = customerId, Id = "", Cd = "", MIVIVOId = "",
                NmRegLang = name, Tp = "O", BirthDt = "1980-06-07", ReltnCd = "N", ReltnNm = "", SOSE = "", GSTNb = "27ABCDE1234F1Z5",
                PANNb = "ABCDE1234F", SrvcTaxNb = "", TINNb = "", TANNb = "", AdrLine1 = "4 Ring Road", AdrLine2 = "", AdrLine3 = "",
                CityNm = "Pune", CtryCd = "91", PrvcCd = "27", DstCd = VendorData.Pune, PstCd = "411001", MobNb = "9876512345", PhneNb = "",
                EmailAdr = "", status = status, prevstatus = status, PageNo = 1, PageSize = 50, filterNmRegLang = action == "get" ? name : null,
                FinInstnId = accounts ?? new[] { new { FinInstnIdId = 0, BBAN = "4440" + Run, AcctActn = "A", BICFI = "LMS Bank", BrnchId = "LMSB0000002" } }
            };
        }

        /// <summary>
        /// The add reply lists vendors, so the new one is picked out by name.
        /// </summary>
        static JToken Add(long customerId, string name) { return Api.Post(Vndr + "GetVndr", Fields(customerId, name, "add"))["Vndr"].First(v => (string)v["NmRegLang"] == name); }
        /// <summary>
        /// Returns null if no vendor matches and throws if more than one does. Names carry Run so
        /// that only one matches.
        /// </summary>
        static JToken Find(long customerId, string name) { return Api.Post(Vndr + "GetVndr", Fields(customerId, name, "get"))["Vndr"].SingleOrDefault(); }

        /// <summary>
        /// Acts on the listed id through the "AllUnchecked," selection, with A to approve and R to
        /// reject. It returns the rows that changed, which is empty when nothing moved.
        /// </summary>
        static JToken Decide(int id, string approveReject)
        {
            return Api.Post(Vndr + "ApproveReject?userId=" + E("1") + "&selectedIds=AllUnchecked," + id + "&approveReject=" + approveReject,
                new { BirthDt = "", PageNo = 1, PageSize = 50 });
        }

        [Fact]
        public void Lookups_CustomersStagesStatesDistrictsAndIfsc()
        {
            var customer = VendorData.ActiveCustomer();
            var listed = Api.Get(Vndr + "GetCustomerListForVendr?userId=" + E("1")).Single(c => (string)c["CustomerName"] == customer.Item2);
            Assert.Equal(customer.Item1.ToString(), VendorData.D(listed["CustPkId"]));
            Assert.Equal(2, (int)listed["ModelType"]);
            Assert.Contains(Api.Get(Vndr + "GetCustomerListForVendrUpload?userId=" + E("1")), c => (string)c["CustomerName"] == customer.Item2);
            var stages = Api.Get(Vndr + "GetWorkflowStageNames?moduleName=Vendor").Select(s => (string)s).ToList();
            // Only the last two workflow stages are fixed; the stages before them depend on the
            // configuration.
            Assert.Equal(new[] { "Approved", "Rejected" }, stages.Skip(stages.Count - 2));
            Assert.Contains(Api.Get(Vndr + "GetStateCodeList"), s => (string)s["statename"] == "Maharashtra");
            Assert.Contains(Api.Get(Vndr + "GetDistrictCodeList?statelgdcode=27"), d => (string)d["districtname"] == "Nagpur");
            // IFSC validation answers 1 for a known branch code and 0 for an unknown one.
            Assert.Equal(1, (int)Api.Post(Vndr + "valiDateIFSC?IFSC=LMSB0000002", null));
            Assert.Equal(0, (int)Api.Post(Vndr + "valiDateIFSC?IFSC=ZZZZ0000000", null));
        }

        [Fact]
        public void AddUpdateAndDelete_WaitForApprovalAndKeepAnAuditTrail()
        {
            var customer = VendorData.ActiveCustomer();
            string name = "Vendor Ravi " + Run;
            var added = Add(customer.Item1, name);
            int id = (int)added["VendorId"];
            Assert.Equal("A", (string)added["Cd"]);
            Assert.Equal(customer.Item2, (string)added["CustomerName"]);
            // The default account from Fields comes back attached to the new vendor.
            Assert.Equal("LMSB0000002", (string)added["FinInstnId"].Single()["BrnchId"]);
            var listed = Find(customer.Item1, name);
            Assert.Equal("Pending Approval", (string)listed["status"]);
            Assert.Equal(1, (int)listed["canApproveRecord"]);

            // Sending the existing account id edits that account, while id 0 adds a second one.
            // The list shows both in order.
            int account = (int)listed["FinInstnId"][0]["FinInstnIdId"];
            var accounts = new object[] {
                new { FinInstnIdId = account, BBAN = "4441" + Run, AcctActn = "A", BICFI = "LMS Bank", BrnchId = "LMSB0000002" },
                new { FinInstnIdId = 0, BBAN = "4442" + Run, AcctActn = "A", BICFI = "HDFC Bank", BrnchId = "HDFC0000001" } };
            // An update passes the vendor id and the current status as both status and prevstatus.
            Api.Post(Vndr + "GetVndr", Fields(customer.Item1, name + " K", "update", id, accounts, "Pending Approval"));
            listed = Find(customer.Item1, name + " K");
            Assert.Equal("U", (string)listed["Cd"]);
            Assert.Equal("Pending Approval", (string)listed["status"]);
            Assert.Equal(new[] { "4441" + Run, "4442" + Run }, listed["FinInstnId"].Select(a => (string)a["BBAN"]));
            // The update writes the first audit row, and the delete below writes the second.
            Assert.Equal(1L, UserDb.Scalar("select count(*) from vendoraudittrail where vendorid = :0", id));

            Api.Post(Vndr + "GetVndr", Fields(customer.Item1, name + " K", "delete", id));
            // A delete only marks the vendor with Cd "D" while it waits, so Find still returns it.
            Assert.Equal("D", (string)Find(customer.Item1, name + " K")["Cd"]);
            Assert.Equal(2L, UserDb.Scalar("select count(*) from vendoraudittrail where vendorid = :0", id));
        }

        [Fact]
        public void ApproveReject_AnApprovedVendorGoesIntoTheRegistrationFileAndARejectedOneStays()
        {
            var customer = VendorData.ActiveCustomer();
            int yes = (int)Add(customer.Item1, "Yes Vendor " + Run)["VendorId"];
            int no = (int)Add(customer.Item1, "No Vendor " + Run)["VendorId"];

            Assert.Equal("Rejected", (string)Decide(no, "R").Single()["status"]);
            // Approving a vendor that is already rejected changes nothing, so the reply is empty.
            Assert.Empty(Decide(no, "A"));
            Assert.Equal("Rejected", (string)Find(customer.Item1, "No Vendor " + Run)["status"]);

            // Execute with a vendor that is still pending changes nothing, and the status below
            // stays as it was.
            Assert.Empty(Api.Post(Vndr + "Execute?userId=" + E("1") + "&selectedIds=AllUnchecked," + yes, new { BirthDt = "", PageNo = 1, PageSize = 50 }));
            Assert.Equal("Pending Approval", (string)Find(customer.Item1, "Yes Vendor " + Run)["status"]);  // only approved vendors are registered

            // With the default workflow, approval pushes the vendor to the queue at once and
            // records the registration file it was written to.
            Decide(yes, "A");
            var pushed = Find(customer.Item1, "Yes Vendor " + Run);
            Assert.Equal("Pushed to mivivo queue", (string)pushed["status"]);
            Assert.Equal(1, (int)pushed["isExecuted"]);
            string file = (string)UserDb.Scalar("select filestoragepath from sftpfileregister where fileid = :0", (int)pushed["fileId"]);
            // The stored path is relative to the source tree root, four directories above the test
            // binary.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));  // the host runs in the tree
            // All whitespace is stripped so the checks are independent of the XML formatting. The
            // vendor name therefore appears without its space.
            string xml = File.ReadAllText(Path.Combine(root, file)).Replace("\r", "").Replace("\n", "").Replace(" ", "");
            Assert.Contains("<NmRegLang>YesVendor" + Run + "</NmRegLang>", xml);
            // The registration id is GLMS followed by the vendor id padded to 12 digits. Id 42
            // gives GLMS000000000042.
            Assert.Contains("<Id>GLMS" + yes.ToString().PadLeft(12, '0') + "</Id>", xml);
            Assert.Contains("<BBAN>4440" + Run + "</BBAN>", xml);
            Assert.DoesNotContain("NoVendor", xml);
        }

        static void Workflow(int customerId, params string[] stageRoles)
        {
            // Sends one stage per role in order, numbered from 1. The first stage is named Maker
            // and every later stage Vendor Checker.
            Assert.StartsWith("Workflow configuration saved", (string)Api.Post("/api/WorkFlowConfigApi/SendWorkflowConfig", stageRoles.Select((role, i) => new
            {
                workFlowModuleId = 18, workFlowRoleId = 0, workFlowStageName = i == 0 ? "Maker" : "Vendor Checker", workFlowStageNumber = i + 1,
                approveButtonName = "Approve", rejectButtonName = "Reject", stageNumberAfterRejection = 0,
                workflowParamaters = new[] { role }, enLoginUserId = Api.Field("1"), customerId = customerId
            }).ToArray()));
        }

        [Fact]
        public void Workflow_ACheckerStageHoldsTheVendorForItsRoleAndAMakerOnlyWorkflowRegistersAtOnce()
        {
            string checker = "Vendor Checker " + Run;
            // A new role that the admin user does not hold, named per run so reruns do not
            // collide.
            string roleId = (string)Api.Post("/api/RoleMasterApi/CreateRole", new { roleID = "0", roleName = checker, isActive = "1", userId = 1 })["roleID"];
            var held = VendorData.ActiveCustomer();
            var direct = VendorData.ActiveCustomer();
            // Two stages for one customer and a maker-only workflow for the other, so the same add
            // can be compared under both.
            Workflow(held.Item1, "Administrator", checker);
            Workflow(direct.Item1, "Administrator");

            var answer = Api.Post(Vndr + "GetVndr", Fields(held.Item1, "Held Vendor " + Run, "add"));
            Assert.Equal("1", (string)answer["canUserCreate"]);
            var row = answer["Vndr"].First(v => (string)v["NmRegLang"] == "Held Vendor " + Run);
            // A vendor that waits at a stage shows that stage's name as its status.
            Assert.Equal("Vendor Checker", (string)row["status"]);
            Assert.Equal(0, (int)row["canApproveRecord"]);
            Assert.Empty(Decide((int)row["VendorId"], "A"));  // the administrator holds no role of the checker's stage
            Assert.Equal("Vendor Checker", (string)Find(held.Item1, "Held Vendor " + Run)["status"]);

            Add(direct.Item1, "Direct Vendor " + Run);
            // With only a maker stage, an added vendor is queued without any approval step.
            Assert.Equal("Pushed to mivivo queue", (string)Find(direct.Item1, "Direct Vendor " + Run)["status"]);
        }

        [Fact]
        public void Upload_AddsVendorsWithTheirAccountsAndRefusesAnUnknownCustomer()
        {
            var customer = VendorData.ActiveCustomer();
            string stored = VendorData.PostFile(Vndr + "PostFile", "vendors.xlsx");
            int importId = (int)Api.Get(Vndr + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(stored)).First()["ImportId"];
            string name = "Upload Vndr " + Run;
            // A row names its customer by name, so an unknown name can be refused. Accounts do not
            // travel in the row.
            Func<string, object> row = c => new
            {
                isVendorExist = "No", MIVIVOId = "", CustomerName = c, NmRegLang = name, Tp = "O", BirthDt = "", ReltnCd = "N", ReltnNm = "",
                SOSE = "", GSTNb = "", PANNb = "ABCDE1234F", SrvcTaxNb = "", TINNb = "", TANNb = "", AdrLine1 = "5 Hill Road", AdrLine2 = "",
                AdrLine3 = "", CityNm = "Pune", CtryCd = "91", PrvcCd = "27", DstCd = VendorData.Pune, PstCd = "411001", MobNb = "", PhneNb = "", EmailAdr = ""
            };
            // The accounts travel in the query string as finInstnIdXmls entries. They are tied to
            // a vendor by NmRegLang and given BBAN "4450" plus Run.
            string query = "UploadVndrFromService?headerColumns=CustomerName,VendorName,VendorType&accountHeaderColumns=VendorName,AccountNumber"
                + "&UserId=1&FileName=vendors.xlsx&finInstnIdXmls[0].NmRegLang=" + Uri.EscapeDataString(name)
                + "&finInstnIdXmls[0].BBAN=4450" + Run + "&finInstnIdXmls[0].BICFI=LMS%20Bank&finInstnIdXmls[0].BrnchId=LMSB0000001&importId=";

            // This route wraps its message in an object, so the text is read from m_StringValue.
            Assert.Equal("Green,@Records 1 / 1 imported,<br/>", (string)Api.Post(Vndr + query + importId, new[] { row(customer.Item2) })["m_StringValue"]);
            var added = Find(customer.Item1, name);
            Assert.Equal("Pending Approval", (string)added["status"]);
            Assert.Equal("4450" + Run, (string)added["FinInstnId"].Single()["BBAN"]);
            Assert.Equal("Processed", (string)UserDb.Scalar("select status from importdetails where importid = :0", importId));

            // A second upload and a fresh import id, so this failure is recorded apart from the
            // first import.
            stored = VendorData.PostFile(Vndr + "PostFile", "vendors.xlsx");
            importId = (int)Api.Get(Vndr + "GetAndInsertImportFileData?userId=" + E("1") + "&fileName=" + E(stored)).First()["ImportId"];
            var refused = (string)Api.Post(Vndr + query + importId, new[] { row("Nobody " + Run) })["m_StringValue"];
            Assert.StartsWith("Red,@Records 0 / 1 imported", refused);
            Assert.Contains("2 Customer is Invalid.", refused);
            // A failed row leaves the import as Processed with errors. failuredetail holds the
            // path, relative to the tree root, of a file that repeats the reason.
            var import = UserDb.Row("select status, failuredetail from importdetails where importid = :0", importId);
            Assert.Equal("Processed with errors", (string)import["status"]);
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            Assert.Contains("2 Customer is Invalid.", File.ReadAllText(Path.Combine(root, (string)import["failuredetail"])));
        }

        [Fact]
        public void MivivoErrors_AreNumberedOneALine()
        {
            var customer = VendorData.ActiveCustomer();
            int id = (int)Add(customer.Item1, "Err Vendor " + Run)["VendorId"];
            // MIVIVO's reply is read by no job of this API: its reasons are written as that reader would.
            UserDb.Scalar("update vendor set pfmserrors = :0 where vendorid = :1 returning vendorid", "Invalid PAN|Account closed", id);
            // The stored reasons, split on the pipe, come back one to a line, numbered from 1,
            // each line followed by Environment.NewLine.
            Assert.Equal("1: Invalid PAN" + Environment.NewLine + "2: Account closed" + Environment.NewLine,
                (string)Api.Get(Vndr + "DownloadMivivoErrors?VendorId=" + E(id.ToString())));
        }
    }
}
