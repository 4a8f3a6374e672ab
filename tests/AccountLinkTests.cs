/*
 * Drives the account-link endpoints over HTTP and checks both the JSON answers and the database
 * rows they leave, read through UserDb. Setup makes a customer with two approved accounts, tests
 * save a link from them, approve it through Workflow, attach a sweep property with Property, and
 * only then trigger sweeps, since Property needs the link's relation row and sweeps of an
 * unapproved link are refused. The static seq counter feeds account numbers, names and user tags,
 * so repeated runs against the same database do not collide. Results are read back from
 * transactionqueue, sweeptracking and indentmaster to see what each job queued.
 */
using System;
using System.Linq;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>The account-link jobs of api/AccountMasterApi: links, properties, sweeps, TTUM, fund disbursement.</summary>
    public class AccountLinkTests
    {
        const string Base = "/api/AccountMasterApi/";
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// Seeded from the clock modulo 10^11, so it fits the eleven digits of ToString("D11"). It
        /// is always incremented before use, so each caller gets a fresh value.
        /// </summary>
        static long seq = DateTime.Now.Ticks % 100000000000L;
        /// <summary>
        /// Workflow module name sent on view, list and ApproveReject calls for links; the sweep and
        /// fund tests pass their own module names instead.
        /// </summary>
        const string Module = "A/C Link Create";

        /// <summary>
        /// F passes a plain value through Api.Field, the form in which these endpoints take ids and
        /// user ids in bodies and queries.
        /// </summary>
        static string F(string plain) { return Api.Field(plain); }
        /// <summary>
        /// Q is F's result escaped for a query string. Ids go through Q, but a few calls below send
        /// a raw number instead.
        /// </summary>
        static string Q(string plain) { return Uri.EscapeDataString(F(plain)); }
        /// <summary>
        /// Reads the token as a string and runs it through Enc.DecryptStringAES. It is used on the
        /// ids that answers carry in that form: CustPkId, AclinkId and UserId.
        /// </summary>
        static string Plain(JToken field) { return Enc.DecryptStringAES((string)field); }

        /// <summary>An approved customer with two approved accounts that the bank knows with these balances.</summary>
        class Setup
        {
            /// <summary>
            /// Parent and Child hold account ids and ParentNo and ChildNo their account numbers.
            /// Sweep tests overwrite both pairs with accounts made by Known before saving the link.
            /// </summary>
            public string CustomerId, Parent, Child, ParentNo, ChildNo;

            /// <summary>
            /// With activeCustomer false the customer is never bulk-authorized, which is what the
            /// "Customer is Inactive" check relies on.
            /// </summary>
            public Setup(decimal parentBalance = 100000, decimal childBalance = 50000, bool activeCustomer = true)
            {
                // NewCustomer answers its key in the encoded form, so Plain is needed before the
                // id is used with int.Parse below.
                CustomerId = Plain(CustomerTests.NewCustomer()["CustPkId"]);
                if (activeCustomer) Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1",
                         new[] { new { CustPkId = CustomerId, ReviewStatus = 1 } });
                // Each number is "8" followed by a fresh seq padded to eleven digits, for example
                // seq 12346 gives "800000012346". The names on the next two lines use seq after
                // both increments, so parent and child share the child's value.
                ParentNo = "8" + (++seq).ToString("D11"); ChildNo = "8" + (++seq).ToString("D11");
                Parent = Account("Pool " + seq, ParentNo, parentBalance);
                Child = Account("Ward " + seq, ChildNo, childBalance);
            }

            public string Account(string name, string number, decimal balance)
            {
                // The balance row goes in before the account is saved, so that views of the link
                // can show the bank-side balance, as the 50000 check in LinkSaveViewListAndDelete
                // expects.
                UserDb.Row("insert into finaclegam (foracid, acct_name, clr_bal_amt, ifsc_code) values (:0, :1, :2, 'LMSB0000001')", number, name, balance);
                // AccountId "0" creates a new account. The CustomerId sent here is not where the
                // account ends up, as the list checks in LinkSaveViewListAndDelete show.
                var saved = Api.Post(Base + "AddEditAccount", new
                {
                    AccountId = "0", AccountName = name, AccountNumber = number, AccountType = "SavingAccount", BranchName = "1",
                    AccountStatus = "1", ContactPerson = "Ravi Kumar", MobileNumber = "9876543210", EmailId = "ravi@example.com",
                    MIVIVOAccountType = "SNA", CurrencyCode = "INR", CustomerId = CustomerId, userId = F("1")
                });
                // Unlike the other ids, this one is read as it stands and not through Plain. Link
                // later runs int.Parse on it, so it must come back as a plain number.
                string id = (string)saved["AccountId"];
                // Authorizes the new account, with ReviewStatus and Status both 1, so that it
                // counts as approved for linking.
                Api.Get(Base + "BulkAuthorize?UserId=" + Q("1") + "&accountId=" + Q(id) + "&ReviewStatus=" + Q("1") + "&Status=" + Q("1"));
                return id;
            }

            /// <summary>The link form's body: the parent as root (block 1), the child under it (block 2).</summary>
            public object Link(string name, string id = "0", string status = "1", params string[] children)
            {
                // The root has ParentId -1 and BlockId 1. Each child points at block 1 and takes
                // BlockId Count+1, so children (Child, third) give blocks 1, 2 and 3. The list
                // comes from an anonymous-typed array so that Add can take the same shape.
                var nodes = new[] { new { AcLinkRelationId = 0, AccountId = int.Parse(Parent), ParentId = -1, BlockId = 1 } }.ToList();
                // With no children passed, DefaultIfEmpty yields the setup's Child alone, giving
                // the two-node link most tests use.
                foreach (var c in children.DefaultIfEmpty(Child))
                    nodes.Add(new { AcLinkRelationId = 0, AccountId = int.Parse(c), ParentId = 1, BlockId = nodes.Count + 1 });
                // Id "0" saves a new link, while an existing id with status "5" is used for a
                // confirmed re-structure. Priority 3 is the value that GetMaxAccountLinkPrirority
                // later answers, and StructorId 1 is listed as "Fund Transfer".
                return new
                {
                    AccLink = new { AclinkId = id, CustomerId = CustomerId, OutputJson = "{}", AccLinkName = name, status = status,
                                    Comments = "", Oldcomment = "", UserId = F("1"), StructorId = 1, Priority = 3, oldAccStatus = "1",
                                    stageWorkFlowName = "", moduleName = Module },
                    AccLinkDetails = nodes
                };
            }

            /// <summary>An approved account of the customer under a number that the bank gateway holds.</summary>
            public string Known(string number)
            {
                // Writes an approved account (reviewstatus 2) straight into accountmaster, with
                // name and number stored through Enc.Encrypt, and answers the generated accountid
                // as a string. No balance row is added; the numbers used with it are ones the bank
                // gateway holds.
                return Convert.ToString(UserDb.Scalar("insert into accountmaster (accountname, accountnumber, customerid, branchid, accountstatus, " +
                    "reviewstatus) values (:0, :1, :2, 1, 1, 2) returning accountid", Enc.Encrypt("Known " + number), Enc.Encrypt(number), int.Parse(CustomerId)));
            }

            /// <summary>
            /// Saves a new two-node link (parent above Child) and answers the server's reply.
            /// </summary>
            public JToken Save(string name, string id = "0", string status = "1") { return Api.Post(Base + "AccountLink", Link(name, id, status)); }
        }

        /// <summary>
        /// The default job reads the saved, approved structure. GetAcccountMasterLinkEdited reads a
        /// confirmed but unapproved one, so the two can differ for the same id.
        /// </summary>
        static JToken View(string linkId, string job = "GetAcccountMasterLink")
        {
            return Api.Get(Base + job + "?AcLinkId=" + Q(linkId) + "&LoginUserId=" + Q("1") + "&WorkflowModuleName=" + Q(Module));
        }

        /// <summary>
        /// Works on both the save answer and the view answer, which carry the id under the same
        /// path.
        /// </summary>
        static string Id(JToken link) { return Plain(link["AccLink"]["AclinkId"]); }

        /// <summary>
        /// Sends a one-item array to ApproveReject. linkId must be a plain number for long.Parse,
        /// and status "5" is what link approval uses.
        /// </summary>
        static JToken Workflow(string linkId, string step, string status, string module = Module, string fromModule = "", string trigger = "", string user = "1")
        {
            return Api.Post(Base + "ApproveReject", new[] { new { moduleName = module, modulePrimaryKey = long.Parse(linkId), userId = F(user),
                aproveReject = step, customerId = 0, status = status, fromModule = fromModule, triggerPoint = trigger } });
        }

        /// <summary>
        /// "I" must come before "A". After both steps the view shows status "2" and stage
        /// "Approved", while the indent test shows that the "I" step alone leaves "Pending
        /// Approval".
        /// </summary>
        static void Approve(string linkId) { Workflow(linkId, "I", "5"); Workflow(linkId, "A", "5"); }

        /// <summary>A sweep property of the node (relation) of the account in the link.</summary>
        static void Property(string linkId, string accountId, string method, double amount, bool reverse = false, string direction = "One-way (child to parent)")
        {
            // isedited = 0 picks the node of the saved structure, not one added by a confirmed
            // edit. If no row matches, Convert.ToInt32 of a null scalar gives 0.
            int relation = Convert.ToInt32(UserDb.Scalar("select aclinkrelationid from accountlinkrelation where aclinkid = :0 and accountid = :1 and isedited = 0",
                                                         int.Parse(linkId), int.Parse(accountId)));
            // AcPropertyId 0 is sent each time, yet a second call for the same node edits its one
            // property row. The amount is used both as the fixed sweep and as the target balance.
            // TriggerPoint MOD matches the "No Transaction for MOD Sweep." answer for unapproved
            // links.
            var saved = Api.Post(Base + "AddAccountProperties", new
            {
                AcPropertyId = 0, AcLinkRelationId = relation, AccountType = "Child", SweepMethod = method, FixedSweepAmount = amount,
                TargetBalanceAmount = amount, Frequency = "Daily", FrequencyDay = "", FrequencyTime = "", SweepPriority = 1,
                SweepDirection = direction, ReverseSweep = reverse, TriggerPoint = "MOD", SweepStatus = true, UserId = F("1"), StructorId = 1
            });
            // A positive AcPropertyId is the only sign in the answer that the property was stored.
            Assert.True((int)saved["AcPropertyId"] > 0);
        }

        /// <summary>A user through the user form, approved, with this transaction limit; answers its id.</summary>
        static string UserWithLimit(string limit)
        {
            // The tag makes user name, e-mail and mobile unique. The mobile is "7" plus the tag's
            // last nine digits, for example tag 53827419025 gives 7827419025, so Substring needs a
            // tag of at least nine digits.
            string tag = (++seq).ToString();
            // TransactionLimit is the figure the sweep checks against the amount: a limit of 100
            // against a 300 sweep gives "User transction limit exeeds".
            var saved = Api.Post("/api/UserMasterApi/SaveUserMasterDetails", new JObject
            {
                ["UserId"] = "0", ["RoleId"] = new JArray(new JObject { ["RoleId"] = "1" }), ["UserName"] = "Sw" + tag, ["FirstName"] = "Sw" + tag,
                ["MiddleName"] = "", ["LastName"] = "Sweeper", ["Password"] = "Welcome@123", ["Gender"] = "F", ["BirthDate"] = "1990-05-01",
                ["EmailId"] = "sw" + tag + "@links.test", ["EmailId2"] = "", ["AdUserId"] = "", ["MobileNumber"] = "7" + tag.Substring(tag.Length - 9),
                ["AltMobileNumber"] = "", ["TransactionLimit"] = limit, ["CountryId"] = 1, ["StateId"] = 1, ["CityId"] = 1, ["Pincode"] = "400001",
                ["IsActive"] = "1", ["limit"] = "", ["UserType"] = "2", ["BankCorpUser"] = "0", ["BranchUser"] = "0", ["CreatedBy"] = F("1"),
                ["UpdatedBy"] = F("1"), ["loggedInUser"] = F("1"), ["reviewStatus"] = 1, ["NetBankingLoginId"] = "", ["ULBID"] = "",
                ["ULBChildID"] = "", ["EMPDESIGNATION"] = "Clerk", ["EMPGRADE"] = "A", ["AssociatedAcNoCustomer"] = new JArray()
            });
            // The new user's id comes back encoded and is decoded here, so callers pass it through
            // Q again.
            return Plain(saved["UserId"]);
        }

        [Fact]
        public void LinkSaveViewListAndDelete()
        {
            // Default balances: parent 100000, child 50000.
            var s = new Setup();
            string name = "Link " + seq;
            var saved = s.Save(name);
            Assert.Equal("Account link saved successfully.", (string)saved["msg"]);
            string id = Id(saved);
            Assert.Equal(name, (string)saved["AccLink"]["AccLinkName"]);

            var nodes = (JArray)View(id)["AccLinkDetails"];
            Assert.Equal(2, nodes.Count);
            // Although the request sends ParentId 1 (the root's block), the view answers the
            // parent's account id, as the next line checks.
            var child = nodes.Single(n => (string)n["AccountNumber"] == s.ChildNo);
            Assert.Equal(int.Parse(s.Parent), (int)child["ParentId"]);
            Assert.Equal(50000.0, (double)child["CurrentBalance"]);      // the bank's balance
            Assert.StartsWith("Ward ", (string)child["ACCOUNTNAME"]);

            // The new link is found by its decoded id and is still "Pending" because it has not
            // gone through Approve.
            var listed = Api.Get(Base + "GetAccountLinkingMaster?UserId=" + Q("1") + "&moduleName=" + Q(Module)).Single(l => Plain(l["AclinkId"]) == id);
            Assert.Equal("Pending", (string)listed["AccLinkStatusName"]);
            Assert.Equal("Fund Transfer", (string)listed["StructorName"]);
            Assert.Equal(3, (int)Api.Get(Base + "GetMaxAccountLinkPrirority?customerId=" + Q(s.CustomerId)));
            // With acLinkId 0, as for a new link, the name counts as taken (1). With the link's
            // own id it does not (0), so editing a link keeps its name.
            Assert.Equal(1, (int)Api.Get(Base + "fnDuplicateAccountLinkName?acLinkName=" + Q(name) + "&acLinkId=" + Q("0") + "&CustomerId=" + Q(s.CustomerId)));
            Assert.Equal(0, (int)Api.Get(Base + "fnDuplicateAccountLinkName?acLinkName=" + Q(name) + "&acLinkId=" + Q(id) + "&CustomerId=" + Q(s.CustomerId)));
            // "1" means the child already belongs to a link; after the delete the same call
            // answers "0".
            Assert.Equal("1", (string)Api.Get(Base + "fnAccountExistinAccountLink?AccountId=" + Q(s.Child)));
            // AddEditAccount saves every account under the customer 3707
            var accounts = Api.Get(Base + "GetAcccountListForAccLinkMaster?UserId=" + Q("1") + "&CustomerId=" + Q("3707"));
            // Account numbers come back encoded and are decoded before comparison.
            var numbers = accounts["AccountsList"].Select(a => Plain(a["AccountNumber"])).ToList();
            Assert.Contains(s.ParentNo, numbers);
            Assert.Contains(s.ChildNo, numbers);
            Assert.Contains(accounts["AccountTypeList"], t => (string)t["AccountTypeValue"] == "SavingAccount");
            // Empty because both accounts were saved under the other customer, not the one made by
            // Setup.
            Assert.Empty(Api.Get(Base + "GetAcccountListForAccLinkMaster?UserId=" + Q("1") + "&CustomerId=" + Q(s.CustomerId))["AccountsList"]);

            Assert.Equal("Account link deleted successfully.", (string)Api.Get(Base + "DeleteAccountMasterLinkById?id=" + Q(id) + "&loggedInUser=" + Q("1")));
            Assert.DoesNotContain(Api.Get(Base + "GetAccountLinkingMaster?UserId=" + Q("1") + "&moduleName=" + Q(Module)), l => Plain(l["AclinkId"]) == id);
            Assert.Equal("0", (string)Api.Get(Base + "fnAccountExistinAccountLink?AccountId=" + Q(s.Child)));
        }

        [Fact]
        public void ASecondLinkOfTheSameNameIsRefused()
        {
            var s = new Setup();
            string name = "Twin " + seq;
            s.Save(name);
            // Upper case and surrounding spaces still clash, so the name check ignores case and
            // trims. The refusal answers a null id and leaves one link row for the customer.
            var again = s.Save(" " + name.ToUpper() + " ");
            Assert.Equal("Account Link Name already exists.", (string)again["msg"]);
            Assert.Equal(JTokenType.Null, again["AccLink"]["AclinkId"].Type);
            Assert.Equal(1L, Convert.ToInt64(UserDb.Scalar("select count(*) from accountlinkmaster where customerid = :0", int.Parse(s.CustomerId))));
        }

        [Fact]
        public void ApprovalThenConfirmedStructureAndResetToTheApprovedOne()
        {
            var s = new Setup();
            string id = Id(s.Save("Tree " + seq));
            // Before approval, the reset prompt speaks of the last saved change. After Approve,
            // the same call speaks of the last approved change.
            Assert.Equal("Are you sure you want to Reset to last saved change?", (string)Api.Get(Base + "ResetTreeLable?AcLinkId=" + Q(id) + "&LoginUserId=" + Q("1")));
            Approve(id);
            var approved = View(id)["AccLink"];
            Assert.Equal("2", (string)approved["status"]);
            Assert.Equal("Approved", (string)approved["stageWorkFlowName"]);

            // a third account confirmed into the structure waits apart from the saved one
            string third = s.Account("Third " + seq, "8" + (++seq).ToString("D11"), 0);
            // The existing id with status "5" confirms a three-node structure (Child and third
            // under the parent). It is kept as an edited copy: the edited view shows the new name
            // while the normal view still has two nodes.
            var confirmed = Api.Post(Base + "AccountLinkForConfirmStructure", s.Link("Tree B " + seq, id, "5", s.Child, third));
            Assert.Equal(3, confirmed["AccLinkDetails"].Count());
            Assert.Equal("Tree B " + seq, (string)View(id, "GetAcccountMasterLinkEdited")["AccLink"]["AccLinkName"]);
            Assert.Equal(2, View(id)["AccLinkDetails"].Count());
            // The third account's node exists only in the edited copy, hence isedited = 1.
            int edited = Convert.ToInt32(UserDb.Scalar("select aclinkrelationid from accountlinkrelation where aclinkid = :0 and accountid = :1 and isedited = 1",
                                                       int.Parse(id), int.Parse(third)));
            // A property on the edited node is listed only by the Edited query and not by the
            // approved one.
            Api.Post(Base + "AddAccountProperties", new { AcPropertyId = 0, AcLinkRelationId = edited, SweepMethod = "Fixed Sweep", FixedSweepAmount = 10, UserId = F("1") });
            Assert.Equal(edited, (int)Api.Get(Base + "GetAllAccountPropertiesEdited?customerId=" + s.CustomerId).Single()["AcLinkRelationId"]);
            Assert.Empty(Api.Get(Base + "GetAllAccountProperties?customerId=" + s.CustomerId));

            Assert.Equal("Are you sure you want to Reset to last approved change?", (string)Api.Get(Base + "ResetTreeLable?AcLinkId=" + Q(id) + "&LoginUserId=" + Q("1")));
            // ResetTree throws away the edited copy and answers the approved structure: status
            // "2", two nodes, all of them under the same link id.
            var reset = Api.Get(Base + "ResetTree?AcLinkId=" + Q(id) + "&LoginUserId=" + Q("1"));
            Assert.Equal(id, (string)reset["AccLink"]["AclinkId"]);
            Assert.Equal("2", (string)reset["AccLink"]["status"]);
            Assert.Equal(2, reset["AccLinkDetails"].Count());
            Assert.All(reset["AccLinkDetails"], n => Assert.Equal(int.Parse(id), (int)n["AclinkId"]));
        }

        [Fact]
        public void PropertiesAreSavedEditedAndListedByCustomer()
        {
            var s = new Setup();
            string id = Id(s.Save("Props " + seq));
            Property(id, s.Child, "Fixed Sweep", 1500);
            // The second call replaces the first method on the same node, so one row remains with
            // "Zero Balance Sweep".
            Property(id, s.Child, "Zero Balance Sweep", 0);                // the node's one property row is edited
            var all = Api.Get(Base + "GetAllAccountProperties?customerId=" + s.CustomerId);
            var p = all.Single();
            Assert.Equal("Zero Balance Sweep", (string)p["SweepMethod"]);
            Assert.True((bool)p["SweepStatus"]);
            // Empty because no confirmed edit exists for this customer.
            Assert.Empty(Api.Get(Base + "GetAllAccountPropertiesEdited?customerId=" + s.CustomerId));
            Assert.Contains(Api.Get(Base + "GetAccoountLinkStatus"), x => (int)x["AccLinkStatusId"] == 2 && (string)x["AccLinkStatusName"] == "Approved");
            // One sweep method entry is expected for each siteconfiguration row.
            Assert.Equal(Convert.ToInt64(UserDb.Scalar("select count(*) from siteconfiguration")), Api.Get(Base + "fnGetSweepMethodSiteConfiguration").Count());
        }

        [Fact]
        public void SweepQueuesTheTransferWritesTheTtumAndIsReversed()
        {
            var s = new Setup();
            // The assignment runs before Known, so ChildNo already holds the gateway number when
            // the queue is queried below. The accounts made by Setup stay unused.
            s.Child = s.Known(s.ChildNo = "100000000001");  // accounts that the bank gateway holds, so that the sweep is posted
            s.Parent = s.Known(s.ParentNo = "100000000005");
            string id = Id(s.Save("Sweep " + seq));
            Approve(id);
            // A two-way property with reverse set, so the sweep can be undone later in this test.
            Property(id, s.Child, "Fixed Sweep", 1200, reverse: true, direction: "Two-way Sweep");
            string user = UserWithLimit("500000");

            string msg = (string)Api.Get(Base + "SweepOnAccounts?AclinkId=" + Q(id) + "&UserId=" + Q(user));
            Assert.Equal("Sweep Execution Pushed to Queue, please check sweep summary report for more detail.", msg);
            // The fixed amount 1200 is queued as a transfer from child to parent, and
            // sweeptracking marks it "Q".
            var q = UserDb.Row("select debitacctno, creditacctno, txnamount, modulename, status from transactionqueue where debitacctno = :0 order by 1 desc", s.ChildNo);
            Assert.Equal(s.ParentNo, (string)q["creditacctno"]);
            Assert.Equal(1200m, (decimal)q["txnamount"]);
            Assert.Equal("Account Link Sweep", (string)q["modulename"]);
            Assert.Equal("Q", (string)UserDb.Scalar("select transactionstatus from sweeptracking where aclinkid = :0", int.Parse(id)));

            // Writes the TTUM file for the user's sweeps and answers its relative path.
            string file = (string)Api.Get(Base + "FnTTUMDownloadFile?UserId=" + Q(user));
            Assert.StartsWith("SweepChargesXlsx/TTUM_SweepTransaction_", file);
            // Sent raw with the admin token because the answer is a text file, not JSON. Each leg
            // appears as the account number followed by five spaces and the currency.
            var response = Api.Send(System.Net.Http.HttpMethod.Get, Base + "FnDownloadTTUMTextFile", Api.AdminToken);
            string ttum = response.Content.ReadAsStringAsync().Result;
            Assert.Contains(s.ChildNo + "     INR", ttum);
            Assert.Contains(s.ParentNo + "     INR", ttum);

            // the bank posts the sweep; a posted sweep is reversed
            string sweep = Convert.ToString(UserDb.Scalar("select transactionid from sweeptracking where aclinkid = :0", int.Parse(id)));
            // Posting the queued sweep is what makes it eligible for reversal.
            Assert.Equal("Successful", (string)Api.Get("/api/ReportsApi/RetryPostingSweep?Id=" + Q(sweep)));
            msg = (string)Api.Get(Base + "ReverseSweepOnAccounts?AcLinkId=" + Q(id) + "&UserId=" + Q(user));
            Assert.Equal("ReverseSweep Execution Pushed to Queue, please check sweep summary report for more detail.", msg);
            // Newest first, so the reversal just queued is read: parent to child for the same
            // 1200.
            var back = UserDb.Row("select modulename, txnamount from transactionqueue where debitacctno = :0 and creditacctno = :1 order by transactionqueueid desc", s.ParentNo, s.ChildNo);
            Assert.Equal("Account Link ReverseSweep", (string)back["modulename"]);
            Assert.Equal(1200m, (decimal)back["txnamount"]);
            // undone once: nothing is left to reverse
            Assert.Equal("No Transactions For Revese Sweep.", (string)Api.Get(Base + "ReverseSweepOnAccounts?AcLinkId=" + Q(id) + "&UserId=" + Q(user)));
        }

        [Fact]
        public void PostedSweep_ShowsAsDoneInTheReportAndIsCharged()
        {
            // Passing neither balance nor activeCustomer keeps Setup's defaults, though the link
            // is built from the Known accounts below.
            var s = new Setup();
            // two accounts of the customer that the bank gateway holds, so that the sweep is posted
            s.Parent = s.Known("100000000001");
            s.Child = s.Known("100000000002");
            string id = Id(s.Save("Posted " + seq));
            Approve(id);
            Property(id, s.Child, "Fixed Sweep", 75);
            // Charge configuration for the customer. Going by the check at the end, a 75 sweep is
            // charged 0.75, that is 1 percent.
            ChargeTests.SaveConfig(int.Parse(s.CustomerId), "3", "1");
            Api.Get(Base + "SweepOnAccounts?AclinkId=" + Q(id) + "&UserId=" + Q(UserWithLimit("500000")));
            string sweep = Convert.ToString(UserDb.Scalar("select transactionid from sweeptracking where aclinkid = :0", int.Parse(id)));
            // The sweep must be posted before the report lists it as Success and before a charge
            // exists.
            Assert.Equal("Successful", (string)Api.Get("/api/ReportsApi/RetryPostingSweep?Id=" + Q(sweep)));

            var done = Api.Get("/api/ReportsApi/GetAllSweepReports?userId=" + Q("1") + "&debitAccountNumber=100000000002&creditAccountNumber=" +
                               "&fromDate=&toDate=&sortOrder=desc&PageNo=1&PageSize=10&status=Success");
            Assert.Contains(done, r => (string)r["SweepId"] == sweep);
            string customer = (string)UserDb.Scalar("select customername from customermaster where custpkid = :0", int.Parse(s.CustomerId));
            // The charges list is filtered by customer name, so the name is read from
            // customermaster first.
            var charge = Api.Post("/api/SweepChargesApi/GetSweepChargesList", ChargeTests.Filter(customer, "1"))["SweepCharges"].Single();
            Assert.Equal(0.75, (double)charge["charges"]);  // 1 percent of the sweep
        }

        [Fact]
        public void SweepChecksRefuseWhatTheRulesForbid()
        {
            // A child balance of 500 makes a 1200 sweep fail on balance while a 300 sweep passes
            // that check.
            var s = new Setup(childBalance: 500);
            string id = Id(s.Save("Rules " + seq));
            // a link not approved is not swept
            Assert.Equal("No Transaction for MOD Sweep.", (string)Api.Get(Base + "SweepOnAccounts?AclinkId=" + Q(id) + "&UserId=" + Q("1")));
            Approve(id);

            // Fails on balance: 1200 is more than the child's 500.
            Property(id, s.Child, "Fixed Sweep", 1200);
            string user = UserWithLimit("500000");
            Assert.Equal("Sweep Execution Unsuccessful, please check sweep summary report for more detail.",
                         (string)Api.Get(Base + "SweepOnAccounts?AclinkId=" + Q(id) + "&UserId=" + Q(user)));
            Assert.Equal("Insufficient balance in Debit Account", Last(id));

            // 300 fits the balance, but the fresh user's limit of 100 is lower, so the limit check
            // fails next.
            Property(id, s.Child, "Fixed Sweep", 300);
            Api.Get(Base + "SweepOnAccounts?AclinkId=" + Q(id) + "&UserId=" + Q(UserWithLimit("100")));
            Assert.Equal("User transction limit exeeds", Last(id));

            // With the direction left at its placeholder, the sweep stops on direction even for a
            // user whose limit allows it.
            Property(id, s.Child, "Fixed Sweep", 300, direction: "Select Sweep Direction");
            Api.Get(Base + "SweepOnAccounts?AclinkId=" + Q(id) + "&UserId=" + Q(user));
            Assert.Equal("Sweep Direction not set", Last(id));
            // None of the three failed attempts queued a transfer.
            Assert.Equal(0L, Convert.ToInt64(UserDb.Scalar("select count(*) from transactionqueue where debitacctno = :0", s.ChildNo)));

            // the link of a customer not approved (not active) is not swept
            var pending = new Setup(activeCustomer: false);
            string other = Id(pending.Save("Pending customer " + seq));
            Approve(other);
            Property(other, pending.Child, "Fixed Sweep", 300);
            Assert.Equal("Customer is Inactive", (string)Api.Get(Base + "SweepOnAccounts?AclinkId=" + Q(other) + "&UserId=" + Q(user)));
        }

        /// <summary>
        /// Orders newest first, so the first row is the error of the latest attempt for the link.
        /// </summary>
        static string Last(string linkId)
        {
            return (string)UserDb.Scalar("select errormessage from sweeptracking where aclinkid = :0 order by transactionid desc", int.Parse(linkId));
        }

        [Fact]
        public void BulkSweepRequestIsApprovedThenRun()
        {
            var links = new[] { new Setup(), new Setup() };
            // Both links get distinct names: "Bulk 0 …" and "Bulk 1 …".
            string[] ids = links.Select((s, i) => Id(s.Save("Bulk " + i + " " + seq))).ToArray();
            for (int i = 0; i < 2; i++)
            {
                Approve(ids[i]);
                Property(ids[i], links[i].Child, "Fixed Sweep", 700);
            }
            // sweepStatus 7 on both links asks for sweep execution approval, which the sweep
            // module list then shows as SweepExecutionApproval 1.
            Api.Post(Base + "UpdateAccountLinkMaster", ids.Select(id => new { AclinkId = id, status = "2", UserId = F("1"), sweepStatus = 7 }).ToArray());
            var row = Api.Get(Base + "GetAccountLinkingMaster?UserId=" + Q("1") + "&moduleName=" + Q("Account Link Sweep")).Single(l => Plain(l["AclinkId"]) == ids[0]);
            Assert.Equal(1, (int)row["SweepExecutionApproval"]);

            // the approver runs the sweep of both links, approved in one batch: each is swept once
            string user = UserWithLimit("500000");
            // Each step sends both links in one array with fromModule "Bulk AccLink". The "A" step
            // runs the sweeps under the approver's limit.
            foreach (string step in new[] { "I", "A" })
                Api.Post(Base + "ApproveReject", ids.Select(id => new { moduleName = "Account Link Sweep", modulePrimaryKey = long.Parse(id), userId = F(user),
                    aproveReject = step, customerId = 0, status = "7", fromModule = "Bulk AccLink", triggerPoint = "MOD" }).ToArray());
            for (int i = 0; i < 2; i++)
            {
                // Status 9 follows the executed sweep. Joining every queued amount for the child
                // proves a single run: two runs would give "700.00,700.00".
                Assert.Equal(9, Convert.ToInt32(UserDb.Scalar("select sweepstatus from accountlinkmaster where aclinkid = :0", int.Parse(ids[i]))));
                Assert.Equal("700.00", (string)UserDb.Scalar("select string_agg(txnamount::text, ',') from transactionqueue where debitacctno = :0", links[i].ChildNo));
            }
        }

        [Fact]
        public void FundDisbursementApprovedIsQueued()
        {
            var s = new Setup();
            // no job of the application makes an indent: one is written as its form would
            int fund = Convert.ToInt32(UserDb.Row("insert into indentmaster (customerid, fromaccountid, toaccountid, amount, transfertype, createdby) " +
                                                  "values (:0, :1, :2, 2500, 2, 1) returning indentid", int.Parse(s.CustomerId), int.Parse(s.Parent), int.Parse(s.Child))[0]);
            // The fund workflow uses its own module name with the same I-then-A steps as link
            // approval.
            Workflow(fund.ToString(), "I", "5", "Fund Disbursment");
            Assert.Equal("Pending Approval", (string)UserDb.Scalar("select workflowstagename from indentmaster where indentid = :0", fund));
            Workflow(fund.ToString(), "A", "5", "Fund Disbursment");
            var indent = UserDb.Row("select status, workflowstagename, creditstatus, tranid from indentmaster where indentid = :0", fund);
            Assert.Equal(3, Convert.ToInt32(indent["status"]));
            Assert.Equal("Approved", (string)indent["workflowstagename"]);
            Assert.Equal("Pushed to queue", (string)indent["creditstatus"]);
            // The indent's tranid ties it to the queued transfer, which credits the child by NEFT.
            var q = UserDb.Row("select creditacctno, txnamount, transactionmode from transactionqueue where tranid = :0", (string)indent["tranid"]);
            Assert.Equal(s.ChildNo, (string)q["creditacctno"]);
            Assert.Equal("NEFT", (string)q["transactionmode"]);
        }

        [Fact]
        public void PrioritySweepsRunTheListedLinksAndServiceSweepsAreQueued()
        {
            var s = new Setup();
            string id = Id(s.Save("Priority " + seq));
            Approve(id);
            Property(id, s.Child, "Fixed Sweep", 400, reverse: true, direction: "Two-way Sweep");
            string user = UserWithLimit("500000");
            // The link id goes into AccLinkIdList as a raw number, not through Q.
            Assert.Equal("Sweep Execution done, Please check sweeep summary report.",
                         (string)Api.Get(Base + "SweepExecuteonPriority?AccLinkIdList=" + id + "&UserId=" + Q(user)));
            Assert.Equal(400m, (decimal)UserDb.Scalar("select txnamount from transactionqueue where debitacctno = :0", s.ChildNo));
            Assert.Equal("Reverse Sweep Execution done, Please check sweeep summary report.",
                         (string)Api.Post(Base + "ReverseSweepExecuteonPriority?UserId=" + Q(user), new[] { new { AclinkId = id, Priority = 1 } }));
            Assert.Equal(400m, (decimal)UserDb.Scalar("select txnamount from transactionqueue where debitacctno = :0", s.ParentNo));

            // Only the HTTP status is checked. The effect is read from sweepservicelist, which
            // stores the trigger point per link.
            var handed = Api.Send(System.Net.Http.HttpMethod.Get, Base + "AddSweepListToServiceTable?triggerPoint=" + Q("EOD") + "&AcLinkIdList=" + Q(id), Api.AdminToken);
            Assert.True(handed.IsSuccessStatusCode);
            Assert.Equal("EOD", (string)UserDb.Scalar("select triggerpoint from sweepservicelist where aclinkid = :0", int.Parse(id)));
        }

        [Fact]
        public void UploadFromServiceRecordsTheImportAndStoresTheGoodRows()
        {
            string customer = (string)CustomerTests.NewCustomer()["CustomerName"];
            // The customer is found again by name because only CustomerName is read from the new
            // customer's answer.
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1",
                     new[] { new { CustPkId = UserDb.Scalar("select custpkid from customermaster where customername = :0", customer).ToString(), ReviewStatus = 1 } });
            var form = new System.Net.Http.MultipartFormDataContent();
            form.Add(new System.Net.Http.ByteArrayContent(new byte[] { 80, 75, 3, 4 }), "file", "accounts" + seq + ".xlsx");
            // PostFile answers a JSON string, the stored name, which keeps the uploaded base name
            // followed by "_".
            string file = (string)JToken.Parse(Api.Send(System.Net.Http.HttpMethod.Post, Base + "PostFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result);
            Assert.StartsWith("accounts" + seq + "_", file);
            // Registers the uploaded file as an import and answers the import list. The one for
            // this file must be "Uploaded" before rows can be sent against its ImportId.
            var import = Api.Get(Base + "GetAndInsertImportFileData?userId=" + Q("1") + "&fileName=" + Q(file)).First(i => (string)i["FileName"] == file);
            Assert.Equal("Uploaded", (string)import["Status"]);

            string number = "8" + (++seq).ToString("D11");
            // Both rows share one account number and differ only in name and mobile.
            Func<string, string, object> row = (name, mobile) => new
            {
                AccountName = name, AccountNumber = number, AccountType = "SBA", MIVIVOAccountType = "SNA", CustomerName = customer,
                BranchName = "Mumbai Main", ContactPerson = "Asha Rao", DstCd = "482", PrvcCd = "27", MobileNumber = mobile,
                EmailId = "asha@example.com", AccountAddress = "1 Bank Street"
            };
            var answer = Api.Post(Base + "UploadAccountFromService?headerColumns=AccountName,AccountNumber,AccountType,MIVIVOAccountType,CustomerName,"
                + "ContactPerson,DistrictCode,StateCode,MobileNumber,EmailId,AccountAddress&UserId=1&FileName=accounts.xlsx&importId=" + (int)import["ImportId"],
                new[] { row("Uploaded " + seq, "9876543211"), row("Uploaded B " + seq, "98765") });
            string summary = answer["m_StringValue"].ToString();
            // The short mobile is reported under row 3, and the valid first row is not stored
            // either, so the batch imports 0 of 2.
            Assert.StartsWith("Red,<br/> Records 0/2 imported", summary);
            Assert.Contains("3 Mobile Number must be 10 digits.", summary);

            import = Api.Get(Base + "GetAndInsertImportFileData?userId=" + Q("1") + "&fileName=" + Q(file)).First();
            answer = Api.Post(Base + "UploadAccountFromService?headerColumns=AccountName,AccountNumber,AccountType,MIVIVOAccountType,CustomerName,"
                + "ContactPerson,DistrictCode,StateCode,MobileNumber,EmailId,AccountAddress&UserId=1&FileName=accounts.xlsx&importId=" + (int)import["ImportId"],
                new[] { row("Uploaded " + seq, "9876543211") });
            // The good row alone imports, and accountmaster then holds exactly one row for the
            // encoded number, so nothing remained from the refused batch.
            Assert.StartsWith("Green,<br/> Records 1/1 imported", answer["m_StringValue"].ToString());
            Assert.Equal(1L, Convert.ToInt64(UserDb.Scalar("select count(*) from accountmaster where accountnumber = :0", Enc.Encrypt(number))));
        }

        [Fact]
        public void BulkTtumFileIsWrittenAndUploadedOverSftp()
        {
            string debit = "8" + (++seq).ToString("D11"), credit = "8" + (++seq).ToString("D11");
            var legs = new System.Collections.Generic.List<LMSBankApi.Services.BulkUploadTtum>
            {
                new LMSBankApi.Services.BulkUploadTtum { foracid = debit, sol_id = "0001", part_tran_type = "D", tran_amt = "250.00", tran_particular = "CLMS" + seq },
                new LMSBankApi.Services.BulkUploadTtum { foracid = credit, sol_id = "0002", part_tran_type = "C", tran_amt = "250.00", tran_particular = "CLMS" + seq }
            };
            // Writes the two legs, debit and credit of 250.00, to a local file with the given
            // extension and answers its path.
            string local = LMSBankApi.Services.CommanCls.createTtum(legs, "ttum");
            Assert.EndsWith(".ttum", local);
            var s = System.Configuration.ConfigurationManager.AppSettings;
            LMSBankApi.Services.CommanCls.sftp(s["BulkTtumFtpServerHost"], s["BulkTtumFtpServerUname"], s["BulkTtumFtpServerPass"], local, s["BulkTtumFtpPath"]);
            // Four levels up from the test output folder is the root, under which the uploaded
            // copy is read from run/sftp/upload.
            string root = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            var doc = System.Xml.Linq.XDocument.Load(System.IO.Path.Combine(root, "run/sftp/upload", System.IO.Path.GetFileName(local)));
            // The uploaded file is XML with one BulkUploadTtum element per leg, in order. INR is
            // expected although the legs set no currency.
            Assert.Equal(new[] { debit + "/D/INR", credit + "/C/INR" },
                         doc.Root.Elements("BulkUploadTtum").Select(e => (string)e.Element("foracid") + "/" + (string)e.Element("part_tran_type") + "/" + (string)e.Element("tran_crncy_code")).ToArray());
            // Removes the local file written by createTtum; the uploaded copy is left in place.
            System.IO.File.Delete(local);
        }
    }
}
