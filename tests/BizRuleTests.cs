/*
 * Tests the business-rule API over a fresh account tree for each test. Tree creates two approved
 * accounts, a bank balance row for the parent, a scheme, and a link with the parent above the
 * child. Rule builds a request body, Save posts it and returns RuleId, and Rules lists the
 * scheme's rules. Listed turns a listed row into the body that the execute and approval endpoints
 * take. Results are checked through the API answers, transactionqueue and the summary report. Run,
 * seq and serial keep rule names and account numbers distinct.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>Business rules of a scheme's account tree: save, list, priority, approval and runs.</summary>
    public class BizRuleTests
    {
        const string B = "/api/BizRuleMasterApi/";
        /// <summary>
        /// Starts at index 6, so Run is two digits longer than in the adjustment tests.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(6);
        /// <summary>
        /// Ticks modulo 10^12 leaves at most 12 digits, so Account's D12 format never overflows the
        /// width.
        /// </summary>
        static long seq = DateTime.Now.Ticks % 1000000000000L;
        static int serial;
        /// <summary>
        /// Applies Api.Field to the value, then URL-escapes it for a query string.
        /// </summary>
        static string Q(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }
        /// <summary>
        /// Interlocked.Increment gives each name its own number even when tests run at the same
        /// time, e.g. "Rule Ac 123456789012 4".
        /// </summary>
        static string Name(string what) { return what + " " + Run + " " + System.Threading.Interlocked.Increment(ref serial); }

        /// <summary>A scheme with an approved parent and child account linked in its tree; the
        /// parent's balance at the bank is the given one.</summary>
        class Tree
        {
            public int Scheme, Link, Parent, Child;
            public string ParentNo, ChildNo;
            public Tree(decimal parentBalance)
            {
                // The accounts are created first because the link below refers to their ids.
                Parent = Account(out ParentNo);
                Child = Account(out ChildNo);
                // Writes the parent's bank balance keyed by its account number. The execution test
                // computes from it: 10 percent of 100000 is 10000.
                UserDb.Scalar("insert into finaclegam (foracid, acct_name, clr_bal_amt) values (:p0, 'Rule parent', :p1) returning foracid", ParentNo, parentBalance);
                string name = Name("Rule Scheme");
                Api.Post("/api/SchemeMasterApi/AddEditScheme", new { SchemeId = 0, SchemeName = name, Amount = "900000", Status = 1, CustomerId = 0,
                                                                    userid = Api.Field("1"), reviewstatus = 0, AccountId = 0 });
                // AddEditScheme's answer is not read; the scheme is found in the list by its
                // unique name.
                Scheme = (int)Api.Get("/api/SchemeMasterApi/GetSchemMasterList?UserId=" + Q("1")).Single(s => (string)s["SchemeName"] == name)["SchemeId"];
                // The parent gets ParentId -1 and BlockId 1. The child's ParentId equals that
                // BlockId 1.
                var link = Api.Post("/api/SchemeMasterApi/InsertUpdateSchemeAccountLinkMaster", new
                {
                    SchemeAccountLink = new { SchemeAclinkId = 0, CustomerId = 0, OutputJson = "{}", SchemeAccountstatus = "1", Comments = "rules",
                                              UserId = Api.Field("1"), SchemeId = Scheme, Priority = 1 },
                    SchemeAccountLinkRelationDetails = new object[]
                    {
                        new { scAcLinkRelationId = 0, AccountId = Parent, ParentId = -1, BlockId = 1, scBudgetedAmount = 5000 },
                        new { scAcLinkRelationId = 0, AccountId = Child, ParentId = 1, BlockId = 2, scBudgetedAmount = 1500 },
                    }
                });
                // The link's answer is not read either; the largest link id of the scheme is taken
                // as this link.
                Link = Convert.ToInt32(UserDb.Scalar("select max(schacclinkid) from schemeaccountlinkmaster where schemeid = :p0", Scheme));
            }

            static int Account(out string number)
            {
                // Example: seq 41 becomes 42 and gives "7000000000042", a 13-digit number.
                number = "7" + (++seq).ToString("D12");
                var saved = (JObject)Api.Post("/api/AccountMasterApi/AddEditAccount", new
                {
                    AccountId = "0", AccountName = Name("Rule Ac"), AccountNumber = number, AccountType = "SavingAccount", BranchName = "1",
                    AccountStatus = "1", ContactPerson = "Ravi Kumar", MobileNumber = "9876543210", EmailId = "ravi@example.com",
                    MIVIVOAccountType = "SNA", CurrencyCode = "INR", userId = Api.Field("1")
                });
                string id = (string)saved["AccountId"];
                // Each account is authorized with review status and status 1, since rules are made
                // over approved accounts.
                Api.Get("/api/AccountMasterApi/BulkAuthorize?UserId=" + Q("1") + "&accountId=" + Q(id) + "&ReviewStatus=" + Q("1") + "&Status=" + Q("1"));
                return int.Parse(id);
            }
        }

        static object Rule(Tree t, int ruleId, string name, string amount, int priority = 1, string type = "Fixed", string above = "1000", int[] toMany = null)
        {
            // The defaults give a Fixed rule that fires when the parent's Balance is at least
            // 1000, at priority 1, run Daily.
            return new
            {
                RuleId = ruleId, SchemeId = t.Scheme, TransactionType = type, RuleName = name, FromAccountType = "Parent",
                FromAccountNumber = t.Parent.ToString(), Field = "Balance", Condition = ">=", Value = above, ToAccountType = "Child",
                ToSAccountNumber = t.Child.ToString(), TxValue = amount,
                ToAccountNumber = toMany == null ? null : toMany.Select(a => new { AccountId = a }).ToArray(), Priority = priority, Frequency = "Daily", Status = "1",
                CreatedBy = Api.Field("1"), UpdatedBy = Api.Field("1"), TransferType = 1
            };
        }

        /// <summary>
        /// Returns the saved rule's id; the duplicate test shows that 0 means the save was refused.
        /// </summary>
        static int Save(object rule) { return (int)Api.Post(B + "SaveBizRuleMaster", rule)["RuleId"]; }

        static JToken Rules(Tree t)
        {
            return Api.Get(B + "GetBIZRuleMaster?schemeId=" + Q(t.Scheme.ToString()) + "&FromAccountId=" + Q("0") + "&userId=" + Q("1") + "&customerId=" + Q("0"));
        }

        /// <summary>The rule as the execution and approval jobs take it from the list.</summary>
        static JObject Listed(Tree t, int ruleId)
        {
            // Single: the rule must appear exactly once in the scheme's list.
            var row = (JObject)Rules(t).Single(r => (int)r["RuleId"] == ruleId);
            // The listed row lacks these values for execution, so UserId and the parent's account
            // id are written into it.
            row["UserId"] = Api.Field("1");
            row["FromAccountNumber"] = t.Parent.ToString();
            return row;
        }

        [Fact]
        public void SaveBizRuleMaster_SavesListsEditsAndDeletesARule()
        {
            // The parent's balance of 100000 covers a 2500 rule but not a 250000 rule.
            var t = new Tree(100000);
            var accounts = Api.Get(B + "GetAccountsForRule?SchemeId=" + Q(t.Scheme.ToString()) + "&SchemeAcLinkId=" + Q(t.Link.ToString()));
            // The parent is flagged IsParent 1 and the child 0.
            Assert.Equal(1, (int)accounts.Single(a => (int)a["AccountId"] == t.Parent)["IsParent"]);
            Assert.Equal(0, (int)accounts.Single(a => (int)a["AccountId"] == t.Child)["IsParent"]);

            string name = Name("Rule");
            int id = Save(Rule(t, 0, name, "2500"));
            Assert.True(id > 0);
            var row = Rules(t).Single();
            Assert.Equal(name, (string)row["RuleName"]);
            Assert.Equal("Active", (string)row["Status"]);
            // A new rule starts Active and waits to be sent for approval.
            Assert.Equal("Send for approval", (string)row["workflowStatus"]);
            // With one Daily rule at priority 1, the next free priority is 2.
            Assert.Equal(2, (int)Api.Get(B + "BIZPriorityIcrement?RuleId=" + Q("0") + "&Frequency=" + Q("Daily") + "&schemeId=" + Q(t.Scheme.ToString())));

            // An edit keeps the rule id.
            Assert.Equal(id, Save(Rule(t, id, name + " b", "3000")));
            var one = Api.Get(B + "GetBIzRuleMasterListById?ruleId=" + Q(id.ToString())).Single();
            Assert.Equal("3000", (string)one["TxValue"]);
            // After a save and one edit there are two dated entries.
            Assert.Equal(2, Api.Get(B + "GetCreatedNUpatedDateOfBizRuleMaster?RuleID=" + Q(id.ToString())).Count());
            Assert.Equal(name + " b", (string)Api.Get(B + "GetBIZRuleMasterByAccountId?schemeId=" + t.Scheme + "&AccountID=" + t.Parent).Single()["RuleName"]);

            Assert.Equal("Rule Deleted Successfully.", (string)Api.Get(B + "DeleteBIZRuleMaster?RuleId=" + Q(id.ToString())));
            // After the delete, the scheme has no rules left.
            Assert.Empty(Rules(t));

            // several credit accounts: a rule each
            Save(Rule(t, 0, Name("Many"), "10", toMany: new[] { t.Child, t.Parent }));
            // The rule saved just above names both accounts as credit accounts, and one rule is
            // listed for each of them.
            Assert.Equal(new[] { t.Child, t.Parent }.OrderBy(a => a), Rules(t).Select(r => int.Parse((string)r["ToSAccountNumber"])).OrderBy(a => a));
        }

        [Fact]
        public void SaveBizRuleMaster_RefusesANameTakenInTheScheme()
        {
            var t = new Tree(0);
            string name = Name("Dup Rule");
            Save(Rule(t, 0, name, "10"));
            // The check ignores case: the upper-cased name counts as taken.
            Assert.True((bool)Api.Get(B + "fnDuplicateRuleName?SchemeId=" + Q(t.Scheme.ToString()) + "&RuleId=" + Q("0") + "&RuleName=" + Q(name.ToUpper())));
            Assert.False((bool)Api.Get(B + "fnDuplicateRuleName?SchemeId=" + Q(t.Scheme.ToString()) + "&RuleId=" + Q("0") + "&RuleName=" + Q(name + " x")));
            // A second save under the same name returns 0 and stores nothing.
            Assert.Equal(0, Save(Rule(t, 0, name, "20")));
            Assert.Single(Rules(t));
        }

        [Fact]
        public void SaveBizRuleExecuteMaster_QueuesWhatTheBalanceCoversAndFailsTheRest()
        {
            var t = new Tree(100000);
            // 2500 fits within the 100000 balance. The second rule's 250000 does not.
            int covered = Save(Rule(t, 0, Name("Run Rule"), "2500", 1));
            int tooMuch = Save(Rule(t, 0, Name("Big Rule"), "250000", 2));
            var ran = Api.Post(B + "SaveBizRuleExecuteMaster", Listed(t, covered));
            Assert.Equal(0, (int)ran["IsFailed"]);
            Assert.Equal("2500.00", (string)ran["TransactionAmount"]);
            Assert.Equal("Pushed To Queue", (string)ran["ExecutionDetail"]);
            // The queued transfer is found through RefrenceNumber. lms_acl_plain is applied to
            // both account columns so they can be compared with the plain numbers.
            var queued = UserDb.Row("select lms_acl_plain(debitacctno), lms_acl_plain(creditacctno), txnamount, status from transactionqueue where modulename = 'Scheme Master' and refno = :p0",
                                    (string)ran["RefrenceNumber"]);
            // The transfer goes from parent to child for 2500, with status "I".
            Assert.Equal(new object[] { t.ParentNo, t.ChildNo, 2500m, "I" }, queued.ItemArray);

            int share = Save(Rule(t, 0, Name("Share Rule"), "10", 3, "Percentage"));
            int unmet = Save(Rule(t, 0, Name("Unmet Rule"), "10", 4, above: "200000"));
            // One call runs three rules, and the results come back in input order.
            var bulk = Api.Post(B + "BulkSaveBizRuleExecuteMaster", new[] { Listed(t, tooMuch), Listed(t, share), Listed(t, unmet) });
            // Only the Percentage rule succeeds.
            Assert.Equal(new[] { 1, 0, 1 }, bulk.Select(r => (int)r["IsFailed"]));
            // 250000 is more than the 100000 balance.
            Assert.Equal("Insufficient balance", (string)bulk[0]["ExecutionDetail"]);
            Assert.Equal("10000.00", (string)bulk[1]["TransactionAmount"]);  // 10 percent of the balance
            // The balance of 100000 is below the rule's threshold of 200000.
            Assert.Equal("Condition not met", (string)bulk[2]["ExecutionDetail"]);

            var report = Api.Get(B + "GetRuleSummaryReports?UserId=" + Q("1"));
            Assert.Equal("Pushed To Queue", (string)report.First(r => (int)r["RuleId"] == covered)["ExecutionDetail"]);
            // The report records the parent's balance at run time as well as the outcome.
            Assert.Equal("100000.00", (string)report.First(r => (int)r["RuleId"] == covered)["ParentBalance"]);
            Assert.Equal("Insufficient balance", (string)report.First(r => (int)r["RuleId"] == tooMuch)["ExecutionDetail"]);
        }

        [Fact]
        public void SaveBizRuleExecuteMaster_TakesANotionalPoolParentsBalanceFromTheDatabase()
        {
            var t = new Tree(100000);
            // The parent is mapped to the child and given a currentbalance of 3000 in
            // accountmaster, while finaclegam still holds 100000.
            UserDb.Scalar("update accountmaster set mappedaccountid = :p0, currentbalance = 3000 where accountid = :p1 returning 1", t.Child, t.Parent);
            int rule = Save(Rule(t, 0, Name("Pool Rule"), "10", 1, "Percentage"));
            // 10 percent gives 300.00, not 10000.00, so the balance is read from accountmaster.
            Assert.Equal("300.00", (string)Api.Post(B + "SaveBizRuleExecuteMaster", Listed(t, rule))["TransactionAmount"]);
        }

        [Fact]
        public void ApproveReject_SendsARuleForApprovalAndRunsItOnceApproved()
        {
            var t = new Tree(50000);
            int id = Save(Rule(t, 0, Name("Flow Rule"), "1500"));
            // "0" while the customer has no approval stages.
            Assert.Equal("0", (string)Api.Post(B + "CanUserAdd?uid=" + Q("1") + "&cid=" + Q("0"), new { }));  // no stages for the customer

            string approve = B + "ApproveReject?uid=" + Q("1") + "&cid=" + Q("0") + "&apprej=A";
            // The first "A" only sends the rule for approval.
            var sent = Api.Post(approve, new[] { Listed(t, id) }).Single();
            Assert.Equal("A", (string)sent["workflowStatus"]);
            var waiting = Listed(t, id);
            Assert.Equal("Pending Approval", (string)waiting["workflowStatus"]);
            // Once sent, the rule is Pending Approval and can be approved.
            Assert.Equal(1, (int)waiting["canApproveRecord"]);

            // Approving the pending row runs the rule: 1500 against a 50000 balance, above the
            // 1000 threshold.
            var approved = Api.Post(approve, new[] { waiting }).Single();
            // Afterwards the rule goes back to Send for approval, ready for another cycle.
            Assert.Equal("Send for approval", (string)approved["workflowStatus"]);  // approved rules run and start over
            Assert.Equal(0, (int)approved["IsFailed"]);
            Assert.Equal("Send for approval", (string)Listed(t, id)["workflowStatus"]);
            // The run appears in the summary report.
            Assert.Contains(Api.Get(B + "GetRuleSummaryReports?UserId=" + Q("1")), r => (int)r["RuleId"] == id);
        }
    }
}
