/*
 * Exercises the customer master endpoints end to end through the running host. Each test creates
 * its own customers, signatories, uploads, users or limits over HTTP, then reads them back through
 * list, view, audit and pick-list calls. Where the host writes files or rows, the test also checks
 * the disk and the database. Ids travel out through Q or Api.Field and come back through Plain, so
 * they can be compared as plain digits. The static Run suffix and serial counter make every name,
 * code and GSTIN distinct, so each test finds its own rows by name in a shared database. Checker
 * decisions are made either by resending a saved model with Status and ReviewStatus changed or
 * through CustomerBulkAuthorize, and the DSC tests build real certificates with openssl.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using LMSBankApi.Controllers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>The jobs of api/CustomerMasterApi, through the host.</summary>
    public class CustomerTests
    {
        /// <summary>
        /// The tick count with its first eight characters dropped, so it differs from run to run.
        /// It is added to names, ids, codes and GSTIN digits so that rows left by earlier runs in
        /// the same database do not collide with this run's rows.
        /// </summary>
        static readonly string Run = DateTime.Now.Ticks.ToString().Substring(8);
        /// <summary>The tree the host runs in (its relative paths start there).</summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        /// <summary>
        /// Counter shared by every test here and by other classes that call NewCustomer. It is only
        /// ever bumped through Interlocked.Increment, so concurrent callers still get distinct
        /// numbers.
        /// </summary>
        static int serial;

        /// <summary>A GSTIN of the form the upload checks, unique to the run and n.</summary>
        static string Gstin(int n)
        {
            // Keeps the last nine characters of Run followed by n padded to three digits. For
            // example, Run 0123456789 and n 7 give 0123456789007, and from index 4 that is
            // 456789007.
            var digits = (Run + n.ToString("D3")).Substring(Run.Length + 3 - 9);
            // State code 27, then the first five digits turned into letters by their offset from A
            // (0 is A, 4 is E), then the next four digits and a fixed tail. The example gives
            // 27EFGHI9007A1Z5, fifteen characters. Any two n below 1000 in one run differ in the
            // last three digits, so their GSTINs differ.
            return "27" + new string(digits.Substring(0, 5).Select(d => (char)('A' + d - '0')).ToArray()) + digits.Substring(5, 4) + "A1Z5";
        }

        /// <summary>
        /// Wraps a plain value with Api.Field and escapes the result for a query string. Callers
        /// pass the plain value, never one that is already wrapped.
        /// </summary>
        static string Q(string plain) { return Uri.EscapeDataString(Api.Field(plain)); }
        /// <summary>
        /// Turns a wrapped field from an answer, such as CustPkId, back into plain text through
        /// clsEncr.DecryptStringAES, so it can be compared or parsed.
        /// </summary>
        static string Plain(JToken encrypted) { return new LMSBankApi.DAL.clsEncr().DecryptStringAES((string)encrypted); }

        /// <summary>A new customer through SaveCustomerMasterDetailsGlms; answers the saved model.</summary>
        internal static JToken NewCustomer(string name = null, string gstin = null, int schemeHeadId = 0)
        {
            // Each call takes its own serial number. The customer id, name, contact, corporation
            // code, account number and default GSTIN therefore all differ between customers made
            // in one run.
            int n = System.Threading.Interlocked.Increment(ref serial);
            var id = "C" + Run + n;
            // Sends CustPkId 0 and Status 2, which the first test shows arrives as a pending
            // addition for the checker. A gstin argument replaces the generated one so a duplicate
            // can be forced, and schemeHeadId links an existing scheme head.
            return Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetailsGlms", new
            {
                CustPkId = Api.Field("0"),
                CustomerType = "REAT",
                CustomerId = Api.Field(id),
                BranchName = "Mumbai Main",
                CustomerName = name ?? "Customer " + Run + " " + n,
                GSTIN = gstin ?? Gstin(n),
                ContactPerson = "Contact " + n,
                CorporationCode = "CC" + Run + n,
                DateOfEshtablishment = "2001-02-03",
                Description = "Made by CustomerTests",
                LoggedInUser = Api.Field("1"),
                Status = "2",
                ReviewStatus = 0,
                CountryId = 1, StateId = 1, CityId = 2,
                ModelType = "2",
                TransactionProcess = 1,
                numberOfSignatories = 1,
                accountNumber = Api.Field("1234567890" + n),
                accountHolderName = "Holder " + n,
                iFSCCode = "LMSB0000001",
                SchemeHeadId = schemeHeadId,
            });
        }

        /// <summary>
        /// Reads, as user 1, the first page of up to ten customers filtered by customerName, with
        /// every other filter left empty. Because every name carries Run, a test sees only its own
        /// rows. editCustomerId stays 0 unless a caller passes one.
        /// </summary>
        static JToken List(string customerName, string editCustomerId = "0")
        {
            return Api.Get("/api/CustomerMasterApi/GetCustomerMasterData?Userid=" + Q("1") + "&editCustomerId=" + Q(editCustomerId) +
                           "&PageNo=" + Q("1") + "&PageSize=" + Q("10") + "&CustomerName=" + Q(customerName) +
                           "&GSTIN=&CorpCode=&ModelType=&CreatedBy=&CreateDate=&requestType=&status=&SortOrder=");
        }

        [Fact]
        public void SaveListAndView_ANewCustomerGoesToTheCheckerAndIsListedAndShown()
        {
            // The answer carries the message and a wrapped CustPkId; once decrypted, the id must
            // be a positive integer.
            var name = "Save View " + Run;
            var saved = NewCustomer(name);
            Assert.Equal("Customer information has been sent to checker for review", (string)saved["msg"]);
            var id = Plain(saved["CustPkId"]);
            Assert.True(int.Parse(id) > 0);

            // A new customer is listed as a pending Add with a total count of 1, and StateId 1
            // from NewCustomer reads back as Maharashtra.
            var listed = List(name).Single();
            Assert.Equal(id, Plain(listed["CustPkId"]));
            Assert.Equal("Pending", (string)listed["Status"]);
            Assert.Equal("Add", (string)listed["RequestType"]);
            Assert.Equal("Maharashtra", (string)listed["State"]);
            Assert.Equal(1, (int)listed["CustomerListCount"]);

            // The edit view returns the date in the same yyyy-MM-dd form and ReviewStatus 1 while
            // pending. It keeps the account number wrapped, so Plain is needed to see its
            // 1234567890 prefix.
            var shown = Api.Get("/api/CustomerMasterApi/GetEditedCustomerMasterValues?customerId=" + Q(id));
            Assert.Equal(name, (string)shown["CustomerName"]);
            Assert.Equal("2001-02-03", (string)shown["DateOfEshtablishment"]);
            Assert.Equal("Pending", (string)shown["Status"]);
            Assert.Equal(1, (int)shown["ReviewStatus"]);
            Assert.StartsWith("1234567890", Plain(shown["accountNumber"]));

            // the checker verifies the addition: Status 1, ReviewStatus 2
            var verify = (JObject)saved;
            // The answer object is changed in place and reused as the request body. CustPkId is
            // rewrapped from the decrypted id, CustomerId is wrapped from the answer's own value,
            // and accountNumber is cleared before resending.
            verify["CustPkId"] = Api.Field(id); verify["CustomerId"] = Api.Field((string)saved["CustomerId"]);
            verify["LoggedInUser"] = Api.Field("1"); verify["accountNumber"] = null; verify["Status"] = "1"; verify["ReviewStatus"] = 2;
            Assert.Equal("Customer verified Successfully", (string)Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetailsGlms", verify)["msg"]);
            // After verification the same single list entry reads Active.
            Assert.Equal("Active", (string)List(name).Single()["Status"]);
        }

        [Fact]
        public void SaveGlms_ADuplicateGstinIsRefusedWithItsMessage()
        {
            // The second customer reuses the first one's GSTIN. The save is refused with a message
            // and nothing is listed under the second customer's name.
            var first = NewCustomer();
            var again = NewCustomer(null, (string)first["GSTIN"]);
            Assert.Equal("GST Number already exists.", (string)again["msg"]);
            Assert.Empty(List((string)again["CustomerName"]));
        }

        [Fact]
        public void SaveCustomerMasterDetails_AddsAndEditsWithTheCheckersDecision()
        {
            var name = "Plain Save " + Run;
            // This save takes CustPkId and the other fields unwrapped, with only LoggedInUser
            // going through Api.Field. StateId 2 and CityId 4 are expected to read back with the
            // city Ahmedabad.
            var body = new JObject
            {
                ["CustPkId"] = "0", ["CustomerId"] = "P" + Run, ["BranchName"] = "Pune Camp", ["CustomerName"] = name,
                ["GSTIN"] = Gstin(900), ["ContactPerson"] = "Contact", ["CorporationCode"] = "PC" + Run,
                ["DateOfEshtablishment"] = "2010-05-06", ["EmailId"] = "cust" + Run + "@example.org", ["MobileNumber"] = "9876543210",
                ["Address1"] = "Line 1", ["Address2"] = "Line 2", ["CountryId"] = 1, ["StateId"] = 2, ["CityId"] = 4,
                ["Pincode"] = "380001", ["Description"] = "d", ["LoggedInUser"] = Api.Field("1"), ["Status"] = "2",
                ["SweepExecutionApproval"] = "1", ["FundDisbursementApproval"] = "0",
            };
            // The answer still wraps CustPkId, so Plain gives the id that approval must send back.
            var saved = Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetails", body);
            var id = Plain(saved["CustPkId"]);
            Assert.Equal("Pending", (string)List(name).Single()["Status"]);

            // the checker approves the addition: Status 1, ReviewStatus 2
            body["CustPkId"] = id; body["Status"] = "1"; body["ReviewStatus"] = 2; body["LoggedInUser"] = Api.Field("1");
            // Approval resends the same body with the plain id, Status 1 and ReviewStatus 2, and
            // gets the same verified message as the Glms save.
            Assert.Equal("Customer verified Successfully", (string)Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetails", body)["msg"]);
            var listed = List(name).Single();
            Assert.Equal("Active", (string)listed["Status"]);
            Assert.Equal("Ahmedabad", (string)listed["City"]);

            // a save the database refuses (a name longer than its column) comes back with the error
            body["CustPkId"] = "0"; body["CustomerId"] = "Q" + Run; body["CustomerName"] = new string('N', 250); body["GSTIN"] = Gstin(901);
            // A fresh id and GSTIN with a 250-character name leave only the column length to fail.
            // The answer then carries the text under ErrorMsg rather than msg.
            Assert.Equal("Error connecting to Server please try after sometime.", (string)Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetails", body)["ErrorMsg"]);
        }

        /// <summary>
        /// The decrypted primary key of a customer answer, in the form the query strings and bulk
        /// authorization bodies below take.
        /// </summary>
        internal static string Id(JToken saved) { return Plain(saved["CustPkId"]); }

        [Fact]
        public void EditDeleteAndAudit_FollowTheCheckerAndAreRecorded()
        {
            var saved = NewCustomer();
            var id = Id(saved);
            var name = (string)saved["CustomerName"];
            // bulk authorization approves the pending addition
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1",
                     new[] { new { CustPkId = id, ReviewStatus = 1 } });
            // Bulk authorization with AuthorizeStatus 1 and ReviewStatus 1 approves the pending
            // addition, so the customer is listed Active before the edit is made.
            Assert.Equal("Active", (string)List(name).Single()["Status"]);

            // a maker's edit goes to the checker, who rejects it through the bulk authorization
            var edit = (JObject)saved;
            // The edit body is the saved answer again, rewrapped as in the verification of the
            // first test, with ContactPerson changed and Status 2 so it goes to the checker.
            edit["CustPkId"] = Api.Field(id); edit["CustomerId"] = Api.Field((string)saved["CustomerId"]);
            edit["LoggedInUser"] = Api.Field("1"); edit["accountNumber"] = null;
            edit["ContactPerson"] = "Changed Contact"; edit["Status"] = "2";
            Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetailsGlms", edit);
            var listed = List(name).Single();
            // An edit of an active customer shows as a pending Edit rather than an Add.
            Assert.Equal("Edit", (string)listed["RequestType"]);
            Assert.Equal("Pending", (string)listed["Status"]);
            // AuthorizeStatus 0 with ReviewStatus 4 rejects the pending edit, and the list then
            // reads Rejected.
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=0",
                     new[] { new { CustPkId = id, ReviewStatus = 4 } });
            Assert.Equal("Rejected", (string)List(name).Single()["Status"]);

            // The audit has one entry per changed field, keyed by the lower-cased field name, both
            // for the addition and for the later, rejected edit.
            var audit = Api.Get("/api/CustomerMasterApi/GetCustomerAuditHistory?CustPKId=" + Q(id) + "&loginUserId=" + Q("1"));
            Assert.Contains(audit, a => (string)a["action"] == "Add" && (string)a["fieldValue"] == "customername" && (string)a["newValue"] == name);
            Assert.Contains(audit, a => (string)a["action"] == "Edit" && (string)a["fieldValue"] == "contactperson" && (string)a["newValue"] == "Changed Contact");
            // Two entries, for creation and update. The first carries user 1's name as stored,
            // trailing space included.
            var changed = Api.Get("/api/CustomerMasterApi/GetCreatedNUpatedDateOfCustomerMaster?customerId=" + Q(id));
            Assert.Equal(2, changed.Count());
            Assert.Equal("admin ", (string)changed[0]["UserName"]);

            // deleting an approved customer goes to the checker; approving it removes the customer
            Assert.Equal("Deleted Customer has been sent for checker review.",
                         (string)Api.Get("/api/CustomerMasterApi/DeleteCustomer?customerId=" + Q(id) + "&LoggedInUser=" + Q("1")));
            // An approved customer is not removed on delete. It stays listed as a pending Delete
            // until bulk authorization with ReviewStatus 7 approves it; after that the list is
            // empty and the audit gains a Delete entry.
            Assert.Equal("Delete", (string)List(name).Single()["RequestType"]);
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1",
                     new[] { new { CustPkId = id, ReviewStatus = 7 } });
            Assert.Empty(List(name));
            Assert.Contains(Api.Get("/api/CustomerMasterApi/GetCustomerAuditHistory?CustPKId=" + Q(id) + "&loginUserId=" + Q("1")),
                            a => (string)a["action"] == "Delete");
        }

        [Fact]
        public void DeleteCustomer_ANeverApprovedCustomerGoesAtOnce()
        {
            // A customer still waiting for its first approval is removed at once, with a different
            // message from the approved case above.
            var saved = NewCustomer();
            Assert.Equal("Customer deleted successfully.",
                         (string)Api.Get("/api/CustomerMasterApi/DeleteCustomer?customerId=" + Q(Id(saved)) + "&LoggedInUser=" + Q("1")));
            Assert.Empty(List((string)saved["CustomerName"]));
        }

        [Fact]
        public void PickLists_ShowActiveCustomersAndTheOneAsked()
        {
            var active = NewCustomer();
            var activeId = Id(active);
            // Only the first customer is approved and the second stays pending, so each pick list
            // below can be checked for including one and leaving out the other.
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1",
                     new[] { new { CustPkId = activeId, ReviewStatus = 1 } });
            var pending = NewCustomer();
            var pendingId = Id(pending);
            // True when some entry of a list decrypts to the given id.
            Func<JToken, string, bool> has = (list, id) => list.Any(c => Plain(c["CustPkId"]) == id);

            var all = Api.Get("/api/CustomerMasterApi/GetCustomerMasterList");
            Assert.True(has(all, activeId) && !has(all, pendingId));
            var drop = Api.Get("/api/CustomerMasterApi/GetCustomerListForDropdown?Id=" + Q("0") + "&UserId=" + Q("1"));
            Assert.True(has(drop, activeId) && !has(drop, pendingId));
            var link = Api.Get("/api/CustomerMasterApi/GetCustomerNameForACLINK?Userid=" + Q("1") + "&editCustomerId=" + Q("0") + "&moduleName=");
            Assert.True(has(link, activeId) && !has(link, pendingId));
            // Asking ACLINK for one editCustomerId answers just that customer, even while it is
            // still pending.
            var one = Api.Get("/api/CustomerMasterApi/GetCustomerNameForACLINK?Userid=" + Q("1") + "&editCustomerId=" + Q(pendingId) + "&moduleName=").Single();
            Assert.Equal("Pending", (string)one["Status"]);
            // The corporation code lookup for one id returns the code the customer was saved with.
            var codes = Api.Get("/api/CustomerMasterApi/GetCustomerCorporationCode?Userid=" + Q("1") + "&editCustomerId=" + Q(activeId)).Single();
            Assert.Equal((string)active["CorporationCode"], (string)codes["CorporationCode"]);

            // Unlike the pick lists, the export includes pending customers.
            var export = Api.Get("/api/CustomerMasterApi/GetCustomerMasterExport?Userid=" + Q("1"));
            var row = export.Single(c => Plain(c["CustPkId"]) == pendingId);
            Assert.Equal((string)pending["CustomerName"], (string)row["CustomerName"]);
        }

        [Fact]
        public void CheckCorporationCodeExists_CountsOtherCustomersOnly()
        {
            var saved = NewCustomer();
            var code = (string)saved["CorporationCode"];
            // Counts customers holding a corporation code, leaving out the customer whose id is
            // passed.
            Func<string, string, int> check = (c, id) => (int)Api.Get("/api/CustomerMasterApi/CheckCorporationCodeExists?Code=" + Q(c) + "&Id=" + Q(id));
            // The lower-cased code still counts 1, so the match ignores case. Passing the
            // customer's own id gives 0, and an unknown code gives 0.
            Assert.Equal(1, check(code.ToLower(), "0"));
            Assert.Equal(0, check(code, Id(saved)));
            Assert.Equal(0, check("NOSUCH" + Run, "0"));
        }

        // ---- DSC ----------------------------------------------------------------------------

        /// <summary>A self-signed signing certificate made here (by openssl: Mono has no CertificateRequest), with its private key.</summary>
        internal static X509Certificate2 MakeCertificate(string name)
        {
            // A new temporary folder for each call keeps the key and certificate files of
            // concurrent calls apart. The finally block removes it even when openssl fails.
            var dir = Path.Combine(Path.GetTempPath(), "lmscert" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Func<string, string> openssl = args =>
                {
                    // Redirecting stderr lets a failing openssl run report its message through the
                    // assertion below.
                    var start = new System.Diagnostics.ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
                    using (var process = System.Diagnostics.Process.Start(start))
                    {
                        // Reading stderr to its end before WaitForExit keeps the child from
                        // blocking on a full pipe.
                        var error = process.StandardError.ReadToEnd();
                        process.WaitForExit();
                        Assert.True(process.ExitCode == 0, error);
                        return error;
                    }
                };
                // Makes a self-signed certificate with an unencrypted RSA 2048 key, valid for 365
                // days. The name goes into CN inside a slash-separated subject, so a slash or
                // quote in it would change how openssl reads the subject.
                openssl("req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 365 -subj \"/O=LMS Tests/CN=" + name + "\"");
                // Bundles the key and certificate as PKCS#12 under password x, which the
                // constructor below must match. The key, certificate and MAC use SHA1 and 3DES
                // instead of openssl's defaults.
                openssl("pkcs12 -export -out cert.pfx -inkey key.pem -in cert.pem -passout pass:x -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
                // The bytes are read before finally deletes the folder, so the certificate does
                // not depend on the file. Exportable marks the loaded private key as exportable.
                return new X509Certificate2(File.ReadAllBytes(Path.Combine(dir, "cert.pfx")), "x", X509KeyStorageFlags.Exportable);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        internal static string SaveSignatory(string custId, X509Certificate2 cert)
        {
            // the enrolment file goes to the SFTP replica folder, which the host start makes
            Directory.CreateDirectory(Path.Combine(Root, "App_Data/sftp/LMS/DSCEnrollmentData/ToMIVIVO"));
            // The host gets a one-element array and answers with a message string.
            return (string)Api.Post("/api/CustomerMasterApi/SaveDscDetails", new[] { Signatory(custId, cert) });
        }

        /// <summary>
        /// Builds one SaveDscDetails entry: signatoryId 0 with Add enrols a new signer, and an
        /// existing id with Canc asks to cancel that signer. Dates go out as MM-dd-yyyy, but GetDsc
        /// returns them as yyyy-MM-dd. Party and issuer are the simple names of subject and issuer,
        /// which match for these self-signed certificates.
        /// </summary>
        static object Signatory(string custId, X509Certificate2 cert, long signatoryId = 0, string addCanc = "Add")
        {
            return new {
                DSCsignatoriesId = signatoryId, CustIdForDsc = custId, UserId = Api.Field("1"), AddCanc = addCanc,
                startDate = cert.NotBefore.ToString("MM-dd-yyyy"), endDate = cert.NotAfter.ToString("MM-dd-yyyy"),
                partyName = cert.GetNameInfo(X509NameType.SimpleName, false), certificateNumber = cert.SerialNumber,
                certificateIssuer = cert.GetNameInfo(X509NameType.SimpleName, true), certificateThumbPrint = cert.Thumbprint,
                aadharNumber = "123412341234", panNumber = "ABCDE1234F", designation = "Officer", department = "Finance & Accounts",
                postalCode = "411001", townName = "Pune", districtCensusCode = "519", stateCensusCode = "27",
                mobileNumber = "9876543210", emailAddress = "signer@example.org", minAmtDbtTran = 0, maxAmtDbtTran = 500000 };
        }

        /// <summary>
        /// The signatories saved for a customer, as rows with their ids, thumbprints, dates and
        /// review state.
        /// </summary>
        static JToken Dsc(string custId) { return Api.Get("/api/CustomerMasterApi/GetDsc?editedcustId=" + Q(custId)); }
        /// <summary>
        /// The enrolment status of a customer. In the tests below showApproveDSC is 1 while
        /// approval is pending and 0 after signing or rejection.
        /// </summary>
        static JToken DscFileStatus(string custId) { return Api.Get("/api/CustomerMasterApi/GetDscFileStatus?Customerid=" + Q(custId) + "&userid=" + Q("1")); }
        internal static string ApproveReject(string custId, string decision)
        {
            // decision is A to approve or R to reject. It is sent unwrapped, unlike the ids.
            return (string)Api.Get("/api/CustomerMasterApi/ApproveRejectDSC?userId=" + Q("1") + "&customerId=" + Q(custId) + "&approveReject=" + decision);
        }
        /// <summary>
        /// In the tests below, the first call after approval answers 1 and moves the signatory to
        /// ReviewStatus 2. Any later call, or one made after ExpireTocken, answers 0.
        /// </summary>
        internal static int Token(string custId) { return (int)Api.Post("/api/CustomerMasterApi/GetTocken?userId=" + Q("1") + "&key=" + Q(custId), null); }

        [Fact]
        public void Dsc_EnrolmentIsApprovedThenSignedOnceWithAToken()
        {
            var id = Id(NewCustomer());
            var cert = MakeCertificate("Signer " + Run);
            Assert.Equal("Signataries saved successfully.", SaveSignatory(id, cert));

            // The saved signatory keeps the thumbprint, a department containing an ampersand and
            // the end date, and waits for approval.
            var signatory = Dsc(id).Single();
            Assert.Equal(cert.Thumbprint, (string)signatory["certificateThumbPrint"]);
            Assert.Equal("Finance & Accounts", (string)signatory["department"]);
            Assert.Equal(cert.NotAfter.ToString("yyyy-MM-dd"), (string)signatory["endDate"]);
            Assert.Equal("Pending Approval", (string)signatory["DscStatus"]);
            var status = DscFileStatus(id);
            Assert.Equal("Pending Approval", (string)status["status"]);
            Assert.Equal(1, (int)status["showApproveDSC"]);

            // Approval moves the file status to Pending Signature; the token call then completes
            // it.
            Assert.Equal("Approved", ApproveReject(id, "A"));
            Assert.Equal("Pending Signature", (string)DscFileStatus(id)["status"]);

            Assert.Equal(1, Token(id));
            Assert.Equal("2", (string)Dsc(id).Single()["ReviewStatus"]);
            status = DscFileStatus(id);
            Assert.Equal("Approved", (string)status["status"]);
            Assert.Equal(0, (int)status["showApproveDSC"]);
            // The request file is found by its thumbprint, because other runs leave files in the
            // same folder. Its TxTp marks an addition.
            var file = Directory.GetFiles(Path.Combine(Root, "App_Data/sftp"), "DSCEnrollLMSDSCENRREQ*.xml")
                                .Select(f => new XmlDocument { InnerXml = File.ReadAllText(f) })
                                .Single(x => x.InnerXml.Contains(cert.Thumbprint));
            Assert.Equal("ADDN", file.SelectSingleNode("//TxTp").InnerText);

            // the token is used up
            Assert.Equal(0, Token(id));

            // one save that adds a signatory and cancels the enrolled one asks for both
            var added = MakeCertificate("Added " + Run);
            // One save with two entries: a new signer, and a Canc for the enrolled one, which must
            // carry that one's DSCsignatoriesId.
            Assert.Equal("Signataries saved successfully.", (string)Api.Post("/api/CustomerMasterApi/SaveDscDetails",
                new[] { Signatory(id, added), Signatory(id, cert, (long)signatory["DSCsignatoriesId"], "Canc") }));
            // Searches all folders under App_Data rather than only the sftp one used above.
            var requests = Directory.GetFiles(Path.Combine(Root, "App_Data"), "*DSCENRREQ*.xml", SearchOption.AllDirectories).Select(File.ReadAllText).ToList();
            Assert.Contains(requests, x => x.Contains(">ADDN<") && x.Contains(added.Thumbprint));
            // The creation time of the cancellation request must have whole seconds, with no
            // fraction and no zone.
            Assert.Matches(@"<CreDtTm>\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d</CreDtTm>", requests.Single(x => x.Contains(">CANC<") && x.Contains(cert.Thumbprint)));
        }

        [Fact]
        public void EditApproval_CopiesTheDscEnrolmentToTheMivivoFolder()
        {
            var saved = NewCustomer();
            var id = Id(saved);
            // The customer is approved before a signatory is enrolled and then edited through the
            // Glms save, so the approval below is of an edit rather than an addition.
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1", new[] { new { CustPkId = id, ReviewStatus = 1 } });
            SaveSignatory(id, MakeCertificate("Edited " + Run));
            var edit = (JObject)saved;
            edit["CustPkId"] = Api.Field(id); edit["CustomerId"] = Api.Field((string)saved["CustomerId"]);
            edit["LoggedInUser"] = Api.Field("1"); edit["accountNumber"] = null; edit["ContactPerson"] = "Edited Contact"; edit["Status"] = "2";
            Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetailsGlms", edit);

            // the checker approves the edit (Status 1, ReviewStatus 5) of this REAT, model-2 customer
            edit["Status"] = "1"; edit["ReviewStatus"] = 5;
            // Approving the edit answers the same customer id, still wrapped.
            var approved = Api.Post("/api/CustomerMasterApi/SaveCustomerMasterDetailsGlms", edit);
            Assert.Equal("Customer verified Successfully", (string)approved["msg"]);
            Assert.Equal(id, Id(approved));
            // The newest DSCEnroll row registered for the customer gives the stored path of its
            // enrolment file. Only the file name is used to look for the copy in the mivivo
            // folder.
            string enrolment = (string)UserDb.Scalar("select filestoragepath from sftpfileregister where filetype = 'DSCEnroll' and customerid = :0 order by fileid desc limit 1", int.Parse(id));
            Assert.True(File.Exists(Path.Combine(Root, "App_Data/mivivo/LMS/DSCEnrollmentData/ToMIVIVO", Path.GetFileName(enrolment))));
        }

        [Fact]
        public void Dsc_DeleteRejectAndExpiredToken()
        {
            var id = Id(NewCustomer());
            var cert = MakeCertificate("Second " + Run);
            SaveSignatory(id, cert);
            // The id comes back as a number, is read as long and is then passed on as text.
            var signatoryId = ((long)Dsc(id).Single()["DSCsignatoriesId"]).ToString();
            Assert.Equal("Signatory deleted successfully.",
                         (string)Api.Get("/api/CustomerMasterApi/DeleteSignatoryById?DscSignatoryId=" + Q(signatoryId)));
            Assert.Empty(Dsc(id));

            // The same certificate can be enrolled again once its signatory is deleted. After
            // approval, ExpireTocken makes the token call answer 0 and the signatory stays at
            // ReviewStatus 1.
            SaveSignatory(id, cert);
            Assert.Equal("Approved", ApproveReject(id, "A"));
            Api.Post("/api/CustomerMasterApi/ExpireTocken?userId=" + Q("1") + "&key=" + Q(id), null);
            Assert.Equal(0, Token(id));
            Assert.Equal("1", (string)Dsc(id).Single()["ReviewStatus"]);

            // A separate customer for the rejection, so its status does not mix with the one
            // above.
            var other = Id(NewCustomer());
            SaveSignatory(other, MakeCertificate("Third " + Run));
            Assert.Equal("Rejected", ApproveReject(other, "R"));
            var status = DscFileStatus(other);
            Assert.Equal("Rejected", (string)status["status"]);
            Assert.Equal(0, (int)status["showApproveDSC"]);
        }

        [Fact]
        public void DscCertificate_UploadGivesTheThumbprintAndKeepsTheFile()
        {
            var cert = MakeCertificate("Upload " + Run);
            // Posts the certificate's DER bytes as a multipart field named file under a .cer name,
            // with the admin token. It requires status 200 and reads the answer as a JSON string.
            Func<string, string> upload = path =>
            {
                var form = new MultipartFormDataContent();
                form.Add(new ByteArrayContent(cert.Export(X509ContentType.Cert)), "file", "signer" + Run + ".cer");
                var response = Api.Send(HttpMethod.Post, path, Api.AdminToken, form);
                Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
                return (string)JToken.Parse(response.Content.ReadAsStringAsync().Result);
            };
            // PostFileSignature answers the thumbprint. PostDscCertificate answers a path relative
            // to Root, where the same bytes must have been stored.
            Assert.Equal(cert.Thumbprint, upload("/api/CustomerMasterApi/PostFileSignature"));
            var saved = upload("/api/CustomerMasterApi/PostDscCertificate");
            Assert.Equal(cert.RawData, File.ReadAllBytes(Path.Combine(Root, saved)));
        }

        [Fact]
        public void SignXml_SignsTheDocumentWithTheCertificatesKey()
        {
            var cert = MakeCertificate("Xml " + Run);
            // PreserveWhitespace keeps the document text identical between signing and checking.
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml("<Document><MsgId>LMS" + Run + "</MsgId></Document>");
            // Signing needs only the private key; the certificate is used just for checking.
            CustomerMasterApiController.SignXml(doc, cert.GetRSAPrivateKey());

            var signed = new SignedXml(doc);
            signed.LoadXml((XmlElement)doc.GetElementsByTagName("Signature")[0]);
            // With verifySignatureOnly true, the signature is checked against the certificate's
            // key without building a chain, which a self-signed certificate could not pass.
            Assert.True(signed.CheckSignature(cert, true));
            // Changing the signed text makes a fresh check of the same signature fail, which shows
            // the signature covers the content.
            doc.DocumentElement.FirstChild.InnerText = "changed";
            signed = new SignedXml(doc);
            signed.LoadXml((XmlElement)doc.GetElementsByTagName("Signature")[0]);
            Assert.False(signed.CheckSignature(cert, true));
        }

        [Fact]
        public void Lookups_LgdCodesAndTheirCheck()
        {
            // Maharashtra has state LGD code 27, and district 519, used for signatories, lies
            // within it. State 24 exists but does not contain 519, and state 99 is unknown.
            Assert.Contains(Api.Get("/api/CustomerMasterApi/GetStateCodeList"), s => (string)s["statename"] == "Maharashtra" && (int)s["statelgdcode"] == 27);
            var districts = Api.Get("/api/CustomerMasterApi/GetDistrictCodeList?statelgdcode=" + Q("27")).Select(d => (string)d["districtname"]);
            Assert.Contains("Pune", districts);
            // Surat is not a district of state 27; the upload tests use it to make a row's city
            // fail.
            Assert.DoesNotContain("Surat", districts);
            Func<string, string, string> check = (state, district) =>
                (string)Api.Get("/api/CustomerMasterApi/ValidateDSCLGDCode?StateLGDCode=" + Q(state) + "&DistrictLGDCode=" + Q(district));
            Assert.Equal("Valid", check("27", "519"));
            Assert.Equal("Invalid District LGD Code", check("24", "519"));
            Assert.Equal("Invalid State LGD Code", check("99", "519"));
        }

        // ---- Bulk upload ---------------------------------------------------------------------

        const string Header = "CustomerId,CustomerName,GSTIN,CorporationCode,DateOfEstablishment,ContactPerson,MobileNumber,Email,Address1,Address2,Country,State,City,ZipCode,Description";

        /// <summary>
        /// One upload row. n keeps id, name, codes and GSTIN (via Gstin(500 + n)) distinct from the
        /// customers made by NewCustomer, and city can be set outside Maharashtra to make the row
        /// fail. The date is dd-MM-yyyy.
        /// </summary>
        static object Row(int n, string city = "Pune")
        {
            return new
            {
                CustomerId = "U" + Run + n, CustomerName = "Upload " + Run + " " + n, GSTIN = Gstin(500 + n),
                CorporationCode = "UC" + Run + n, DateOfEstablishment = "14-02-2003", ContactPerson = "Contact " + n,
                MobileNumber = "9876543210", Email = "upload" + n + "@example.org", Address1 = "Street " + n, Address2 = "",
                Country = "India", State = "Maharashtra", City = city, ZipCode = "411001", Description = "Uploaded",
            };
        }

        /// <summary>
        /// Upload answers carry their summary text in m_StringValue: a colour, then @, then the
        /// counts and any messages.
        /// </summary>
        static string Summary(JToken answer) { return (string)answer["m_StringValue"]; }

        [Fact]
        public void UploadCustomer_ImportsAValidFileWhollyAndAFileWithAnErrorNotAtAll()
        {
            // Two valid rows are imported as pending customers, with the city kept and the date
            // stored as yyyy-MM-dd.
            var ok = Api.Post("/api/CustomerMasterApi/UploadCustomer?headerColumns=" + Q(Header) + "&UserId=" + Q("1"), new[] { Row(1), Row(2) });
            Assert.StartsWith("Green,@Records 2 / 2 imported", Summary(ok));
            var listed = List("Upload " + Run + " 1").Single();
            Assert.Equal("Pending", (string)listed["Status"]);
            Assert.Equal("Pune", (string)listed["City"]);
            Assert.Equal("2003-02-14", (string)listed["DateOfEshtablishment"]);

            // One bad row blocks the whole file: 0 of 2 are imported, and the valid row 3 is not
            // listed either.
            var bad = Api.Post("/api/CustomerMasterApi/UploadCustomer?headerColumns=" + Q(Header) + "&UserId=" + Q("1"), new[] { Row(3), Row(4, "Surat") });
            Assert.StartsWith("Red,@Records 0 / 2 imported", Summary(bad));
            Assert.Contains("3 City Provided does not belong to the selected state.", Summary(bad));
            Assert.Empty(List("Upload " + Run + " 3"));

            // a second upload of the same codes is refused as a duplicate
            var again = Api.Post("/api/CustomerMasterApi/UploadCustomer?headerColumns=" + Q(Header) + "&UserId=" + Q("1"), new[] { Row(1) });
            // Row 1 sent again is refused because its corporation code is already in use.
            Assert.Contains("Corporation code already Exists.", Summary(again));

            // A header naming a column the table lacks is reported by name, with the summary
            // starting Red.
            var wrong = Api.Post("/api/CustomerMasterApi/UploadCustomer?headerColumns=" + Q("CustomerId,Colour") + "&UserId=" + Q("1"), new[] { Row(5) });
            Assert.StartsWith("Red,@Colour,  Column does not belong to the table", Summary(wrong));
        }

        [Fact]
        public void UploadFromService_RecordsTheImportAndItsErrors()
        {
            var form = new MultipartFormDataContent();
            // A few bytes under an .xlsx name are enough here, because the test only needs the
            // file stored and registered.
            form.Add(new ByteArrayContent(new byte[] { 80, 75, 3, 4 }), "file", "customers" + Run + ".xlsx");
            var posted = Api.Send(HttpMethod.Post, "/api/CustomerMasterApi/PostFile", Api.AdminToken, form);
            // The stored name starts with the uploaded name and an underscore, and the file sits
            // under ImportFiles.
            var fileName = (string)JToken.Parse(posted.Content.ReadAsStringAsync().Result);
            Assert.StartsWith("customers" + Run + "_", fileName);
            Assert.True(File.Exists(Path.Combine(Root, "ImportFiles", fileName)));

            // Registers an import of the stored file and answers the import list, in which this
            // file's entry starts as Uploaded.
            var imports = Api.Get("/api/CustomerMasterApi/GetAndInsertImportFileData?userId=" + Q("1") + "&fileName=" + Q(fileName));
            var import = imports.First(i => (string)i["FileName"] == fileName);
            Assert.Equal("Uploaded", (string)import["Status"]);
            int importId = (int)import["ImportId"];

            // UserId, FileName and importId go in plain here, not through Q. The rows carry the
            // same failing city as before.
            var answer = Api.Post("/api/CustomerMasterApi/UploadCustomerFromService?headerColumns=" + Uri.EscapeDataString(Header) +
                                  "&UserId=1&FileName=" + fileName + "&importId=" + importId, new[] { Row(11), Row(12, "Surat") });
            Assert.StartsWith("Red,@Records 0 / 2 imported", Summary(answer));
            // The import row records the outcome: a status, and under failuredetail a path
            // relative to Root of a file holding the row messages.
            var row = UserDbRow(importId);
            Assert.Equal("Processed with errors", row["status"]);
            Assert.Contains("City Provided does not belong to the selected state.", File.ReadAllText(Path.Combine(Root, (string)row["failuredetail"])));

            // the zip code is optional: a row without one is imported
            var next = Api.Get("/api/CustomerMasterApi/GetAndInsertImportFileData?userId=" + Q("1") + "&fileName=" + Q(fileName)).First();
            // The row becomes a JObject so that ZipCode can be removed from it.
            var noZip = JObject.FromObject(Row(13));
            noZip.Remove("ZipCode");
            answer = Api.Post("/api/CustomerMasterApi/UploadCustomerFromService?headerColumns=" + Uri.EscapeDataString(Header) +
                              "&UserId=1&FileName=" + fileName + "&importId=" + (int)next["ImportId"], new[] { noZip });
            Assert.StartsWith("Green,@Records 1 / 1 imported", Summary(answer));
            Assert.Equal("Processed", UserDbRow((int)next["ImportId"])["status"]);
            Assert.Single(List("Upload " + Run + " 13"));
        }

        /// <summary>
        /// Reads one importdetails row by id and turns it into a dictionary from column name to
        /// value, with the column names as the database gives them.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, object> UserDbRow(int importId)
        {
            var row = UserDb.Row("select status, failuredetail, totalcount from importdetails where importid = :0", importId);
            return row.Table.Columns.Cast<System.Data.DataColumn>().ToDictionary(c => c.ColumnName, c => row[c]);
        }

        [Fact]
        public void ACustomersUser_KeepsItFromDeletionAndSeesOnlyIt()
        {
            var customer = NewCustomer();
            var id = Id(customer);
            // Only this approved customer is linked to the new user. The other customer stays
            // pending and shows what user 1 still sees.
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1", new[] { new { CustPkId = id, ReviewStatus = 1 } });
            var other = NewCustomer();
            // a government (corporate) user of the customer, through the users' own save job
            string tag = Run + System.Threading.Interlocked.Increment(ref serial);
            // UserType 2 with BankCorpUser set to the customer id ties the user to this customer.
            // The mobile number is 6 followed by the last nine characters of tag, ten digits in
            // all.
            var user = Api.Post("/api/UserMasterApi/SaveUserMasterDetails", new JObject
            {
                ["UserId"] = "0", ["RoleId"] = new JArray(new JObject { ["RoleId"] = "1" }), ["UserName"] = "Cust" + tag,
                ["FirstName"] = "Cust" + tag, ["MiddleName"] = "", ["LastName"] = "User", ["Password"] = "Welcome@123",
                ["Gender"] = "F", ["BirthDate"] = "1990-05-01", ["EmailId"] = "c" + tag + "@customers.test", ["EmailId2"] = "",
                ["AdUserId"] = "", ["MobileNumber"] = "6" + tag.Substring(tag.Length - 9), ["AltMobileNumber"] = "",
                ["TransactionLimit"] = "5000", ["CountryId"] = 1, ["StateId"] = 1, ["CityId"] = 1, ["Pincode"] = "400001",
                ["IsActive"] = "1", ["limit"] = "", ["UserType"] = "2", ["BankCorpUser"] = id, ["BranchUser"] = "0",
                ["CreatedBy"] = Api.Field("1"), ["UpdatedBy"] = Api.Field("1"), ["loggedInUser"] = Api.Field("1"), ["reviewStatus"] = 1,
                ["NetBankingLoginId"] = "", ["ULBID"] = "", ["ULBChildID"] = "", ["EMPDESIGNATION"] = "Clerk", ["EMPGRADE"] = "A",
                ["AssociatedAcNoCustomer"] = new JArray()
            });
            // The user answer wraps UserId, and the plain id is then used to list as that user.
            var userId = Plain(user["UserId"]);

            // The linked user keeps the customer from being deleted.
            Assert.Equal("You cannot delete the customer because it is in use in User Master.",
                         (string)Api.Get("/api/CustomerMasterApi/DeleteCustomer?customerId=" + Q(id) + "&LoggedInUser=" + Q("1")));
            // Listing as the new user with a page of 1000 gives exactly that one customer, while
            // user 1 still lists the other.
            var seen = Api.Get("/api/CustomerMasterApi/GetCustomerMasterData?Userid=" + Q(userId) + "&editCustomerId=" + Q("0") +
                               "&PageNo=" + Q("1") + "&PageSize=" + Q("1000") + "&CustomerName=&GSTIN=&CorpCode=&ModelType=&CreatedBy=&CreateDate=&requestType=&status=&SortOrder=");
            Assert.Equal(new[] { id }, seen.Select(c => Plain(c["CustPkId"])).ToArray());
            Assert.Contains(List((string)other["CustomerName"]), c => Plain(c["CustPkId"]) == Id(other));
        }

        [Fact]
        public void GetSchemeNameList_GivesTheSchemeHeadsAndTheListShowsTheCustomersOwn()
        {
            // a scheme head through the schemes' own save job
            string name = "Cust Head " + Run;
            Api.Post("/api/SchemeHeadApi/InsertUpdateSchemeHead", new { SchemeHeadId = 0, SchemeName = name, SchemeCode = "CH" + Run,
                SchemeLimit = 100000, OfficeOrderNo = 1, Remarks = "r", Status = "2", Reviewstatus = 1, Isdelete = 0,
                CreatedBy = Api.Field("1"), HeadLimitConfigarr = new object[0] });
            // With custId 0 the call lists scheme heads, and the one just saved is picked out by
            // its name.
            var head = Api.Get("/api/CustomerMasterApi/GetSchemeNameList?custId=0").Single(h => (string)h["Schemename"] == name);

            // A customer saved with that head's id is listed with the head's name under
            // Schemename.
            var customer = NewCustomer(null, null, (int)head["SchemeHeadId"]);
            Assert.Equal(name, (string)List((string)customer["CustomerName"]).Single()["Schemename"]);
        }

        [Fact]
        public void GetLimitLedger_ListsTheLimitsOfCustomers_AndAnAccountKeepsTheCustomerFromDeletion()
        {
            var customer = NewCustomer();
            int id = int.Parse(Id(customer));
            Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1", new[] { new { CustPkId = id.ToString(), ReviewStatus = 1 } });
            // an approved account of the customer and a limit on it, through the accounts' and limits' own jobs
            // (the core banking's account row is the gateway data that the account save checks)
            string account = "8" + Run + System.Threading.Interlocked.Increment(ref serial);
            // The account number is 8 followed by Run and a serial number, so the inserted gateway
            // row is unique to this call.
            UserDb.Row("insert into finaclegam (foracid, acct_name, clr_bal_amt, ifsc_code) values (:0, :1, 1000, 'LMSB0000001')", account, "Ledger " + Run);
            string accountId = (string)Api.Post("/api/AccountMasterApi/AddEditAccount", new
            {
                AccountId = "0", AccountName = "Ledger " + Run, AccountNumber = account, AccountType = "SavingAccount", BranchName = "1",
                AccountStatus = "1", ContactPerson = "Ravi Kumar", MobileNumber = "9876543210", EmailId = "ravi@example.com",
                MIVIVOAccountType = "SNA", CurrencyCode = "INR", CustomerId = id.ToString(), userId = Api.Field("1")
            })["AccountId"];
            // The account's link to the customer is set directly in the table before the account
            // is bulk-authorized.
            UserDb.Row("update accountmaster set customerid = :0 where accountid = :1", id, int.Parse(accountId));
            Api.Get("/api/AccountMasterApi/BulkAuthorize?UserId=" + Q("1") + "&accountId=" + Q(accountId) + "&ReviewStatus=" + Q("1") + "&Status=" + Q("1"));
            // One 45000 limit on the account for the customer; the answer's first array entry
            // carries the new LIMITCONFIGMASTERID.
            var saved = Api.Post("/api/LimitMasterApi/SubmitLimitConfig", new[] { new {
                LIMITCONFIGMASTERID = 0, CustomerId = id, TransferType = "NEFT", TransferTypeDesc = "NEFT", Tenure = 1, TenureDesc = "Yearly",
                AccountNumber = account, Amount = 45000, LoginUserId = 1, ReviewStatus = 1, FinYr = 2026, OfficeOrderNo = "7",
                Remarks = "ledger " + Run, ControlSum = "0", TotalLimit = "90000", ChildAgencyLimit = "0" } })[0];
            int limitId = (int)saved["LIMITCONFIGMASTERID"];

            // The ledger holds exactly one row for that limit id, naming the customer and giving
            // the amount.
            var row = Api.Get("/api/CustomerMasterApi/GetLimitLedger").Single(l => (int)l["limitconfigmasterid"] == limitId);
            Assert.Equal((string)customer["CustomerName"], (string)row["customername"]);
            Assert.Equal(45000, (int)row["amount"]);
            // The linked account keeps the customer from being deleted, with a message naming
            // Account Master.
            Assert.Equal("You cannot delete the customer because it is in use in Account Master.",
                         (string)Api.Get("/api/CustomerMasterApi/DeleteCustomer?customerId=" + Q(id.ToString()) + "&LoggedInUser=" + Q("1")));
        }
    }
}
