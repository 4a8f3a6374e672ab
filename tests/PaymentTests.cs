/*
 * Exercises single payments and the lookups around them through the PaymentsApi and the reports'
 * posting calls, with rows read straight from the database to see what the calls left behind. The
 * tests that make a payment first save the two-stage workflow of module 23 with the administrator
 * at both stages and insert new debit and credit accounts for the active customer. They then add
 * the payment through GetPayments and decide it through ApproveReject. Approval puts the payment
 * on the transaction queue, and ReportsOrclBAL.RetryPosting posts it from there. Other tests cover
 * the dashboards, the account and payee pickers, work orders, the business day, approval OTPs,
 * holidays and fund allocation.
 */
using System;
using System.Linq;
using LMSBankApi.DAL;
using LMSBankApi.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>
    /// api/PaymentsApi: a payment made, approved through the workflow of module Payments, queued,
    /// and posted to the bank by PaymentsServices (the reports' retry and status check).
    /// </summary>
    public class PaymentTests
    {
        const string Pay = "/api/PaymentsApi/";
        /// <summary>
        /// Plain account numbers. The tables store them encrypted, and the assertions decrypt what
        /// comes back to compare with these.
        /// </summary>
        const string Pool = "100000000003", Vendor = "100000000004";
        static readonly clsEncr Enc = new clsEncr();
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);
        static int serial;
        static string E(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }

        /// <summary>An approved customer with a debit (the gateway's pool) and a credit account (its vendor account).</summary>
        static Tuple<int, int, int> Accounts()
        {
            // Every call inserts two new accounts for the same active customer, so the ids are new
            // even though the numbers repeat.
            int customer = VendorData.ActiveCustomer().Item1;
            Func<string, string, int> account = (number, name) => Convert.ToInt32(UserDb.Scalar(
                "insert into accountmaster (accountname, accountnumber, accounttype, customerid, branchid, bankname, accountstatus, reviewstatus) " +
                "values (:p0, :p1, 'Current', :p2, 2, 'LMS Bank', 1, 1) returning accountid", Enc.Encrypt(name), Enc.Encrypt(number), customer));
            // Item1 is the customer id, Item2 the debit account id and Item3 the credit account
            // id.
            return Tuple.Create(customer, account(Pool, "Scheme Pool Account"), account(Vendor, "Vendor Payments Account"));
        }

        /// <summary>Payments: a maker's stage and a checker's stage, both for the administrator.</summary>
        internal static void Workflow() { Stages(23, 0, "Payment Checker"); }

        /// <summary>A module's workflow for a customer: a maker's stage and a checker's stage, both for the administrator.</summary>
        internal static void Stages(int module, int customer, string checker)
        {
            // Stage numbers come from the index: 1 for the maker and 2 for the named checker. Both
            // stages go to Administrator, so the administrator can add payments and approve them.
            // The reply must start with the saved message.
            Assert.StartsWith("Workflow configuration saved", (string)Api.Post("/api/WorkFlowConfigApi/SendWorkflowConfig", new[] { "Maker", checker }.Select((name, i) => new
            {
                workFlowModuleId = module, workFlowRoleId = 0, workFlowStageName = name, workFlowStageNumber = i + 1,
                approveButtonName = "Approve", rejectButtonName = "Reject", stageNumberAfterRejection = 0,
                workflowParamaters = new[] { "Administrator" }, enLoginUserId = Api.Field("1"), customerId = customer
            }).ToArray()));
        }

        /// <summary>
        /// One body serves every action here, and Action tells GetPayments what to do. Comments
        /// takes a new serial on each call, so every payment made from a body has its own comment.
        /// </summary>
        static object Body(Tuple<int, int, int> acc, string action, double amount, string invoice = null, int payee = 0)
        {
            return new
            {
                userId = Api.Field("1"), Action = action, CustomerId = Api.Field(acc.Item1.ToString()), DebitAccountId = acc.Item2,
                CreditAccountId = acc.Item3, CreditAccountNumber = Vendor, Amount = amount, Comments = "Payment " + Run + " " + ++serial,
                StructureId = 1, CreditIFSC = "LMSB0000002", CreditACHName = "Vendor Payments Account", CreditACHCode = "V1",
                CrdeitACHAddress = "Camp, Pune", CreditACHMobile = "", CreditACHEmailId = "", InvoiceId = invoice, PayeeId = payee,
                PageNo = 1, PageSize = 50, RejectionRemarks = "Not due"
            };
        }

        static JToken Decide(Tuple<int, int, int> acc, int id, string approveReject)
        {
            // selectedIds carries one tracking id. The answer lists the payments the decision was
            // applied to.
            return Api.Post(Pay + "ApproveReject?userId=" + Uri.EscapeDataString(Api.Field("1")) + "&selectedIds=" + id +
                            "&approveReject=" + approveReject, Body(acc, "ApproveReject", 0));
        }

        /// <summary>
        /// Single throws when the payment is missing from the page or appears twice.
        /// </summary>
        static JToken Row(JToken list, int id) { return list["payments"].Single(p => (int)p["PaymentsTrackingId"] == id); }

        [Fact]
        public void Payment_IsMadeApprovedQueuedAndPostedToTheBank()
        {
            Workflow();
            var acc = Accounts();
            var added = Api.Post(Pay + "GetPayments", Body(acc, "add", 12.25));
            Assert.Equal("1", (string)added["canUserCreate"]);
            Assert.Equal("", (string)added["ErrorMsg"]);
            // The newest payment has the highest tracking id.
            int id = (int)added["payments"].Max(p => (int)p["PaymentsTrackingId"]);
            var row = Row(added, id);
            // A new payment shows the name of the stage it waits at, here the checker's.
            Assert.Equal("Payment Checker", (string)row["status"]);
            Assert.Equal(12.25, (double)row["Amount"]);
            Assert.Equal(Pool, Enc.DecryptStringAES((string)row["DebitAccountNumber"]));
            Assert.Equal((string)row["CreditAccountNumber"], (string)row["CreditNotionalAccountNumber"]);

            var listed = Api.Post(Pay + "GetPayments", Body(acc, "get", 0));
            Assert.Equal(1, (int)listed["TotalNoOfRecords"]);
            Assert.Equal("Payment Checker", (string)Row(listed, id)["status"]);
            // canApproveRecord is 1 because the administrator holds the checker's stage.
            Assert.Equal(1, (int)Row(listed, id)["canApproveRecord"]);

            var approved = Decide(acc, id, "A");
            Assert.Equal("Approved", (string)approved.Single()["status"]);
            // The queue keys payments by tracking id as text. Its debit number is read back with
            // Decrypt, whereas the listing's number is read with DecryptStringAES.
            var queued = UserDb.Row("select status, txnamount, transactionmode, debitacctno from transactionqueue where modulename = 'payments' and transparticular = :p0", id.ToString());
            Assert.Equal("I", (string)queued["status"]);
            Assert.Equal(12.25m, (decimal)queued["txnamount"]);
            Assert.Equal("Fund Trans", (string)queued["transactionmode"]);
            Assert.Equal(Pool, Enc.Decrypt((string)queued["debitacctno"]));
            // Execute again queues nothing more: the payment is executed once.
            Api.Post(Pay + "Execute?userId=" + Uri.EscapeDataString(Api.Field("1")) + "&selectedIds=" + id, Body(acc, "Execute", 0));
            Assert.Equal(1L, Convert.ToInt64(UserDb.Scalar("select count(*) from transactionqueue where modulename = 'payments' and transparticular = :p0", id.ToString())));

            var reports = new ReportsOrclBAL();
            // RetryPosting posts the queued payment. The queue row then holds status S, and the
            // payment holds the same reference number as the queue.
            Assert.Equal("Successful", reports.RetryPosting(Api.Field(id.ToString()), 0));
            var posted = UserDb.Row("select q.status, q.refno, p.postingstatus, p.refnumber from transactionqueue q join paymentstracking p " +
                                    "on p.paymentstrackingid::text = q.transparticular where q.modulename = 'payments' and q.transparticular = :p0", id.ToString());
            Assert.Equal("S", (string)posted["status"]);
            Assert.Equal("Successful", (string)posted["postingstatus"]);
            Assert.Equal((string)posted["refno"], (string)posted["refnumber"]);
            Assert.Equal("", reports.RetryPosting(Api.Field(id.ToString()), 0));  // a posted payment is not posted twice
            // Checking the status of the posted payment also answers Successful.
            Assert.Equal("Successful", reports.CheckStatusPosting(Api.Field(id.ToString()), 0));
        }

        [Fact]
        public void PostedPaymentAndApprovedDsc_CountInTheDashboards()
        {
            Workflow();
            var acc = Accounts();
            // other customers' accounts of these tests share the pool's number: what this payment adds counts
            string query = "?type=" + E("1") + "&Userid=" + E("1") + "&customerid=" + E(acc.Item1.ToString());
            // amountinlac counts in units of 100000, so the payment of 10000 below adds 0.1. The
            // comparison to six decimals absorbs double rounding.
            Func<double> paid = () => Api.Get("/api/Heatmap/GetPaymentDetails" + query).Sum(r => (double)r["amountinlac"]);
            // tcount and scount from the first row; the posted payment raises each by one.
            Func<int[]> tiles = () => { var t = Api.Get("/api/Heatmap/GetTotalTransactionStatusCount" + query)[0]; return new[] { (int)t["tcount"], (int)t["scount"] }; };
            double paidBefore = paid();
            int[] before = tiles();
            int id = (int)Api.Post(Pay + "GetPayments", Body(acc, "add", 10000))["payments"].Max(p => (int)p["PaymentsTrackingId"]);
            Decide(acc, id, "A");
            Assert.Equal("Successful", new ReportsOrclBAL().RetryPosting(Api.Field(id.ToString()), 0));
            Assert.Equal(paidBefore + 0.1, paid(), 6);
            Assert.Equal(new[] { before[0] + 1, before[1] + 1 }, tiles());

            string customer = CustomerTests.Id(CustomerTests.NewCustomer());
            CustomerTests.SaveSignatory(customer, CustomerTests.MakeCertificate("Dashboard " + Run));
            // Read after the signatory is saved and before its approval, so the approval alone
            // accounts for the change.
            var dscs = Api.Get("/api/Heatmap/GetDscStatus")[0];
            Assert.Equal("Approved", CustomerTests.ApproveReject(customer, "A"));
            Assert.Equal(1, CustomerTests.Token(customer));  // the signer's token ends the checker's approval
            var approved = Api.Get("/api/Heatmap/GetDscStatus")[0];
            // Approval moves the new signatory from pcount to scount: scount + 1 and pcount - 1.
            Assert.Equal(new[] { (int)dscs["scount"] + 1, (int)dscs["pcount"] - 1 }, new[] { (int)approved["scount"], (int)approved["pcount"] });
        }

        [Fact]
        public void DebitAndCreditAccountPickers_ListTheCustomersActiveAccounts()
        {
            var acc = Accounts();
            string query = "?uid=" + E("1") + "&custid=" + E(acc.Item1.ToString());
            foreach (string action in new[] { "GetAcccounts", "GetCreditAcccounts" })
            {
                // Each AcId comes encrypted and is decrypted to the account id the test inserted;
                // both pickers must list both accounts.
                var ids = Api.Post(Pay + action + query, new { }).Select(a => Convert.ToInt32(Enc.DecryptStringAES((string)a["AcId"]))).ToList();
                Assert.Contains(acc.Item2, ids);
                Assert.Contains(acc.Item3, ids);
            }
        }

        [Fact]
        public void RejectedPayment_IsNotQueuedAndGivesItsLimitBack_AndADuplicateInvoiceIsRefused()
        {
            Workflow();
            var acc = Accounts();
            string invoice = "INV" + Run;
            // A payment of 40 with an invoice unique to this run and payee 7.
            var added = Api.Post(Pay + "GetPayments", Body(acc, "add", 40, invoice, 7));
            int id = (int)added["payments"].Max(p => (int)p["PaymentsTrackingId"]);
            Assert.Equal("Duplicate", (string)Api.Get(Pay + "CheckDuplicateInvoiceAndPayee?InvoiceNumber=" + E(invoice) + "&PayeeId=" + E("7")));
            // Adding the same invoice and payee again is refused with an error, and the listing
            // still holds a single payment.
            var again = Api.Post(Pay + "GetPayments", Body(acc, "add", 40, invoice, 7));
            Assert.Contains("already paid", (string)again["ErrorMsg"]);
            Assert.Single(again["payments"]);

            var rejected = Decide(acc, id, "R");
            Assert.Equal("Rejected", (string)rejected.Single()["status"]);
            Assert.Null(UserDb.Scalar("select 1 from transactionqueue where modulename = 'payments' and transparticular = :p0", id.ToString()));
            // The latest ledger entry of the payment is a credit, giving its amount back to the
            // limit.
            Assert.Equal("Credit", (string)UserDb.Scalar("select debitcredit from paymentlimitledger where paymentid = :p0 order by id desc limit 1", id));
            Assert.Empty(Decide(acc, id, "A"));  // nothing is waiting any more
            // After the rejection, the same invoice and payee count as valid again.
            Assert.Equal("Valid", (string)Api.Get(Pay + "CheckDuplicateInvoiceAndPayee?InvoiceNumber=" + E(invoice) + "&PayeeId=" + E("7")));
        }
    
        [Fact]
        public void PayeesOfAType_AreListedAndFoundByAccountNumber_OnceApproved()
        {
            // An account number unique to this run. The leading 7 keeps it apart from the 8
            // accounts made by the file tests' payees.
            string name = "Pay Payee " + Run, account = "7" + Run.PadLeft(10, '0') + "1";
            var saved = Api.Post("/api/PayeeMasterApi/AddEditPayee", new
            {
                PayeeId = 0, PayeeTitle = "Mr", PayeeName = name, PayeeType = "Vendor", MobileNumber = "9876543210", EmailId = "payee@example.org",
                Address = "Main Road 1", BankName = "ABCD Bank", AccountNumber = account, IFSCCode = "ABCD0001001", AadharNumber = "123412341234",
                PAN = "ABCDE1234F", TAN = "", GSTIN = "", PayeeStatus = "1", ReviewStatus = 1, userId = Api.Field("1"), JobCardNumber = "JC" + Run,
                WardId = "3", Status = 0, OtherPayeeType = "Vendor", FatherName = "Father", AccountType = "Single"
            });
            int id = (int)saved["PayeeId"];
            Func<JToken> listed = () => Api.Get(Pay + "GetPayeeList?PayeeType=" + E("Vendor") + "&userid=" + E("1"));
            Assert.DoesNotContain(listed(), p => (string)p["PayeeName"] == name);  // waiting for the checker
            // ReviewStatus 1 and Status 2 approve the payee, after which it is listed.
            Api.Get("/api/PayeeMasterApi/BulkAuthorize?UserId=" + E("1") + "&payeeId=" + E(id.ToString()) + "&ReviewStatus=" + E("1") + "&Status=" + E("2"));

            var row = listed().Single(p => (string)p["PayeeName"] == name);
            // The account number is listed in plain text, while the payee id comes encrypted.
            Assert.Equal(account, (string)row["AccountNumber"]);
            Assert.Equal(id.ToString(), Enc.DecryptStringAES((string)row["PayeeId"]));
            // The payee is listed only under its own type, and it also appears in the project
            // list.
            Assert.DoesNotContain(Api.Get(Pay + "GetPayeeList?PayeeType=" + E("Contractor") + "&userid=" + E("1")), p => (string)p["PayeeName"] == name);
            Assert.Contains(Api.Get(Pay + "GetProjectPayeeList?PayeeType=" + E("Vendor") + "&userid=" + E("1") + "&ulbid=0&childId=0"),
                            p => (string)p["PayeeName"] == name);

            // Lookup by account number finds the approved payee with its job-card number.
            // Prefixing 1 gives a number that no payee holds, so that answer is empty.
            var found = Api.Get(Pay + "GetPayeeDetailsByAccountNumber?accountNumber=" + account + "&userid=1&payeeType=Vendor&paymentType=PROJECT").Single();
            Assert.Equal(name, (string)found["PayeeName"]);
            Assert.Equal("JC" + Run, (string)found["JOBCARDNUMBER"]);
            Assert.Empty(Api.Get(Pay + "GetPayeeDetailsByAccountNumber?accountNumber=1" + account + "&userid=1&payeeType=Vendor&paymentType=PROJECT"));
        }

        [Fact]
        public void WorkOrdersSubSchemesAndTheUlb_OfAProjectPayment()
        {
            int ulb = UlbTests.ApprovedUlb("Pay Ulb " + Run);
            string head = "Pay Head " + Run;
            // The head is saved with a single sub head, Drains, which becomes its only sub scheme.
            Api.Post("/api/SchemeHeadApi/InsertUpdateSchemeHead", new
            {
                SchemeHeadId = 0, SchemeName = head, SchemeCode = "PH" + Run, SchemeLimit = 500000, OfficeOrderNo = 7, Remarks = "", Status = "2",
                Reviewstatus = 1, Isdelete = 0, CreatedBy = Api.Field("1"), HeadLimitConfigarr = new[] { new { SchemeSubHead = "Drains", Status = "N" } }
            });
            // The head id is read back by its per-run name.
            string headId = UserDb.Scalar("select schemeheadid from schemeheadmaster where schemename = :p0", head).ToString();
            var sub = Api.Post(Pay + "GetSubSchemeList?sid=" + E(headId), new { }).Single();
            Assert.Equal("Drains", (string)sub["subSchemeName"]);
            // Sub-scheme ids come encrypted and are decrypted for the work order.
            string subId = Enc.DecryptStringAES((string)sub["subSchemeId"]);

            string number = "PWO-" + Run;
            var saved = Api.Post("/api/WorkOrderApi/SaveWorkOrderDetails", new
            {
                WorkOrderId = "0", WorkOrderNumber = number, Amount = "30000", SchemeId = headId, SubSchemeId = subId, ULB = ulb.ToString(),
                ReviewStatus = 1, WorkOrderStatus = "1", WorkOrderCreateBy = "Engineer", WorkOrderApplicableBy = "Contractor", IsSHGApplicable = 0,
                WardId = "", WorkType = "Road", WOMenDays = "20", StartDate = "2026-01-01", EndDate = "2026-06-30", LoggedInUser = 1,
                CreatedBy = "1", UpdatedBy = "1", Remark = "", Reason = ""
            });
            string wo = ((int)saved["CurrentWorkOrderId"]).ToString();
            // The URL ends with WorkOrderType, which is appended below as Road or SHG. The order
            // is listed only under its own type.
            string list = Pay + "GetWorkOrderList?SchemeId=" + E(headId) + "&SubSchemeId=" + E(subId) + "&userId=" + E("1") + "&ulbid=" + ulb + "&childId=0&WorkOrderType=";
            var order = Api.Get(list + E("Road")).Single();
            Assert.Equal(number, (string)order["WorkOrderNumber"]);
            Assert.Equal(wo, Enc.DecryptStringAES((string)order["WorkOrderId"]));
            Assert.Empty(Api.Get(list + E("SHG")));
            var details = Api.Get(Pay + "GetWorkOrderDetails?workOrderId=" + E(wo));
            Assert.Equal("Road", (string)details["WorkType"]);
            Assert.Equal("20", (string)details["WOMenDays"]);

            // The approved ULB is mapped to the administrator and listed by id.
            Assert.Contains(Api.Get(Pay + "GetUserULBDetails?userId=" + E("1")), u => (int)u["Id"] == ulb);
            Assert.Equal("Pay Ulb " + Run, (string)Api.Get(Pay + "GetUserULB?userId=" + E("1") + "&ulbid=" + ulb + "&childId=0")["ULBName"]);
            Assert.Equal("No ULB is mapped to the user", (string)Api.Get(Pay + "CheckAccountismapped?userid=" + E("1"))["data"]);
        }

        /// <summary>The business day that the approval OTPs check the time against is the BOD/EOD
        /// configuration's, made through its jobs: 00:00 to 23:59.</summary>
        public static void AllDayBusinessDay()
        {
            // The first save, with EDITBODEODID 0 and ReviewStatus 4, stores an edit for a
            // business day from 00:00 to 23:59.
            Api.Post("/api/BODNEODConfigMasterApi/SaveBODNEODConfigMasterEditDetails", new { EDITBODEODID = 0, BODEODID = 0, Status = 1, ReviewStatus = 4, CreatedBy = 1, UpdatedBy = 1, BOD = "00:00", EOD = "23:59" });
            // The edit's id is read back because the second save, with ReviewStatus 5, must name
            // it. The two saves must run in this order.
            int editId = (int)Api.Get("/api/BODNEODConfigMasterApi/GetBODNEODConfigEditData")["EDITBODEODID"];
            Api.Post("/api/BODNEODConfigMasterApi/SaveBODNEODConfigMasterDetails", new { EDITBODEODID = editId, BODEODID = 0, Status = 1, ReviewStatus = 5, CreatedBy = 1, UpdatedBy = 1, BOD = "00:00", EOD = "23:59" });
        }

        [Fact]
        public void ApprovalOtp_IsSentToTheApproverAndVerified()
        {
            var admin = UserDb.Row("select email, mobilenumber from usermaster where userid = 1");
            // The administrator's stored email and mobile are encrypted and are decrypted here to
            // build the requests.
            string email = Enc.Decrypt((string)admin["email"]), mobile = Enc.Decrypt((string)admin["mobilenumber"]);
            string file = "F" + Run;
            string ask = Pay + "GetValidateEmailAndMobileNumber?username=" + E(email) + "&paymentid=" + E(file) + "&mobileNumber=";
            // The number used is never the administrator's own (9000000002 when his is
            // 9000000001), so the lookup must report no such user.
            Assert.False((bool)Api.Get(ask + E("9000000001".Equals(mobile) ? "9000000002" : "9000000001"))["userExist"]);
            var sent = Api.Get(ask + E(mobile));
            Assert.True((bool)sent["userExist"]);
            Assert.Equal(1, (int)sent["userId"]);
            // Asking again for the same file reports that an OTP was already sent.
            Assert.Equal(1, (int)Api.Get(ask + E(mobile))["alreadysend"]);
            // The latest OTP stored for the file, decrypted.
            string otp = Enc.Decrypt((string)UserDb.Scalar("select otp from paymentotp where paymentid = :p0 order by id desc limit 1", file));

            string verify = Pay + "VerifyPaymentApprovalOtp?UserId=" + E("1") + "&mobileNumber=" + E(mobile) + "&paymentFileId=" + E(file) + "&OTPVerify=1&otpNumber=";
            var verified = Api.Get(verify + E(otp));
            Assert.Null((string)verified["ErrorMsg"]);
            Assert.Null((string)verified["otp"]);
            // The wrong OTP differs from the real one: 222222 when the real one is 111111,
            // otherwise 111111.
            Assert.Equal("Invalid OTP", (string)Api.Get(verify + E(otp == "111111" ? "222222" : "111111"))["ErrorMsg"]);

            // the single payment's OTP (outside business hours the code answers -1 and sends none)
            AllDayBusinessDay();
            // A payment id unique to this run, so it has no OTP rows beforehand.
            string payment = "9" + Run;
            int answer = (int)Api.Get(Pay + "GetAuthorizationOTP?username=" + E(email) + "&mobileNumber=" + E(mobile) + "&paymentid=" + E(payment) +
                                      "&userId=" + E("1") + "&OTPVerify=0");
            // An answer of 1 means one OTP was sent and stored. Any other answer leaves no row.
            Assert.Equal(answer == 1 ? 1L : 0L, Convert.ToInt64(UserDb.Scalar("select count(*) from paymentotp where paymentid = :p0", payment)));
            Assert.False((bool)Api.Get(Pay + "getAuthTypeOfCustomerUGLMS?PaymentsTrackingId=" + E("2000000000") + "&Type=Payment")["EnableOTP"]);
        }

        [Fact]
        public void HolidayAndFundAllocationChecks_AnswerFromTheDatabase()
        {
            // Today's holiday, named per run so the answer can be matched to it.
            int holiday = Convert.ToInt32(UserDb.Scalar("insert into holidaymaster (holiday, holidaytype, datefrom, dateto) " +
                                                        "values (:p0, 'Bank', current_date, current_date) returning holidayid", "Pay Day " + Run));
            try
            {
                // on a Sunday or a 2nd/4th Saturday the code answers the weekend's message itself
                string answer = (string)Api.Get(Pay + "CheckIsHoliday?custid=0");
                // IsWeekend decides which answer to expect.
                if (LMSBankApi.OracleServices.ValidateHolidayOrclBAL.IsWeekend(DateTime.Now.Date))
                    Assert.StartsWith("Transations are permitted only during business hours", answer);
                else
                    Assert.Contains("Pay Day " + Run, answer);
            }
            finally
            {
                // Deleted in finally so that a failing assertion does not leave today marked as a
                // holiday for later tests.
                UserDb.Scalar("delete from holidaymaster where holidayid = :p0", holiday);
            }
            // With the holiday gone, the answer no longer mentions one.
            Assert.DoesNotContain("holiday", (string)Api.Get(Pay + "CheckIsHoliday?custid=0"));
            // The start date is April 1 of the year three months back. In February that year is
            // the previous one, so the start is April 1 of last year; in May it is April 1 of this
            // year.
            bool allocated = (bool)UserDb.Scalar("select exists (select 1 from ulbfundallocation where allocateddate >= " +
                                                 "make_date(extract(year from current_date - interval '3 months')::int, 4, 1))");
            var check = Api.Get(Pay + "ValidateFundAllocation");
            // flag 0 with an empty message when an allocation exists since then; flag 1 with a
            // message when none does.
            Assert.Equal(allocated ? 0 : 1, (int)check["flag"]);
            Assert.Equal(allocated, (string)check["message"] == "");
        }
    }
}
