/*
 * Drives the account-master endpoints over HTTP through Api. It checks save, list, view, edit,
 * authorize, deactivate, upload, lookup and the bank balance and IFSC checks. Each test makes its
 * own accounts with numbers from the shared counter seq, so accounts left in the database by
 * earlier runs or other tests do not collide. Most query values and several reply fields are AES
 * text from clsEncr: F encrypts what is sent and Plain decrypts what comes back. The maker-checker
 * steps are checked by reading the reviewstatus column straight from the database with UserDb,
 * next to what the API answers.
 */
using System;
using System.Linq;
using System.Net.Http;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>The jobs of api/AccountMasterApi served by AccountMasterOrclBAL and AccountService.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Prefix of every account-master route used below; helpers append the action name and
        /// query string.
        /// </summary>
        const string Base = "/api/AccountMasterApi/";
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// Starts the counter at the current ticks modulo 10^12, so a run begins from a different
        /// point than the runs before it. For example, ticks ending in 123456789012 start seq
        /// there, and the first NewNumber gives 9123456789013.
        /// </summary>
        static long seq = DateTime.Now.Ticks % 1000000000000L;

        /// <summary>
        /// Encrypts a plain value the way the API expects request fields; Plain reverses it for
        /// reply fields.
        /// </summary>
        static string F(string plain) { return Api.Field(plain); }
        static string Plain(string field) { return Enc.DecryptStringAES(field); }

        /// <summary>
        /// A leading 9 followed by the incremented counter padded to twelve digits. For example,
        /// seq 41 becomes 42, giving "9000000000042", a thirteen-character number.
        /// </summary>
        static string NewNumber() { return "9" + (++seq).ToString("D12"); }

        /// <summary>
        /// An AddEditAccount form body. Id "0" asks for a new account and a real id edits that
        /// account. Only userId is encrypted here; BranchName carries the branch id "1", whose name
        /// the list later shows.
        /// </summary>
        static object Body(string id, string name, string number, string mivivoType = "SNA", string email = "ravi@example.com")
        {
            return new
            {
                AccountId = id, AccountName = name, AccountNumber = number, AccountType = "SavingAccount",
                BranchName = "1", AccountStatus = "1", ContactPerson = "Ravi Kumar", MobileNumber = "9876543210",
                EmailId = email, MIVIVOAccountType = mivivoType, CurrencyCode = "INR", userId = F("1")
            };
        }

        /// <summary>
        /// Api.Post answers null for an empty reply, so the cast then yields null rather than
        /// throwing.
        /// </summary>
        static JObject Save(object body) { return (JObject)Api.Post(Base + "AddEditAccount", body); }

        /// <summary>Saves a new account and answers its id.</summary>
        static string Create(string name, string number, string mivivoType = "SNA")
        {
            // The message is checked before the id is used, so a refused save fails here and not
            // in a later lookup.
            var saved = Save(Body("0", name, number, mivivoType));
            Assert.Equal("Account saved successfully and sent for authorization", (string)saved["msg"]);
            return (string)saved["AccountId"];
        }

        static JToken List(string accountId = "", string accountNumber = "", string status = "")
        {
            // Sends every list parameter, even empty ones. Q leaves an empty value empty, meaning
            // no filter, and encrypts the others. CreatedBy carries the encrypted text "null".
            return Api.Get(Base + "GetAcccountList?UserId=" + Q("1") + "&EditeAccountId=" + Q(accountId) + "&PageNo=" + Q("1")
                + "&PageSize=" + Q("50") + "&AccountName=&AccountNumber=" + Q(accountNumber) + "&AccounType=&Branchname="
                + "&CreatedBy=" + Q("null") + "&CreatedDate=&corpCode=&requestType=&Status=" + Q(status) + "&SortOrder=");
        }

        /// <summary>
        /// Filters on EditeAccountId; Single throws unless exactly one row comes back.
        /// </summary>
        static JToken One(string accountId) { return List(accountId).Single(); }

        /// <summary>
        /// Encrypts, then URL-escapes so the cipher text survives the query string. An empty string
        /// is sent as is, because encrypting it would turn "no filter" into a value.
        /// </summary>
        static string Q(string plain) { return plain == "" ? "" : Uri.EscapeDataString(F(plain)); }

        static void Authorize(string accountId, int reviewStatus, int status)
        {
            // The review status sent is the one the caller believes the account holds. The edit
            // test shows that a status that no longer matches changes nothing.
            Api.Get(Base + "BulkAuthorize?UserId=" + Q("1") + "&accountId=" + Q(accountId) + "&ReviewStatus="
                + Q(reviewStatus.ToString()) + "&Status=" + Q(status.ToString()));
        }

        static int Review(string accountId)
        {
            // Reads the workflow state from the table directly. The :0 placeholder is bound to the
            // parsed account id.
            return Convert.ToInt32(UserDb.Scalar("select reviewstatus from accountmaster where accountid = :0", int.Parse(accountId)));
        }

        /// <summary>
        /// A new account shows as Pending with request type New and review status 1. It is found by
        /// number with status filter "1" but not "2", and the by-id, edited-info, audit and export
        /// views all answer for it.
        /// </summary>
        [Fact]
        public void SaveThenListViewAndExport()
        {
            string number = NewNumber(), name = "Ward Fund " + seq;
            string id = Create(name, number);

            var row = One(id);
            Assert.Equal(name, (string)row["AccountName"]);
            Assert.Equal(number, Plain((string)row["AccountNumber"]));
            Assert.Equal("ravi@example.com", Plain((string)row["EmailId"]));
            Assert.Equal("Mumbai Main", (string)row["BranchName"]);
            Assert.Equal("Pending", (string)row["filterNewStatus"]);
            Assert.Equal("New", (string)row["RequestType"]);
            Assert.Equal("System", (string)row["UserName"]);
            Assert.Equal(1, (int)row["AccountlistCount"]);
            Assert.Contains(List(accountNumber: number), a => Plain((string)a["AccountId"]) == id);
            Assert.Contains(List(accountNumber: number, status: "1"), a => Plain((string)a["AccountId"]) == id);
            Assert.Empty(List(accountNumber: number, status: "2"));
            // A fresh account is linked to nothing, so the link check answers "0".
            Assert.Equal("0", (string)Api.Get(Base + "fnAccountExistinAccountLink?AccountId=" + Q(id)));

            // This route takes the plain id, unlike the encrypted ids the other routes take.
            var byId = Api.Get(Base + "GetAcccountListById?id=" + id);
            Assert.Equal("LMSB0000001", (string)byId["IFSCCode"]);
            Assert.Equal(1, (int)byId["reviewStatus"]);

            var edited = Api.Get(Base + "GetEditedAccountInfoByAccountId?accountId=" + Q(id));
            Assert.Equal("Ravi Kumar", (string)edited["ContactPerson"]);
            Assert.Equal("9876543210", (string)edited["MobileNumber"]);

            var audit = Api.Get(Base + "GetCreatedNUpatedDateOfAccountMaster?AccountID=" + Q(id));
            Assert.Equal("System Administrator", (string)audit[0]["UserName"]);

            Assert.Contains(Api.Get(Base + "GetAccountListForExport?UserId=" + Q("1")), a => (string)a["AccountName"] == name);
        }

        /// <summary>
        /// Traces the review codes. A new account is 1 and an edit keeps it at 1. Approving it with
        /// (1, 1) gives 2, and editing the approved account gives 4 while the list keeps the
        /// approved values. Rejecting with (4, 0) gives 6, a new edit returns it to 4, a stale (1,
        /// 1) leaves 4, and BulkAuthorize1 with 4 gives 5.
        /// </summary>
        [Fact]
        public void EditOfAnApprovedAccountWaitsForTheChecker()
        {
            string number = NewNumber(), name = "Scheme Pool " + seq;
            string id = Create(name, number);
            // a new account is changed in place until it is approved
            var saved = Save(Body(id, name + " A", number));
            Assert.Equal(1, (int)saved["reviewStatus"]);
            Assert.Equal(name + " A", (string)One(id)["AccountName"]);
            Authorize(id, 1, 1);
            Assert.Equal(2, Review(id));

            saved = Save(Body(id, name + " B", number, email: "new@example.com"));
            Assert.Equal(4, (int)saved["reviewStatus"]);
            Assert.Equal(name + " A", (string)One(id)["AccountName"]);
            Assert.Equal("Edit", (string)One(id)["RequestType"]);
            // The pending values are visible only through the edited-info route while the list
            // still shows the approved ones.
            Assert.Equal(name + " B", (string)Api.Get(Base + "GetEditedAccountInfoByAccountId?accountId=" + Q(id))["AccountName"]);

            Authorize(id, 4, 0);                     // rejected: the approved values stay
            Assert.Equal(6, Review(id));
            Assert.Equal(name + " A", (string)Api.Get(Base + "GetEditedAccountInfoByAccountId?accountId=" + Q(id))["AccountName"]);

            Save(Body(id, name + " C", number, email: "new@example.com"));
            Authorize(id, 1, 1);                     // a stale review status changes nothing
            Assert.Equal(4, Review(id));
            // The bulk route takes the decision in the query and each account's expected review
            // status in the JSON body.
            Api.Post(Base + "BulkAuthorize1?userID=" + Q("1") + "&Authorizestatus=1", new[] { new { AccountId = id, reviewStatus = 4 } });
            Assert.Equal(5, Review(id));
            // Moves the creation date back two days, so the UpdatedDate check below can tell the
            // approved edit's date from the creation date. "returning 1" gives Scalar a value to
            // read.
            UserDb.Scalar("update accountmaster set createddate = createddate - interval '2 days' where accountid = :0 returning 1", int.Parse(id));
            var row = One(id);
            Assert.Equal(name + " C", (string)row["AccountName"]);
            Assert.Equal("new@example.com", Plain((string)row["EmailId"]));
            Assert.StartsWith(DateTime.Now.ToString("dd-MM-yyyy"), (string)row["UpdatedDate"]);  // the edit's date, not the creation's
        }

        /// <summary>
        /// An approved HOLDING account is deactivated only after a checker approves it. Until then
        /// its status stays "1", and a second request is refused while the first is pending.
        /// Authorizing with review status 7 applies the deactivation and removes the account from
        /// the holding list.
        /// </summary>
        [Fact]
        public void DeactivationOfAnApprovedAccountWaitsForTheChecker()
        {
            string name = "Holding " + seq, id = Create(name, NewNumber(), "HOLDING");
            Authorize(id, 1, 1);
            Assert.Contains(Api.Get(Base + "fnGetHoldingAcc"), a => (string)a["AcId"] == id);
            Assert.Contains(Api.Get(Base + "GetHoldingAccount?AccountType=HOLDING"), a => (string)a["accountname"] == name);

            // The single-account route takes the status as the text "InActive"; the bulk route
            // below takes "0".
            string msg = (string)Api.Get(Base + "DeleteAccountListById?id=" + Q(id) + "&status=" + Q("InActive") + "&userId=" + Q("1"));
            Assert.Equal("Account deactivation sent for authorization", msg);
            Assert.Equal("1", (string)One(id)["AccountStatus"]);
            Assert.Equal("Account has a pending request",
                (string)Api.Get(Base + "DeleteAccountListById?id=" + Q(id) + "&status=" + Q("InActive") + "&userId=" + Q("1")));
            Authorize(id, 7, 1);
            var row = One(id);
            Assert.Equal("0", (string)row["AccountStatus"]);
            Assert.Equal("InActive", (string)row["filterNewStatus"]);
            Assert.DoesNotContain(Api.Get(Base + "fnGetHoldingAcc"), a => (string)a["AcId"] == id);

            // the bulk form: an account never approved changes at once
            string other = Create("Holding B " + seq, NewNumber(), "HOLDING");
            Assert.Equal("Account deactivated successfully",
                (string)Api.Get(Base + "DeleteBulAccountListById?id=" + Q(other) + "&status=" + Q("0") + "&userId=" + Q("1")));
            Assert.Equal("0", (string)One(other)["AccountStatus"]);
        }

        /// <summary>
        /// A second save with the same number, or with the same name, is refused with its own
        /// message. A name with a special character is refused and nothing is stored under its
        /// number.
        /// </summary>
        [Fact]
        public void DuplicateNumbersAndNamesAreFound()
        {
            string number = NewNumber(), name = "Duplicate Check " + seq;
            string id = Create(name, number);

            var again = Save(Body("0", name + " X", number));
            Assert.Equal("Account Number already exists", (string)again["msg"]);
            Assert.Equal("Account Name already exists", (string)Save(Body("0", name, NewNumber()))["msg"]);
            string badNumber = NewNumber();
            Assert.Contains("AccountName has special char", (string)Save(Body("0", "Bad#Name " + seq, badNumber))["msg"]);
            Assert.Empty(List(accountNumber: badNumber));

            // Answers 1 when the number is held by an account other than the one passed in.
            // Passing the holder's own id excludes it, giving 0; a fresh number also gives 0.
            Func<string, string, int> numberInUse = (n, acId) => (int)Api.Get(Base + "fnDuplicateAccountNumber?AccountNumber=" + Q(n) + "&AccountId=" + Q(acId) + "&BranchId=" + Q("1"));
            Assert.Equal(1, numberInUse(number, "0"));
            Assert.Equal(0, numberInUse(number, id));
            Assert.Equal(0, numberInUse(NewNumber(), "0"));

            // The same duplicate test for names, with a fixed customer id in the query.
            Func<string, string, int> nameInUse = (n, acId) => (int)Api.Get(Base + "fnDuplicateAccountName?AccountName=" + Q(n) + "&AccountId=" + Q(acId) + "&CustomerNameId=" + Q("3707"));
            Assert.Equal(1, nameInUse(name, "0"));
            Assert.Equal(0, nameInUse(name, id));
        }

        [Fact]
        public void UploadedAccountsAreCheckedAndStoredAsTheFormStoresThem()
        {
            string customer = "Upload Customer " + seq;
            // The customer is created first so that the uploaded row's CustomerName can be
            // resolved. The GSTIN varies with the run: seq 123456789 gives 6789, so the GSTIN is
            // "27AAAAA6789A1Z5".
            Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetails", new
            {
                CustPkId = "0", CustomerId = "U" + seq, BranchName = "Mumbai Main", CustomerName = customer,
                GSTIN = "27AAAAA" + (seq % 10000).ToString("D4") + "A1Z5", ContactPerson = "Contact", CorporationCode = "UP" + seq,
                DateOfEshtablishment = "2010-05-06", LoggedInUser = F("1"), Status = "1", CountryId = 1, StateId = 1, CityId = 1
            });
            Assert.Contains(Api.Get(Base + "GetCustomerName"), c => (string)c["CustomerName"] == customer);
            string number = NewNumber(), name = "Uploaded " + seq;
            // headerColumns names the row's fields in order; each call uploads a one-row array.
            // The reply is a serialized StringBuilder whose text lies in m_StringValue.
            Func<object, string> upload = row => Api.Post(Base + "UploadAccount?headerColumns="
                + Q("AccountName,AccountNumber,AccountType,CustomerName,BranchName,ContactPerson,MobileNumber,EmailId") + "&UserId=" + Q("1"),
                new[] { row })["m_StringValue"].ToString(); // a StringBuilder, as JSON serializes it
            var good = new
            {
                AccountName = name, AccountNumber = number, AccountType = "SBA", CustomerName = customer, BranchName = "Mumbai Main",
                ContactPerson = "Asha Rao", MobileNumber = "9876543211", EmailId = "asha@example.com"
            };
            Assert.StartsWith("Green,<br/> Records 1/1 imported", upload(good));
            var row1 = List(accountNumber: number).Single();
            Assert.Equal(name, (string)row1["AccountName"]);
            // The uploaded code "SBA" is stored as "SavingAccount", the same value the form's save
            // writes.
            Assert.Equal("SavingAccount", (string)row1["AccountType"]);
            Assert.Equal("asha@example.com", Plain((string)row1["EmailId"]));
            Assert.Equal(customer, (string)row1["CustomerName"]);

            // One row with three faults: a number already in use, an unknown type and a five-digit
            // mobile. Each reason is reported with the prefix 2, and nothing is imported.
            string again = upload(new
            {
                AccountName = name + " Two", AccountNumber = number, AccountType = "XYZ", CustomerName = customer, BranchName = "Mumbai Main",
                ContactPerson = "Asha Rao", MobileNumber = "98765", EmailId = "asha@example.com"
            });
            Assert.StartsWith("Red,<br/> Records 0/1 imported", again);
            Assert.Contains("2 Account Number is already exists.", again);
            Assert.Contains("2 Account Type not belong to table.", again);
            Assert.Contains("2 Mobile Number must be 10 digits.", again);
            Assert.Contains("Account Name is already exists", upload(new
            {
                AccountName = name, AccountNumber = NewNumber(), AccountType = "SBA", CustomerName = customer,
                BranchName = "Mumbai Main", ContactPerson = "Asha Rao", MobileNumber = "9876543211", EmailId = "asha@example.com"
            }));
        }

        /// <summary>
        /// One SNA account makes CheckSingleSNAAccountExists answer true. An AEO account appears in
        /// the admin-expenses list only after approval, with its number as AcNo.
        /// </summary>
        [Fact]
        public void SnaAndAdminExpenseAccounts()
        {
            Create("State Nodal " + seq, NewNumber(), "SNA");
            Assert.True((bool)Api.Get(Base + "CheckSingleSNAAccountExists"));

            string number = NewNumber(), id = Create("Admin Expenses " + seq, number, "AEO");
            Assert.DoesNotContain(Api.Get(Base + "fnGetAdminExpensesAcc"), a => (string)a["AcId"] == id);
            Authorize(id, 1, 1);
            Assert.Equal(number, (string)Api.Get(Base + "fnGetAdminExpensesAcc").Single(a => (string)a["AcId"] == id)["AcNo"]);
        }

        /// <summary>
        /// GetIndentAccountList answers the from and to accounts of the indent in that order.
        /// Indent id 0 matches nothing and gives an empty list.
        /// </summary>
        [Fact]
        public void IndentListsTheAccountsItMovesMoneyBetween()
        {
            string from = Create("Indent From " + seq, NewNumber()), to = Create("Indent To " + seq, NewNumber());
            // no job of the application makes an indent: one is written as its form would
            int indent = Convert.ToInt32(UserDb.Row("insert into indentmaster (customerid, fromaccountid, toaccountid, amount, createdby) " +
                                                    "values (3707, :0, :1, 100, 1) returning indentid", int.Parse(from), int.Parse(to))[0]);
            var ids = Api.Get(Base + "GetIndentAccountList?IndentId=" + Q(indent.ToString())).Select(a => (string)a["AccountId"]);
            Assert.Equal(new[] { from, to }, ids);
            Assert.Empty(Api.Get(Base + "GetIndentAccountList?IndentId=" + Q("0")));
        }

        [Fact]
        public void LookupsOfTheAccountForm()
        {
            Assert.Contains(Api.Get(Base + "GetAcccountType"), t => (string)t["AccountTypeName"] == "Saving A/c");
            Assert.Contains(Api.Get(Base + "GetTypeMaster"), t => (string)t["Type"] == "SweepMethod" && (string)t["value"] == "Zero Balance");
            Assert.Contains(Api.Get(Base + "GetStateCodeList"), s => (string)s["statename"] == "Maharashtra" && (int)s["statelgdcode"] == 27);
            Api.Get(Base + "GetBlockCodeList"); // blocks come from UpdateLGDCode; the list must answer
            Assert.Contains(Api.Get(Base + "GetDistrictCodeList?statelgdcode=27"), d => (string)d["districtname"] == "Pune");
            Assert.NotEmpty(Api.Get(Base + "GetTownCodeList"));
            Assert.NotEmpty(Api.Get(Base + "GetVillageCodeList"));
            Assert.NotEmpty(Api.Get(Base + "GetTehsilCode"));
            // Id 0 still answers a properties object, with AcPropertyId 0.
            Assert.Equal(0, (int)Api.Get(Base + "GetAcccountProperties?id=0")["AcPropertyId"]);
            Assert.Contains("Approved", Api.Get(Base + "GetWorkflowStageNames?moduleName=" + Q("Account Master")).Select(n => (string)n));

        }

        /// <summary>
        /// The branch list with IFSC codes gives the display name with the bank prefix. Its
        /// BranchId is passed back only URL-escaped, as received, not encrypted again.
        /// </summary>
        [Fact]
        public void CustomersAndBranchesForTheForm()
        {
            Assert.Contains(Api.Get(Base + "GetBranchName"), b => (string)b["BranchName"] == "Mumbai Main");
            var branches = Api.Get(Base + "GetBranchNamewithZALTAVIA?uid=" + Q("1"));
            var mumbai = branches.Single(b => (string)b["IFSCCode"] == "LMSB0000001");
            Assert.Equal("LMS Bank - Mumbai Main", (string)mumbai["BranchName"]);
            Assert.Equal("LMS Bank", (string)Api.Get(Base + "fnIsSelsavoBank?BranchId=" + Uri.EscapeDataString((string)mumbai["BranchId"])));
        }

        /// <summary>
        /// This account number is fixed so the bank side can report a balance for it. The number is
        /// reused across runs: an account is created only when the list yields no id, since a
        /// second create would be refused as a duplicate.
        /// </summary>
        [Fact]
        public void BalanceAndDetailsComeFromTheBank()
        {
            const string number = "100000000002";
            string id = Plain((string)List(accountNumber: number).FirstOrDefault()?["AccountId"]);
            if (id == null) id = Create("Ward Works " + seq, number, "ZBA");

            // Fetching the balance also writes it to currentbalance, which the next line reads
            // back.
            Assert.Equal(250000.0, (double)Api.Get(Base + "FetchBalance?AccountNumber=" + Q(number)));
            Assert.Equal(250000m, Convert.ToDecimal(UserDb.Scalar("select currentbalance from accountmaster where accountid = :0", int.Parse(id))));

            var details = Api.Get(Base + "fnGetAccountDetails?accountNumber=" + Q(number));
            Assert.Equal("LMSB0000001", (string)details["accountIfsc"]);
            Assert.Equal("Fort", (string)details["accountBranchName"]);
            Assert.Equal("250000", (string)details["balance"]);
            Assert.False(string.IsNullOrEmpty((string)details["AccountName"]));
        }

        /// <summary>
        /// A known account is valid with a positive balance and an unknown one is invalid. The
        /// sufficiency check fails for an amount above the balance and for an unknown account.
        /// </summary>
        [Fact]
        public void BankChecksTheAccountAndItsBalance()
        {
            var valid = Api.Get(Base + "VerifyAccountNo?AccountNo=100000000003");
            Assert.True((bool)valid["IsValid"]);
            Assert.True((double)valid["AvailableBalance"] > 0);
            Assert.False((bool)Api.Get(Base + "VerifyAccountNo?AccountNo=555000111")["IsValid"]);

            Assert.True((bool)Api.Get(Base + "CheckSufficientBalance?AccountNo=100000000003&amt=100"));
            Assert.False((bool)Api.Get(Base + "CheckSufficientBalance?AccountNo=100000000003&amt=999999999999"));
            Assert.False((bool)Api.Get(Base + "CheckSufficientBalance?AccountNo=555000111&amt=1"));
        }

        /// <summary>
        /// A code of a known branch gives that branch's Id 1. A code outside the branch table is
        /// still verified through the bank lookup, with its state, and asking twice gives the same
        /// Id. The (bool?) cast allows Verified to be missing or null for an unknown code.
        /// </summary>
        [Fact]
        public void IfscCodesGiveTheirBranch()
        {
            var known = Api.Get(Base + "ValidateIFSCCode?uid=1&Ifsc=LMSB0000001");
            Assert.True((bool)known["Verified"]);
            Assert.Equal(1, (int)known["Id"]);

            var other = Api.Get(Base + "ValidateIFSCCode?uid=1&Ifsc=ABCD0001001");
            Assert.True((bool)other["Verified"]);
            Assert.Equal("Maharashtra", (string)other["State"]);
            Assert.Equal((int)other["Id"], (int)Api.Get(Base + "ValidateIFSCCode?uid=1&Ifsc=ABCD0001001")["Id"]);
            Assert.NotEqual(true, (bool?)Api.Get(Base + "ValidateIFSCCode?uid=1&Ifsc=ZZZZ0000000")["Verified"]);

            // an account that names an IFSC code of no branch gets the branch the bank describes
            var body = JObject.FromObject(Body("0", "Cooperative " + seq, NewNumber()));
            body["BranchName"] = null;
            body["IFSCCode"] = "PQRS0002002";
            body["isIFSC"] = true;
            var saved = Save(body);
            Assert.Equal("Account saved successfully and sent for authorization", (string)saved["msg"]);
            var row = One((string)saved["AccountId"]);
            Assert.Equal("PQRS0002002", (string)row["IFSCCode"]);
            Assert.Equal("PQRS Cooperative Bank", (string)row["BankName"]);
        }

        /// <summary>
        /// The three answers: the account matches the branch, it belongs to another branch, or the
        /// number is unknown.
        /// </summary>
        [Fact]
        public void AccountBelongsToItsBranch()
        {
            Func<string, string, string> verify = (n, b) => (string)Api.Get(Base + "VerifyAccountToBranch?AccountNumber=" + Q(n) + "&BranchId=" + Q(b));
            Assert.Equal("Success", verify("100000000001", "1"));
            Assert.Equal("Account does not belong to the selected branch", verify("100000000001", "2"));
            Assert.Equal("Account number does not exist", verify("999999999999", "1"));
        }
    }
}
