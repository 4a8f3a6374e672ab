/*
 * Drives the scheme master and scheme head endpoints through the running host, and checks their
 * replies against direct database reads made with UserDb. SaveScheme, SaveTree and SaveHead post
 * the request bodies; NewScheme and NewHead add a record and then find its id by its unique name;
 * NewAccount, BankAccount and NewCustomer create the accounts and customers that a scheme's tree
 * and sweeps need. Run, serial and seq keep names, codes and account numbers apart between tests
 * and between runs. Most tests take a record through maker-checker steps in a fixed order and
 * assert the reviewstatus after each step.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>The jobs of api/SchemeMasterApi and api/SchemeHeadApi, through the host.</summary>
    public class SchemeTests
    {
        /// <summary>
        /// Base paths of the two controllers; every helper appends an action name to one of them.
        /// </summary>
        const string Sm = "/api/SchemeMasterApi/";
        const string Sh = "/api/SchemeHeadApi/";
        /// <summary>
        /// The Ticks digits from index 6 onward, so 638400123456789012 gives "123456789012"; bill
        /// numbers and head codes built from it differ from one run to the next.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(6);
        /// <summary>
        /// Starts at the last twelve digits of Ticks and is incremented before every use, so
        /// account numbers and user tags never repeat within a run.
        /// </summary>
        static long seq = DateTime.Now.Ticks % 1000000000000L;
        /// <summary>
        /// Bumped through Interlocked.Increment in Name, so two names built in the same instant
        /// still differ.
        /// </summary>
        static int serial;

        static string F(string plain) { return Api.Field(plain); }
        /// <summary>
        /// An empty value is returned unchanged so a parameter can be sent blank; any other value
        /// goes through F and is then URL-escaped.
        /// </summary>
        static string Q(string plain) { return plain == "" ? "" : Uri.EscapeDataString(F(plain)); }
        /// <summary>
        /// Passes a reply field, read as a string, to clsEncr.DecryptStringAES; the ids the host
        /// returns in this form are compared only after this step.
        /// </summary>
        static string Plain(JToken field) { return new clsEncr().DecryptStringAES((string)field); }
        /// <summary>
        /// The third call of Name("Scheme") gives "Scheme &lt;Run&gt; 3".
        /// </summary>
        static string Name(string what) { return what + " " + Run + " " + System.Threading.Interlocked.Increment(ref serial); }

        // ---- schemes ----------------------------------------------------------------------------

        static JObject SaveScheme(int id, string name, string amount = "150000", int customerId = 0, int accountId = 0)
        {
            // SchemeId 0 adds a scheme and any other id edits it. The tests read the outcome from
            // the reply's msg and reviewstatus, not from the HTTP status.
            return (JObject)Api.Post(Sm + "AddEditScheme", new
            {
                SchemeId = id, SchemeName = name, Amount = amount, Status = 1, CustomerId = customerId,
                userid = F("1"), reviewstatus = 0, AccountId = accountId
            });
        }

        /// <summary>
        /// SingleOrDefault gives null once a scheme is gone, which the delete test asserts on.
        /// </summary>
        static JToken Scheme(int id) { return Api.Get(Sm + "GetSchemMasterListById?id=" + Q(id.ToString())).SingleOrDefault(); }

        /// <summary>
        /// Reads reviewstatus straight from schememaster, so a stale or rejected authorization can
        /// be checked even when the API rows look unchanged.
        /// </summary>
        static int Review(int id) { return Convert.ToInt32(UserDb.Scalar("select reviewstatus from schememaster where smschemeid = :0", id)); }

        static int NewScheme(string name, int customerId = 0)
        {
            // Once the save message is confirmed, the id is found by listing user 1's schemes and
            // matching the unique name; Single fails if the name turns up twice.
            Assert.Equal("Scheme saved successfully and sent for authorization", (string)SaveScheme(0, name, customerId: customerId)["msg"]);
            return (int)Api.Get(Sm + "GetSchemMasterList?UserId=" + Q("1")).Single(s => (string)s["SchemeName"] == name)["SchemeId"];
        }

        static void Authorize(int id, int review, int status)
        {
            // Sends the review status the checker expects the scheme to be in, together with 1 to
            // approve or 0 to reject. The workflow test shows that a review value which no longer
            // matches changes nothing.
            Api.Get(Sm + "SchemeBulkAuthorize?UserId=" + Q("1") + "&SchemeId=" + Q(id.ToString()) + "&ReviewStatus=" + Q(review.ToString())
                    + "&Status=" + Q(status.ToString()));
        }

        [Fact]
        public void SchemeSave_ListViewAuditAndDuplicateName()
        {
            string name = Name("Scheme");
            int id = NewScheme(name);
            var row = Scheme(id);
            Assert.Equal(name, (string)row["SchemeName"]);
            // Amounts come back as two-decimal strings, and an untouched scheme still has all
            // 150000 unutilized.
            Assert.Equal("150000.00", (string)row["Amount"]);
            Assert.Equal("150000.00", (string)row["UnutilizedAmount"]);
            Assert.Equal("Pending", (string)row["StatusTitle"]);
            Assert.Equal(1, (int)row["reviewstatus"]);
            Assert.Equal(name, (string)Api.Get(Sm + "GetEditedSchemMasterListById?SchemeId=" + Q(id.ToString()))["SchemeName"]);
            var audit = Api.Get(Sm + "GetCreatedNUpatedDateOfSchemeMaster?SchemeID=" + Q(id.ToString()));
            Assert.Single(audit);
            Assert.False(string.IsNullOrEmpty((string)audit[0]["CreatedDate"]));

            // the harmless mistake: a second scheme of the same name is refused, and the check says so
            Assert.Equal("Scheme name already exists", (string)SaveScheme(0, name.ToUpper())["msg"]);
            // The duplicate check answers 1 for a new scheme, but 0 when SchemeId names the scheme
            // that already owns the name.
            Assert.Equal(1, (int)Api.Get(Sm + "fnDuplicateSchemeName?SchemeName=" + Q(name) + "&SchemeId=" + Q("0")));
            Assert.Equal(0, (int)Api.Get(Sm + "fnDuplicateSchemeName?SchemeName=" + Q(name) + "&SchemeId=" + Q(id.ToString())));
            // An amount of "0" is refused with a message instead of being saved.
            Assert.Equal("Scheme amount must be greater than zero", (string)SaveScheme(0, Name("Scheme"), "0")["msg"]);

            // a scheme not yet approved is changed in place
            Assert.Equal(1, (int)SaveScheme(id, name + " A", "2000")["reviewstatus"]);
            // A pending scheme has no approved values to protect, so the rename shows at once in
            // the live row.
            Assert.Equal(name + " A", (string)Scheme(id)["SchemeName"]);
        }

        [Fact]
        public void SchemeWorkflow_EditOfAnApprovedSchemeWaitsForTheChecker()
        {
            string name = Name("Scheme Flow");
            int id = NewScheme(name);
            // A pending scheme is not offered in the dropdown. Approval moves reviewstatus from 1
            // to 2, shows as "Active" and puts it there.
            Assert.DoesNotContain(Api.Get(Sm + "GetSchemeListForDropdown?SchemeId=" + Q("0")), s => (int)s["SchemeId"] == id);
            Authorize(id, 1, 1);
            Assert.Equal(2, Review(id));
            Assert.Equal("Active", (string)Scheme(id)["StatusTitle"]);
            Assert.Contains(Api.Get(Sm + "GetSchemeListForDropdown?SchemeId=" + Q("0")), s => (int)s["SchemeId"] == id);

            // Editing an approved scheme gives reviewstatus 4. The live row keeps the old name,
            // GetEditedSchemMasterListById shows the new one, and any further edit is refused
            // while the request is pending.
            var saved = SaveScheme(id, name + " B", "99000");
            Assert.Equal(4, (int)saved["reviewstatus"]);
            Assert.Equal(name, (string)Scheme(id)["SchemeName"]);
            Assert.Equal(name + " B", (string)Api.Get(Sm + "GetEditedSchemMasterListById?SchemeId=" + Q(id.ToString()))["SchemeName"]);
            Assert.Equal("Scheme has a pending request", (string)SaveScheme(id, name + " C")["msg"]);

            Authorize(id, 1, 1);                       // a stale review status changes nothing
            Assert.Equal(4, Review(id));
            Authorize(id, 4, 0);                       // rejected: the approved values stay
            // After the rejection reviewstatus is 6 and the edited view falls back to the approved
            // name.
            Assert.Equal(6, Review(id));
            Assert.Equal(name, (string)Api.Get(Sm + "GetEditedSchemMasterListById?SchemeId=" + Q(id.ToString()))["SchemeName"]);

            // This edit is approved through the bulk endpoint, which takes a list of id and
            // reviewstatus pairs; reviewstatus 5 means the pending values replaced the live name
            // and amount.
            SaveScheme(id, name + " D", "99000");
            Api.Post(Sm + "BulkSchemeAuthorize?userID=" + Q("1") + "&AuthorizeStatus=1", new[] { new { SchemeId = id, reviewstatus = 4 } });
            Assert.Equal(5, Review(id));
            Assert.Equal(name + " D", (string)Scheme(id)["SchemeName"]);
            Assert.Equal("99000.00", (string)Scheme(id)["Amount"]);
        }

        [Fact]
        public void SchemeDelete_AtOnceBeforeApprovalAndThroughTheCheckerAfter()
        {
            int fresh = NewScheme(Name("Scheme Del"));
            // A scheme that was never approved is deleted at once.
            Assert.Equal("Scheme deleted successfully", (string)Api.Get(Sm + "DeleteSchemeById?id=" + Q(fresh.ToString()) + "&userid=" + Q("1")));
            Assert.Null(Scheme(fresh));

            int approved = NewScheme(Name("Scheme Del"));
            // After approval a delete only sends a request, and the row stays until the checker
            // approves it with review 7; after that a second delete answers "Scheme not found".
            Authorize(approved, 1, 1);
            Assert.Equal("Scheme deletion sent for authorization",
                (string)Api.Get(Sm + "DeleteSchemeById?id=" + Q(approved.ToString()) + "&userid=" + Q("1")));
            Assert.NotNull(Scheme(approved));
            Authorize(approved, 7, 1);
            Assert.Null(Scheme(approved));
            Assert.Equal("Scheme not found", (string)Api.Get(Sm + "DeleteSchemeById?id=" + Q(approved.ToString()) + "&userid=" + Q("1")));

            int bulk = NewScheme(Name("Scheme Del"));
            // The bulk delete removes an unapproved scheme at once, and its message differs in
            // capitals from the single delete's.
            Assert.Equal("Scheme Deleted Successfully", (string)Api.Get(Sm + "BulkDeleteSchemeById?id=" + Q(bulk.ToString())));
            Assert.Null(Scheme(bulk));
        }

        [Fact]
        public void Bills_AddedToASchemeAreListedAndChanged()
        {
            int id = NewScheme(Name("Scheme Bill"));
            string bill = "BILL-" + Run;
            // billId 0 adds a bill. Posting the listed billId later with status 0 updates that
            // same bill and adds no new one.
            Assert.Equal("Bill Added Successfully", (string)Api.Post(Sm + "AddBillToScheme", new { billId = 0, billNumber = bill, schemeId = id, status = 1, userid = F("1") }));
            var listed = Api.Post(Sm + "GetBillToScheme", new { schemeId = id, userid = F("1") }).Single();
            Assert.Equal(bill, (string)listed["billNumber"]);
            Assert.Equal(1, (int)listed["updatedBy"]);
            // the village reports' pick lists offer the scheme and its active bill
            Assert.Contains(Api.Get("/api/MiscellaneousApi/GetSchemeList?userId=" + Q("1")), s => Plain(s["SchemeId"]) == id.ToString());
            // The scheme list returns SchemeId in the form Plain reads, while bill names are
            // compared as sent.
            Assert.Contains(Api.Get("/api/MiscellaneousApi/GetBillList"), b => (string)b["BillName"] == bill);
            Api.Post(Sm + "AddBillToScheme", new { billId = (int)listed["billId"], billNumber = bill, schemeId = id, status = 0, userid = F("1") });
            Assert.Equal(0, (int)Api.Post(Sm + "GetBillToScheme", new { schemeId = id, userid = F("1") }).Single()["status"]);
            // Once inactive, the bill is gone from GetBillList but still listed for its scheme.
            Assert.DoesNotContain(Api.Get("/api/MiscellaneousApi/GetBillList"), b => (string)b["BillName"] == bill);
        }

        // ---- a scheme's account tree ------------------------------------------------------------

        /// <summary>A new approved account through the accounts' own jobs; answers its id.</summary>
        static int NewAccount()
        {
            // "8" and then seq padded to twelve digits, so seq 42 gives "8000000000042".
            string number = "8" + (++seq).ToString("D12");
            var saved = (JObject)Api.Post("/api/AccountMasterApi/AddEditAccount", new
            {
                AccountId = "0", AccountName = Name("Scheme Ac"), AccountNumber = number, AccountType = "SavingAccount",
                BranchName = "1", AccountStatus = "1", ContactPerson = "Ravi Kumar", MobileNumber = "9876543210",
                EmailId = "ravi@example.com", MIVIVOAccountType = "SNA", CurrencyCode = "INR", userId = F("1")
            });
            // The id comes back as a string. BulkAuthorize with review 1 and status 1 approves the
            // account before it is placed in a tree.
            string id = (string)saved["AccountId"];
            Api.Get("/api/AccountMasterApi/BulkAuthorize?UserId=" + Q("1") + "&accountId=" + Q(id) + "&ReviewStatus=" + Q("1") + "&Status=" + Q("1"));
            return int.Parse(id);
        }

        static int NewCustomer(bool approve)
        {
            // The new customer's CustPkId is read through Plain. It is approved only when asked,
            // so a sweep test can use an unapproved customer.
            var saved = CustomerTests.NewCustomer();
            var id = Plain(saved["CustPkId"]);
            if (approve)
                Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1",
                         new[] { new { CustPkId = id, ReviewStatus = 1 } });
            return int.Parse(id);
        }

        static JObject SaveTree(int linkId, int customerId, int schemeId, int status, params object[] relations)
        {
            // The tree is saved in one post: the link header and its relation rows. OutputJson
            // records the number of relations, and Priority is always 3, the value the
            // max-priority query returns later. The tests send status 1 to save and 2 to approve.
            return (JObject)Api.Post(Sm + "InsertUpdateSchemeAccountLinkMaster", new
            {
                SchemeAccountLink = new
                {
                    SchemeAclinkId = linkId, CustomerId = customerId, OutputJson = "{\"tree\":" + relations.Length + "}",
                    SchemeAccountstatus = status.ToString(), Comments = "tree " + Run, UserId = F("1"), SchemeId = schemeId, Priority = 3
                },
                SchemeAccountLinkRelationDetails = relations
            });
        }

        /// <summary>A root account and a child under it.</summary>
        static object[] Tree(int root, int child, int rootRelation = 0, int childRelation = 0)
        {
            // Relation ids of 0 add new rows, while saved ids edit the rows they name. ParentId -1
            // marks the root, and the child's ParentId 1 points at the root's BlockId, not at an
            // account id.
            return new object[]
            {
                new { scAcLinkRelationId = rootRelation, AccountId = root, ParentId = -1, BlockId = 1, scBudgetedAmount = 5000 },
                new { scAcLinkRelationId = childRelation, AccountId = child, ParentId = 1, BlockId = 2, scBudgetedAmount = 1500 },
            };
        }

        [Fact]
        public void AccountTree_SaveViewPropertiesResetAndClear()
        {
            // The customer stays unapproved here; only the sweep tests need an approved customer.
            int customer = NewCustomer(false), scheme = NewScheme(Name("Scheme Tree"), customer);
            int root = NewAccount(), child = NewAccount();
            // CustomerId is sent empty, and each candidate's AccountId is read through Plain
            // before it is compared.
            var parents = Api.Get(Sm + "GetAcccountListForSchemeParentAccount?UserId=" + Q("1") + "&CustomerId=")["AccountsList"];
            Assert.Contains(parents, a => Plain(a["AccountId"]) == root.ToString());
            // The structure type with id 2 must be named "NEFT".
            Assert.Contains(Api.Get(Sm + "GetStructorType"), t => (int)t["StructorId"] == 2 && (string)t["StructorName"] == "NEFT");

            var saved = SaveTree(0, customer, scheme, 1, Tree(root, child));
            Assert.Equal("Scheme account link saved successfully", (string)saved["msg"]);
            int link = (int)saved["SchemeAccountLink"]["SchemeAclinkId"];
            var rel = saved["SchemeAccountLinkRelationDetails"];
            Assert.Equal(2, rel.Count());
            var childRel = rel.Single(r => (int)r["AccountId"] == child);
            Assert.Equal(root, (int)childRel["ParentId"]);                     // the parent's block id became its account id
            Assert.Equal(1500.0, (double)childRel["scBudgetedAmount"]);
            // The Priority of 3 that SaveTree sends comes back as this customer's maximum.
            Assert.Equal(3, (int)Api.Get(Sm + "GetMaxSchemeAccountLinkPrirority?customerId=" + Q(customer.ToString())));
            // The scheme row records the link id. A second tree for the same scheme is refused,
            // and a linked scheme can no longer be deleted.
            Assert.Equal(link, (int)Scheme(scheme)["SchAccLinkId"]);
            Assert.Equal("Accounts of this scheme are already linked", (string)SaveTree(0, customer, scheme, 1, Tree(root, child))["msg"]);
            Assert.Equal("Scheme is linked to accounts and cannot be deleted",
                (string)Api.Get(Sm + "DeleteSchemeById?id=" + Q(scheme.ToString()) + "&userid=" + Q("1")));
            Assert.Equal("tree " + Run, (string)Api.Get(Sm + "getschemeaccountmasterlinkEdited?scAcLinkId=" + Q(link.ToString()))["SchemeAccountLink"]["Comments"]);
            Assert.Single(Api.Get(Sm + "GetCreatedNUpatedDateOfSchemeAccountLink?ScAccountID=" + Q(link.ToString())));

            // the properties of the child, with its rules (each rule once)
            int relId = (int)childRel["scAcLinkRelationId"];
            // Rule 7 is sent twice but kept once, so the listing shows rules 7 and 9 and the tree
            // reports a RuleCount of 2.
            var props = (JObject)Api.Post(Sm + "InsertUpdateSchemeAccountProperties", new
            {
                SchemeAccountPropertyId = 0, SchemeAccountLinkRelationId = relId, BudgetedFund = 1500.5, UtilizedFund = 500,
                UnUtilizedFund = 1000.5, TransferLimit = 250, rules = new[] { new { RuleId = 7 }, new { RuleId = 9 }, new { RuleId = 7 } }
            });
            Assert.Equal("Account properties saved successfully", (string)props["msg"]);
            var listed = Api.Get(Sm + "GetSchemeAccountProperties?customerId=" + customer).Single();
            Assert.Equal(1500.5, (double)listed["BudgetedFund"]);
            Assert.Equal(new[] { 7, 9 }, listed["rules"].Select(r => (int)r["RuleId"]).ToArray());
            Assert.Equal(2, (int)Api.Get(Sm + "GetSchemeAcccountMasterLink?scAcLinkId=" + Q(link.ToString()))["SchemeAccountLinkRelationDetails"]
                                   .Single(r => (int)r["AccountId"] == child)["RuleCount"]);
            // A relation id of -5 belongs to no tree and is refused by message, not by an error.
            Assert.Equal("Account is not in a scheme's tree", (string)Api.Post(Sm + "InsertUpdateSchemeAccountProperties", new
            {
                SchemeAccountPropertyId = 0, SchemeAccountLinkRelationId = -5, rules = new object[0]
            })["msg"]);

            // reset: before any approval it goes back to the last saved state
            Assert.Equal("Are you sure you want to Reset to last saved change?", (string)Api.Get(Sm + "ResetTreeLable?scAcLinkId=" + Q(link.ToString())));
            // Saving with status 2 and both saved relation ids approves the existing tree and adds
            // no rows.
            Assert.Equal("Scheme account link approved successfully",
                (string)SaveTree(link, customer, scheme, 2, Tree(root, child, (int)rel[0]["scAcLinkRelationId"], (int)rel[1]["scAcLinkRelationId"]))["msg"]);
            // ClearTree empties the relations. Because an approval now exists, the reset label
            // offers the last approved change, and ResetTree brings back status "2" and both
            // accounts, each pointing at this link.
            Api.Post(Sm + "ClearTree", new { SchemeAclinkId = link, OutputJson = "{}" });
            Assert.Empty(Api.Get(Sm + "GetSchemeAcccountMasterLink?scAcLinkId=" + Q(link.ToString()))["SchemeAccountLinkRelationDetails"]);
            Assert.Equal("Are you sure you want to Reset to last approved change?", (string)Api.Get(Sm + "ResetTreeLable?scAcLinkId=" + Q(link.ToString())));
            var reset = Api.Get(Sm + "ResetTree?scAccLinkId=" + Q(link.ToString()));
            Assert.Equal(link, (int)reset["SchemeAccountLink"]["SchemeAclinkId"]);
            Assert.Equal("2", (string)reset["SchemeAccountLink"]["SchemeAccountstatus"]);
            // OrderBy(a => a == child) puts false before true, so the root comes first whatever
            // order the reply uses.
            Assert.Equal(new[] { root, child }, reset["SchemeAccountLinkRelationDetails"].Select(r => (int)r["AccountId"]).OrderBy(a => a == child).ToArray());
            Assert.All(reset["SchemeAccountLinkRelationDetails"], r => Assert.Equal(link, (int)r["scAclinkId"]));
        }

        [Fact]
        public void Sweep_RefusedForAnInactiveCustomerAndUnsuccessfulWithoutASweepMethod()
        {
            // The same two accounts serve both passes, and each pass builds a new customer, scheme
            // and tree. These accounts get no sweep properties, so the active pass runs a sweep
            // that fails for the child.
            int root = NewAccount(), child = NewAccount();
            foreach (bool active in new[] { false, true })
            {
                int customer = NewCustomer(active), scheme = NewScheme(Name("Scheme Sweep"), customer);
                int link = (int)SaveTree(0, customer, scheme, 1, Tree(root, child))["SchemeAccountLink"]["SchemeAclinkId"];
                string msg = (string)Api.Get(Sm + "SweepOnSchemeAccounts?ScAclinkId=" + Q(link.ToString()) + "&UserId=" + Q("1") + "&SchemeId=" + Q(scheme.ToString()));
                if (!active)
                {
                    Assert.Equal("Customer is Inactive", msg);
                    // The inactive customer is refused before any sweep is recorded, so the max
                    // sweepid is null.
                    Assert.Null(UserDb.Scalar("select max(sweepid) from schemesweepmaster where schacclinkid = :0", link));
                }
                else
                {
                    Assert.Equal("Sweep Execution Unsuccessful, please check sweep summary report for more detail.", msg);
                    Assert.Equal("Sweep method is not set", (string)UserDb.Scalar(
                        "select t.message from schemesweeptracking t join schemesweepmaster m on m.sweepid = t.sweepid where m.schacclinkid = :0 and t.toaccountid = :1",
                        link, child));
                }
            }
        }

        /// <summary>An approved account that the bank knows with this balance; answers its id.</summary>
        static int BankAccount(decimal balance)
        {
            // Adds a finaclegam row with this number and clr_bal_amt = balance before adding the
            // account through the API. The number is "7" and then seq padded to at least eleven
            // digits.
            string number = "7" + (++seq).ToString("D11");
            UserDb.Row("insert into finaclegam (foracid, acct_name, clr_bal_amt, ifsc_code) values (:0, :1, :2, 'LMSB0000001')", number, "Scheme Sweep " + seq, balance);
            var saved = (JObject)Api.Post("/api/AccountMasterApi/AddEditAccount", new
            {
                AccountId = "0", AccountName = Name("Scheme Sweep Ac"), AccountNumber = number, AccountType = "SavingAccount",
                BranchName = "1", AccountStatus = "1", ContactPerson = "Ravi Kumar", MobileNumber = "9876543210",
                EmailId = "ravi@example.com", MIVIVOAccountType = "SNA", CurrencyCode = "INR", userId = F("1")
            });
            string id = (string)saved["AccountId"];
            Api.Get("/api/AccountMasterApi/BulkAuthorize?UserId=" + Q("1") + "&accountId=" + Q(id) + "&ReviewStatus=" + Q("1") + "&Status=" + Q("1"));
            return int.Parse(id);
        }

        /// <summary>The sweep properties of the accounts, through an account link of the account-link jobs.</summary>
        static void SweepProperties(int customer, int parent, int child, string method, double childAmount, double childPercent = 0)
        {
            // The sweep properties hang on the relations of a separate account link made through
            // AccountLink. The relation ids are read from the accountlinkrelation rows with
            // isedited = 0.
            var link = Api.Post("/api/AccountMasterApi/AccountLink", new
            {
                AccLink = new { AclinkId = "0", CustomerId = customer.ToString(), OutputJson = "{}", AccLinkName = Name("Scheme props"), status = "1",
                                Comments = "", Oldcomment = "", UserId = F("1"), StructorId = 1, Priority = 3, oldAccStatus = "1",
                                stageWorkFlowName = "", moduleName = "Account Link" },
                AccLinkDetails = new[] { new { AcLinkRelationId = 0, AccountId = parent, ParentId = -1, BlockId = 1 },
                                         new { AcLinkRelationId = 0, AccountId = child, ParentId = 1, BlockId = 2 } }
            });
            int linkId = int.Parse(Plain(link["AccLink"]["AclinkId"]));
            // The parent gets the sweep method and zero amounts. The child gets no method, and its
            // amount is sent both as the fixed amount and as the target balance, together with its
            // percent.
            foreach (var node in new[] { new { Account = parent, Method = method, Amount = 0.0, Percent = 0.0 },
                                     new { Account = child, Method = "", Amount = childAmount, Percent = childPercent } })
            {
                int relation = Convert.ToInt32(UserDb.Scalar("select aclinkrelationid from accountlinkrelation where aclinkid = :0 and accountid = :1 and isedited = 0", linkId, node.Account));
                Api.Post("/api/AccountMasterApi/AddAccountProperties", new
                {
                    AcPropertyId = 0, AcLinkRelationId = relation, AccountType = "Child", SweepMethod = node.Method, FixedSweepAmount = node.Amount,
                    FixedSweepPercentAmt = node.Percent, TargetBalanceAmount = node.Amount, Frequency = "Daily", FrequencyDay = "", FrequencyTime = "", SweepPriority = 1,
                    SweepDirection = "One-way (child to parent)", ReverseSweep = false, TriggerPoint = "MOD", SweepStatus = true, UserId = F("1"), StructorId = 1
                });
            }
        }

        /// <summary>A user through the user form with this transaction limit; answers its id.</summary>
        static string UserWithLimit(string limit)
        {
            string tag = (++seq).ToString();
            // The user gets role 1 and the given TransactionLimit. Its mobile number is "7" and
            // then the last nine digits of the tag, and the returned UserId is read through Plain.
            var saved = Api.Post("/api/UserMasterApi/SaveUserMasterDetails", new JObject
            {
                ["UserId"] = "0", ["RoleId"] = new JArray(new JObject { ["RoleId"] = "1" }), ["UserName"] = "Sc" + tag, ["FirstName"] = "Sc" + tag,
                ["MiddleName"] = "", ["LastName"] = "Schemer", ["Password"] = "Welcome@123", ["Gender"] = "F", ["BirthDate"] = "1990-05-01",
                ["EmailId"] = "sc" + tag + "@schemes.test", ["EmailId2"] = "", ["AdUserId"] = "", ["MobileNumber"] = "7" + tag.Substring(tag.Length - 9),
                ["AltMobileNumber"] = "", ["TransactionLimit"] = limit, ["CountryId"] = 1, ["StateId"] = 1, ["CityId"] = 1, ["Pincode"] = "400001",
                ["IsActive"] = "1", ["limit"] = "", ["UserType"] = "2", ["BankCorpUser"] = "0", ["BranchUser"] = "0", ["CreatedBy"] = F("1"),
                ["UpdatedBy"] = F("1"), ["loggedInUser"] = F("1"), ["reviewStatus"] = 1, ["NetBankingLoginId"] = "", ["ULBID"] = "",
                ["ULBChildID"] = "", ["EMPDESIGNATION"] = "Clerk", ["EMPGRADE"] = "A", ["AssociatedAcNoCustomer"] = new JArray()
            });
            return Plain(saved["UserId"]);
        }

        /// <summary>
        /// Reads currentbalance from accountmaster directly, so the tests see the effect of the
        /// sweep itself.
        /// </summary>
        static decimal Balance(int account) { return Convert.ToDecimal(UserDb.Scalar("select currentbalance from accountmaster where accountid = :0", account)); }

        [Fact]
        public void Sweep_MovesTheChildsFixedAmountFromTheParentWithinTheUsersLimit()
        {
            // Worked case: the parent holds 1000 and the child 50, with a fixed sweep of 300. The
            // parent drops to 700 and the child rises to 350, the tracking row holds 300 with
            // status "S", and the scheme shows SweepAmount "300.00".
            int customer = NewCustomer(true), scheme = NewScheme(Name("Scheme Swept"), customer);
            int parent = BankAccount(1000), child = BankAccount(50);
            SweepProperties(customer, parent, child, "Fixed Sweep", 300);
            int link = (int)SaveTree(0, customer, scheme, 1, Tree(parent, child))["SchemeAccountLink"]["SchemeAclinkId"];
            Func<string, string> sweep = user => (string)Api.Get(Sm + "SweepOnSchemeAccounts?ScAclinkId=" + Q(link.ToString()) + "&UserId=" + Q(user) + "&SchemeId=" + Q(scheme.ToString()));

            Assert.Equal("Sweep Execution Successful, please check sweep summary report for more detail.", sweep("1"));
            Assert.Equal(700m, Balance(parent));
            Assert.Equal(350m, Balance(child));
            var swept = UserDb.Row("select t.amount, t.transactionstatus from schemesweeptracking t join schemesweepmaster m on m.sweepid = t.sweepid where m.schacclinkid = :0", link);
            Assert.Equal(300m, Convert.ToDecimal(swept[0]));
            Assert.Equal("S", (string)swept[1]);
            Assert.Equal("300.00", (string)Scheme(scheme)["SweepAmount"]);

            // a user whose transaction limit is below the fixed amount moves nothing
            Assert.Equal("Sweep Execution Unsuccessful, please check sweep summary report for more detail.", sweep(UserWithLimit("200")));
            // A user whose limit is 200, below the fixed 300, moves nothing, so the parent stays
            // at 700. The newest tracking row, found by ordering transactionid descending, gives
            // the reason.
            Assert.Equal(700m, Balance(parent));
            Assert.Equal("User Transaction limit exceeds", (string)UserDb.Scalar(
                "select t.message from schemesweeptracking t join schemesweepmaster m on m.sweepid = t.sweepid where m.schacclinkid = :0 order by t.transactionid desc", link));
        }

        [Fact]
        public void SweepByPercent_MovesTheChildsShareOfTheParentsBalance()
        {
            // Worked case: 10% of the parent's 2000 is 200, so the parent ends at 1800 and the
            // child at 50 + 200 = 250.
            int customer = NewCustomer(true), scheme = NewScheme(Name("Scheme Percent"), customer);
            int parent = BankAccount(2000), child = BankAccount(50);
            SweepProperties(customer, parent, child, "Fixed Sweep Percent", 0, 10);
            int link = (int)SaveTree(0, customer, scheme, 1, Tree(parent, child))["SchemeAccountLink"]["SchemeAclinkId"];
            Assert.Equal("Sweep Execution Successful, please check sweep summary report for more detail.",
                (string)Api.Get(Sm + "SweepOnSchemeAccounts?ScAclinkId=" + Q(link.ToString()) + "&UserId=" + Q("1") + "&SchemeId=" + Q(scheme.ToString())));
            Assert.Equal(1800m, Balance(parent));
            Assert.Equal(250m, Balance(child));
        }

        [Fact]
        public void PostFile_KeepsTheUploadInImportFiles()
        {
            var form = new MultipartFormDataContent();
            // The reply is the stored file name, which starts with the upload's base name and an
            // underscore, and the file must exist under ImportFiles below Root.
            form.Add(new ByteArrayContent(Encoding.ASCII.GetBytes("a,b\n1,2\n")), "file", "bills.csv");
            var response = Api.Send(HttpMethod.Post, Sm + "PostFile", Api.AdminToken, form);
            string name = JToken.Parse(response.Content.ReadAsStringAsync().Result).ToString();
            Assert.StartsWith("bills_", name);
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Root, "ImportFiles", name)));
            var anonymous = new MultipartFormDataContent();
            anonymous.Add(new ByteArrayContent(Encoding.ASCII.GetBytes("a,b\n")), "file", "bills.csv");
            // Without a token the upload answers 401.
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Api.Send(HttpMethod.Post, Sm + "PostFile", null, anonymous).StatusCode);
            string script = "page" + Guid.NewGuid().ToString("N");   // a page the server would run is not kept
            var page = new MultipartFormDataContent();
            page.Add(new ByteArrayContent(Encoding.ASCII.GetBytes("<%@ Page %>")), "file", script + ".aspx");
            // An .aspx upload answers JSON null, and no file starting with its random prefix
            // appears in ImportFiles.
            Assert.Equal(JTokenType.Null, JToken.Parse(Api.Send(HttpMethod.Post, Sm + "PostFile", Api.AdminToken, page).Content.ReadAsStringAsync().Result).Type);
            Assert.Empty(System.IO.Directory.GetFiles(System.IO.Path.Combine(Root, "ImportFiles"), script + "*"));
        }

        /// <summary>
        /// Four levels above the test binaries' folder; GetFullPath resolves the ".." segments into
        /// one absolute path.
        /// </summary>
        static readonly string Root = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

        // ---- scheme heads ------------------------------------------------------------------------

        static JObject SaveHead(int id, string name, string code, int review, int status = 2, string file = null, params object[] components)
        {
            // The caller's review and status choose the step, as the workflow test uses them: 1
            // with 2 sends a new head to the checker, 2 with 1 approves it, 4 holds an edit, 5
            // applies it and 8 with 0 deletes it. Components go in HeadLimitConfigarr.
            return (JObject)Api.Post(Sh + "InsertUpdateSchemeHead", new
            {
                SchemeHeadId = id, SchemeName = name, SchemeCode = code, SchemeLimit = 500000, OfficeOrderFileName = file,
                OfficeOrderNo = 42, Remarks = "remarks " + Run, Status = status.ToString(), Reviewstatus = review, Isdelete = 0,
                CreatedBy = F("1"), HeadLimitConfigarr = components
            });
        }

        static JToken Heads(int id = 0, string name = "")
        {
            // SchemeHeadId 0 with a name filters by name, and a head id filters to that head. Only
            // the id parameter goes through Q; SchemeHeadId is sent as a bare number and the name
            // is only escaped.
            return Api.Get(Sh + "GetSchemeHeadData?id=" + Q("1") + "&SchemeHeadId=" + id + "&PageNo=1&PageSize=10&SchemeName=" + Uri.EscapeDataString(name)
                           + "&SchemeCode=&SchemeLimit=&Status=&CreatedDate=&CreatedBy=&RequestType=&sortOrder=&flag=");
        }

        static int NewHead(string name, string code, string file = null)
        {
            // Every new head starts with the "Civil Works" and "Salaries" components, which later
            // asserts count.
            var saved = SaveHead(0, name, code, 1, 2, file, new { SchemeSubHead = "Civil Works", Status = "N" }, new { SchemeSubHead = "Salaries", Status = "N" });
            Assert.Equal("Scheme details have been sent to checker for review", (string)saved["msg"]);
            return (int)Heads(0, name).Single()["SchemeHeadId"];
        }

        [Fact]
        public void SchemeHead_SaveListComponentsExportAndReports()
        {
            string name = Name("Head"), code = "SH" + Run + serial;
            int id = NewHead(name, code);
            var row = Heads(id).Single();
            Assert.Equal(code, (string)row["SchemeCode"]);
            Assert.Equal(500000, (int)row["SchemeLimit"]);
            Assert.Equal("Pending for Add", (string)row["RequestType"]);
            Assert.Equal(1, (int)row["SchemeHeadListCount"]);
            Assert.Equal(new[] { "Civil Works", "Salaries" }, row["HeadLimitConfigarr"].Select(c => (string)c["SchemeSubHead"]).ToArray());

            // Sorting in descending order puts "Salaries" first, and its
            // HeadWiseLimitConfiguratonId must match the SubHeadCompId in the sub-head list.
            var comps = Api.Get(Sh + "GetHeadComp?SchemeHeadID=" + Q(id.ToString()) + "&sortOrder=" + Q("desc"));
            Assert.Equal(new[] { "Salaries", "Civil Works" }, comps.Select(c => (string)c["SchemeSubHead"]).ToArray());
            Assert.Contains(Api.Get(Sh + "GetSchemeSubHeadCompList"), c => (string)c["SchemeSubHead"] == "Salaries" && (int)c["SubHeadCompId"] == (int)comps[0]["HeadWiseLimitConfiguratonId"]);
            Assert.Contains(Api.Get(Sh + "GetSchemeListForExport?UserId=" + Q("1")), h => (int)h["SchemeHeadId"] == id && (string)h["SchemeCode"] == code);

            var report = Api.Get(Sm + "GetSchemeReport?userId=" + Q("1") + "&ULBAccount=").Single(r => (string)r["SchemeName"] == name);
            // Both components count as subschemes, so the scheme report shows 2 and the sub-scheme
            // report has two rows.
            Assert.Equal(2, (int)report["NoOfSubscheme"]);
            Assert.Equal(2, Api.Get(Sm + "GetSubSchemeReport?userId=" + Q("1") + "&ULBAccount=").Count(r => (string)r["SchemeName"] == name));
            // -1 - id is always negative, so id 12 gives -13.
            Assert.Empty(Api.Get(Sm + "GetSchemeReport?userId=" + Q("1") + "&ULBAccount=" + (-1 - id)));   // an account that no customer has

            // Deleting comps[0], "Salaries", leaves only "Civil Works".
            Assert.Equal("Component deleted successfully", (string)Api.Post(Sh + "DeleteHeadComp", new { HeadWiseLimitConfiguratonId = (int)comps[0]["HeadWiseLimitConfiguratonId"], SchemeId = id }));
            Assert.Equal(new[] { "Civil Works" }, Api.Get(Sh + "GetHeadComp?SchemeHeadID=" + Q(id.ToString()) + "&sortOrder=" + Q("asc")).Select(c => (string)c["SchemeSubHead"]).ToArray());

            // the same code again is refused
            Assert.Equal("Scheme name or scheme code already exists", (string)SaveHead(0, Name("Head"), code.ToLower(), 1)["msg"]);
        }

        [Fact]
        public void SchemeHeadWorkflow_CheckerApprovesAddEditAndDelete()
        {
            string name = Name("Head Flow"), code = "SF" + Run + serial;
            int id = NewHead(name, code);
            Assert.Equal("Scheme details approved successfully", (string)SaveHead(id, name, code, 2, 1)["msg"]);
            Assert.Equal("1", (string)Heads(id).Single()["Status"]);

            // The edit with review 4 adds "Land". The live head keeps its old name, while the
            // edited view shows the new name and three components, the two first ones and "Land".
            // Review 5 then applies the edit.
            SaveHead(id, name + " B", code, 4, 1, null, new { SchemeSubHead = "Land", Status = "N" });
            Assert.Equal(name, (string)Heads(id).Single()["SchemeName"]);
            var edited = Api.Get(Sh + "GetEditedSchemeHead?SchemeHeadId=" + Q(id.ToString())).Single();
            Assert.Equal(name + " B", (string)edited["SchemeName"]);
            Assert.Equal(4, (int)edited["Reviewstatus"]);
            Assert.Equal(3, edited["HeadLimitConfigarr"].Count());
            SaveHead(id, name + " B", code, 5, 1);
            Assert.Equal(name + " B", (string)Heads(id).Single()["SchemeName"]);

            // A delete only sends a request, and a second delete is refused while it is pending.
            // Review 8 with status 0 completes it, and after that the head is no longer listed.
            Assert.Equal("Scheme delete request has been sent to checker for review",
                (string)Api.Get(Sh + "DeleteSchemeMasterById?id=" + id + "&loggedinUserId=" + Q("1")));
            Assert.Equal("Scheme has a pending request", (string)Api.Get(Sh + "DeleteSchemeMasterById?id=" + id + "&loggedinUserId=" + Q("1")));
            Assert.Equal("Scheme deleted successfully", (string)SaveHead(id, name + " B", code, 8, 0)["msg"]);
            Assert.Empty(Heads(id));
        }

        [Fact]
        public void OfficeOrder_OnlyAPdfIsKeptAndDownloaded()
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(Encoding.ASCII.GetBytes("%PDF-1.4\n% order\n")), "file", "order.pdf");
            // A real PDF is stored under a name beginning "order_", and downloading it returns the
            // bytes that begin "%PDF-".
            var response = Api.Send(HttpMethod.Post, Sh + "PostSchemeOfficeOrderFile", Api.AdminToken, form);
            string stored = JToken.Parse(response.Content.ReadAsStringAsync().Result).ToString();
            Assert.StartsWith("order_", stored);

            var download = Api.Send(HttpMethod.Get, Sh + "DownloadSchemeFile?filename=" + Uri.EscapeDataString(stored), Api.AdminToken);
            Assert.Equal(HttpStatusCode.OK, download.StatusCode);
            Assert.StartsWith("%PDF-", download.Content.ReadAsStringAsync().Result);
            // A name that climbs out of the folder with "../" answers "not found".
            Assert.Equal("not found", (string)Api.Get(Sh + "DownloadSchemeFile?filename=" + Uri.EscapeDataString("../Web.config")));

            var fake = new MultipartFormDataContent();
            fake.Add(new ByteArrayContent(Encoding.ASCII.GetBytes("not a pdf")), "file", "order.pdf");
            // A file named .pdf whose content does not start like a PDF is refused.
            Assert.Equal("Invalid file.", JToken.Parse(Api.Send(HttpMethod.Post, Sh + "PostSchemeOfficeOrderFile", Api.AdminToken, fake).Content.ReadAsStringAsync().Result).ToString());

            // A head that names a .docx office order is refused; a head saved with the stored name
            // returns that name, and its folderpath ends with it.
            Assert.Equal("Invalid file.", (string)SaveHead(0, Name("Head"), "SX" + Run, 1, 2, "order.docx")["msg"]);
            string name = Name("Head Order");
            int id = NewHead(name, "SO" + Run + serial, stored);
            var row = Heads(id).Single();
            Assert.Equal(stored, (string)row["OfficeOrderFileName"]);
            Assert.EndsWith(stored, (string)row["folderpath"]);
        }
    }
}
