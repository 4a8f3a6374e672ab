/*
 * Runs the limit endpoints over HTTP end to end and checks their effects with direct database
 * reads and writes through UserDb. Each test builds its own Agency: a customer approved through
 * bulk authorize, and an account added, moved to that customer and authorized. The static seq
 * counter is shared by every helper and makes account numbers, names and scheme codes differ
 * between tests and runs. The tests then chain calls in the order the server expects: save, list,
 * edit and review states, delete, file uploads, head-wise limits, and DP limits that are inserted
 * straight into their table.
 */
using System;
using System.Linq;
using System.Net.Http;
using LMSBankApi.DAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSBankApi.Tests
{
    /// <summary>The jobs of api/LimitMasterApi, api/DPLimitMasterApi and the agency-wise details that read the limits.</summary>
    public class LimitTests
    {
        const string Lm = "/api/LimitMasterApi/";
        const string Dp = "/api/DPLimitMasterApi/";
        const string Aw = "/api/AgencyWiseDetailsApi/";
        static readonly clsEncr Enc = new clsEncr();
        /// <summary>
        /// Seeded from the clock so that reruns against the same database get new numbers. Every
        /// Agency and scheme head takes the next value with ++seq.
        /// </summary>
        static long seq = DateTime.Now.Ticks % 100000000000L;

        /// <summary>
        /// Query strings carry user and record ids through Q, which URL-escapes whatever Api.Field
        /// makes of the plain value.
        /// </summary>
        static string F(string plain) { return Api.Field(plain); }
        static string Q(string plain) { return Uri.EscapeDataString(F(plain)); }
        /// <summary>
        /// Response fields that come back in stored form are turned back into text with
        /// Enc.DecryptStringAES before they are compared.
        /// </summary>
        static string Plain(JToken field) { return Enc.DecryptStringAES((string)field); }

        /// <summary>An approved customer with one approved account.</summary>
        class Agency
        {
            public string Name, Number;
            public int Id;

            /// <summary>
            /// Each call adds fresh rows and makes no cleanup, so every test gets an agency whose
            /// lists start empty.
            /// </summary>
            public Agency()
            {
                var customer = CustomerTests.NewCustomer();
                Name = (string)customer["CustomerName"];
                Id = int.Parse(Plain(customer["CustPkId"]));
                // The customer is authorized before its account is created and before its limits
                // are listed.
                Api.Post("/api/CustomerMasterApi/CustomerBulkAuthorize?UserId=" + Q("1") + "&AuthorizeStatus=1", new[] { new { CustPkId = Id.ToString(), ReviewStatus = 1 } });
                // The number is "7" plus seq padded to eleven digits, so seq 12345 gives
                // 700000012345. The same seq also names the account "Limit 12345".
                Number = "7" + (++seq).ToString("D11");
                // The finaclegam row for the number is written before AddEditAccount is called,
                // with a balance of 1000 and a fixed IFSC code.
                UserDb.Row("insert into finaclegam (foracid, acct_name, clr_bal_amt, ifsc_code) values (:0, :1, 1000, 'LMSB0000001')", Number, "Limit " + seq);
                string account = (string)Api.Post("/api/AccountMasterApi/AddEditAccount", new
                {
                    AccountId = "0", AccountName = "Limit " + seq, AccountNumber = Number, AccountType = "SavingAccount", BranchName = "1",
                    AccountStatus = "1", ContactPerson = "Ravi Kumar", MobileNumber = "9876543210", EmailId = "ravi@example.com",
                    MIVIVOAccountType = "SNA", CurrencyCode = "INR", CustomerId = Id.ToString(), userId = F("1")
                })["AccountId"];
                // AddEditAccount gives every account it saves the customer 3707; the agency is this customer
                UserDb.Row("update accountmaster set customerid = :0 where accountid = :1", Id, int.Parse(account));
                // The account is authorized last, after its customerid has been changed, so it is
                // approved under this agency.
                Api.Get("/api/AccountMasterApi/BulkAuthorize?UserId=" + Q("1") + "&accountId=" + Q(account) + "&ReviewStatus=" + Q("1") + "&Status=" + Q("1"));
            }

            /// <summary>
            /// Builds one SubmitLimitConfig item. An id of 0 makes a new record, and a nonzero id
            /// with a review status drives singleSubmitLimitConfig. TotalLimit is always twice the
            /// amount as a string, so 40000 gives "80000". The number parameter replaces the
            /// agency's own account, which is how the tests offer a foreign one.
            /// </summary>
            public object Limit(int amount, int year = 2026, int id = 0, int review = 1, string number = null)
            {
                return new
                {
                    LIMITCONFIGMASTERID = id, CustomerId = Id, TransferType = "NEFT", TransferTypeDesc = "NEFT", Tenure = 1, TenureDesc = "Yearly",
                    AccountNumber = number ?? Number, Amount = amount, LoginUserId = 1, ReviewStatus = review, FinYr = year,
                    OfficeOrderNo = "77", Remarks = "limit " + seq, ControlSum = "0", TotalLimit = (amount * 2).ToString(), ChildAgencyLimit = "0"
                };
            }

            /// <summary>
            /// SubmitLimitConfig takes and returns an array. Only one item is sent, and its result
            /// is element 0.
            /// </summary>
            public JToken Save(int amount, int year = 2026) { return Api.Post(Lm + "SubmitLimitConfig", new[] { Limit(amount, year) })[0]; }

            /// <summary>
            /// Only the first page of ten is read, which is enough for the few limits each test
            /// makes.
            /// </summary>
            public JToken List() { return Api.Post(Lm + "getLimitConfig", new { CustomerId = Id, pageNo = "1", pageSize = "10" }); }
        }

        [Fact]
        public void Limit_SaveListExportSearchAndAccounts()
        {
            var a = new Agency();
            // With no year given, the limit is for financial year 2026.
            var saved = a.Save(40000);
            Assert.False((bool)saved["iserror"]);
            Assert.Equal("Action Successful", (string)saved["sucessmessage"]);
            int id = (int)saved["LIMITCONFIGMASTERID"];

            // Single also proves the new agency has exactly this one limit.
            var row = a.List().Single();
            Assert.Equal(id, (int)row["LIMITCONFIGMASTERID"]);
            Assert.Equal(1, (int)row["totalCount"]);
            Assert.Equal(a.Name, Plain(row["CustomerName"]));
            // The account number comes back wrapped twice. Plain removes the outer layer and
            // Enc.Decrypt the inner one.
            Assert.Equal(a.Number, Enc.Decrypt(Plain(row["AccountNumber"])));
            Assert.Equal("Limit " + seq, Enc.Decrypt(Plain(row["AccountName"])));
            Assert.Equal(40000, (int)row["Amount"]);
            Assert.Equal("80000", (string)row["TotalLimit"]);
            Assert.Equal(1, (int)row["ReviewStatus"]);

            Assert.Equal(id, (int)Api.Get(Lm + "getLimitConfigExport?custId=" + Q(a.Id.ToString())).Single()["LIMITCONFIGMASTERID"]);

            // The Amount filter is left as {0} so the same query can be run with a matching amount
            // and with one that matches nothing.
            string search = Lm + "fngetlimitdata?Userid=" + Q("1") + "&PageNo=1&PageSize=10&TransferType=NEFT&Tenure=0&FinYr=2026&AccountNumber=" + a.Number
                            + "&Amount={0}&OfficeOrderNo=77&CustId=" + a.Id;
            var found = Api.Get(string.Format(search, 40000)).Single();
            Assert.Equal(id, (int)found["LIMITCONFIGMASTERID"]);
            Assert.Equal(1, (int)found["CustomerListCount"]);
            // An amount of 1 matches no limit, which shows that the Amount filter is applied.
            Assert.Empty(Api.Get(string.Format(search, 1)));

            // The account list returns AcNo in encrypted form and CustomerName as plain text.
            var account = Api.Post(Lm + "GetAcccountList", new { userid = F("1"), CustomerId = a.Id }).Single();
            Assert.Equal(a.Number, Enc.Decrypt((string)account["AcNo"]));
            Assert.Equal(a.Name, (string)account["CustomerName"]);
        }

        [Fact]
        public void Limit_SaveRefusesADuplicateYearAndAnAccountOfAnotherCustomer()
        {
            var a = new Agency();
            var b = new Agency();
            // The first save for the account in 2026 succeeds. The second in the same year is
            // refused, and a save for 2027 is accepted.
            Assert.False((bool)a.Save(1000)["iserror"]);
            var again = a.Save(2000);
            Assert.True((bool)again["iserror"]);
            Assert.Equal("Limit already exists for this account and financial year", (string)again["errormessage"]);
            Assert.False((bool)a.Save(2000, 2027)["iserror"]);

            // The request names agency a as the customer but b's account number.
            var foreign = Api.Post(Lm + "SubmitLimitConfig", new[] { a.Limit(500, 2026, 0, 1, b.Number) })[0];
            Assert.True((bool)foreign["iserror"]);
            Assert.Equal("Account number does not belong to the customer", (string)foreign["errormessage"]);
            // Two limits remain: 1000 for 2026 and 2000 for 2027. The refused duplicate and the
            // foreign account saved nothing.
            Assert.Equal(2, a.List().Count());
        }

        [Fact]
        public void Limit_EditKeepsTheOldLimitRejectRestoresItDeleteNeedsTheChecker()
        {
            var a = new Agency();
            int id = (int)a.Save(10000)["LIMITCONFIGMASTERID"];
            // Review status 2 is only stored here, and the amount is left at 10000.
            Api.Post(Lm + "singleSubmitLimitConfig", a.Limit(10000, 2026, id, 2));
            Assert.Equal(2, (int)a.List().Single()["ReviewStatus"]);

            // Status 4 with 15000 stores the new amount and reports the previous one.
            // CalculatedAmount is the difference: 15000 - 10000 = 5000.
            var edited = Api.Post(Lm + "singleSubmitLimitConfig", a.Limit(15000, 2026, id, 4));
            Assert.Equal(10000, (int)edited["oldLimit"]);
            Assert.Equal(5000, (int)edited["CalculatedAmount"]);
            var row = a.List().Single();
            Assert.Equal(15000, (int)row["Amount"]);
            Assert.Equal(4, (int)row["ReviewStatus"]);

            // Status 6 puts the amount back to 10000, the value from before the edit, even though
            // 15000 is sent.
            Api.Post(Lm + "singleSubmitLimitConfig", a.Limit(15000, 2026, id, 6));
            row = a.List().Single();
            Assert.Equal(10000, (int)row["Amount"]);
            Assert.Equal(6, (int)row["ReviewStatus"]);

            // A delete with status 7 only marks the row and leaves it listed. A second delete with
            // status 8 removes it from the list.
            Assert.Equal("Limit information has been sent to checker for review",
                         (string)Api.Post(Lm + "DeleteLimitConfig", new { LIMITCONFIGMASTERID = id, LoginUserId = 1, ReviewStatus = 7 }));
            Assert.Equal(7, (int)a.List().Single()["ReviewStatus"]);
            Api.Post(Lm + "DeleteLimitConfig", new { LIMITCONFIGMASTERID = id, LoginUserId = 1, ReviewStatus = 8 });
            Assert.Empty(a.List());
        }

        [Fact]
        public void OfficeOrder_UploadedLetterIsRecordedOnTheLimit()
        {
            var a = new Agency();
            int id = (int)a.Save(3000)["LIMITCONFIGMASTERID"];
            var form = new MultipartFormDataContent();
            // Four bytes are given a .pdf file name. The name includes seq so that runs do not
            // overwrite each other's files.
            form.Add(new ByteArrayContent(new byte[] { 37, 80, 68, 70 }), "file", "order" + seq + ".pdf");
            // The upload goes through Api.Send with the admin token because the body is multipart.
            // The JSON string in the reply is the name the server stored the file under.
            string file = (string)JToken.Parse(Api.Send(HttpMethod.Post, Lm + "PostOfficeOrderFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result);
            Assert.StartsWith("order" + seq + "_", file);

            // The returned name is attached to limit id, and the limit then holds both the file
            // name and the folder path.
            Assert.Equal("File uploaded sucessfully.", (string)Api.Get(Lm + "UpdateFolderPathInLimitConfig?limitconfigid=" + id + "&filename=" + Uri.EscapeDataString(file)));
            var row = a.List().Single();
            // The expected name is built from the prefix, an underscore, the second
            // underscore-separated piece of the returned name, and ".pdf".
            Assert.Equal("order" + seq + "_" + file.Split('_')[1] + ".pdf", Plain(row["OfficeOrderFileName"]));
            Assert.EndsWith(file, (string)row["folderpath"]);
        }

        static JToken Heads(int headId) { return Api.Get("/api/SchemeHeadApi/GetHeadComp?SchemeHeadID=" + Q(headId.ToString()) + "&sortOrder=" + Q("asc")); }

        /// <summary>
        /// Creates a scheme head with a limit of 500000 and two sub-heads, then reads its id back
        /// by searching for its unique name. Single fails if the name matches none or more than
        /// one.
        /// </summary>
        static int NewSchemeHead()
        {
            string name = "Limit head " + (++seq);
            Api.Post("/api/SchemeHeadApi/InsertUpdateSchemeHead", new
            {
                SchemeHeadId = 0, SchemeName = name, SchemeCode = "LH" + seq, SchemeLimit = 500000, OfficeOrderNo = 1, Remarks = "", Status = "2",
                Reviewstatus = 1, Isdelete = 0, CreatedBy = F("1"),
                HeadLimitConfigarr = new[] { new { SchemeSubHead = "Civil Works", Status = "N" }, new { SchemeSubHead = "Salaries", Status = "N" } }
            });
            return (int)Api.Get("/api/SchemeHeadApi/GetSchemeHeadData?id=" + Q("1") + "&SchemeHeadId=0&PageNo=1&PageSize=10&SchemeName=" + Uri.EscapeDataString(name)
                                + "&SchemeCode=&SchemeLimit=&Status=&CreatedDate=&CreatedBy=&RequestType=&sortOrder=&flag=").Single()["SchemeHeadId"];
        }

        [Fact]
        public void HeadLimits_SaveListDeleteAndTheAgencyWiseDetailsThatUseThem()
        {
            var a = new Agency();
            // The 2026 limit gets the head components. The 2027 limit keeps none and appears later
            // in the report.
            int limit = (int)a.Save(90000)["LIMITCONFIGMASTERID"];
            int other = (int)a.Save(5000, 2027)["LIMITCONFIGMASTERID"];
            int head = NewSchemeHead();
            var comps = Api.Get(Lm + "GetLimitHeadComponentList?param=" + head);
            // The components are listed in the order the sub-heads were given when the head was
            // created.
            Assert.Equal(new[] { "Civil Works", "Salaries" }, comps.Select(c => (string)c["HeadComponent"]).ToArray());

            // Each component gets 30000 against the 2026 limit, with one item per component and
            // all of them in one request.
            var saved = Api.Post(Lm + "SubmitHeadLimitConfig", comps.Select(c => new
            {
                HeadWiseLimitConfiguratonId = 0, LimitConfigMasterIdforHead = limit, LimitHeadComponentId = (int)c["LimitHeadComponentId"],
                SchemeHeadId = head, HeadComponent = (string)c["HeadComponent"], HeadWiseLimitAmount = "30000", CreatedBy = "1", ReviewStatus = 1
            }).ToArray());
            Assert.All(saved, s => Assert.Equal("Action Executed Sucessfully.", (string)s["msg"]));
            var heads = Api.Post(Lm + "GetHeadLimitConfig", new { LimitConfigMasterIdforHead = limit });
            Assert.Equal(new[] { "Civil Works", "Salaries" }, heads.Select(h => (string)h["HeadComponent"]).ToArray());
            Assert.Equal(head, (int)heads[0]["SchemeHeadId"]);
            Assert.Equal(30000m, (decimal)heads[0]["HeadWiseLimitAmount"]);

            // the agency-wise details: the components given to the agency, what is used of them
            Assert.Equal(new[] { "Civil Works", "Salaries" }, Api.Get(Aw + "GetHeadComponentList?Cname=" + Uri.EscapeDataString(a.Name) + "&UserId=" + Q("1"))
                                                               .Select(c => (string)c["HEADCOMPONENT"]).ToArray());
            // The account number is read as stored in limitconfigmaster, because the agency-wise
            // queries are sent that value rather than the plain number.
            string stored = (string)UserDb.Scalar("select accountnumber from limitconfigmaster where limitconfigmasterid = :0", limit);
            string details = Aw + "GetAllAgencyWiseDetails?AgencyName=" + Uri.EscapeDataString(a.Name) + "&AccountNumber=" + Q(stored) + "&HeadComponent=Salaries&UserId=" + Q("1");
            var salaries = Api.Get(details).Single();
            Assert.Equal(limit.ToString(), Plain(salaries["LIMITCONFIGMASTERID"]));
            Assert.Equal(90000, (int)salaries["AMOUNT"]);
            // Before anything is used, BALANCE equals the component's 30000 and AMOUNT is the
            // whole 90000 limit.
            Assert.Equal(30000, (int)salaries["BALANCE"]);
            // The limit id is sent exactly as it came in the response, only URL-escaped, together
            // with that component's configuration id.
            Assert.Equal("Utilized Amount has been updated.", (string)Api.Get(Aw + "UpdateUtilizedAmount?limitId=" + Uri.EscapeDataString((string)salaries["LIMITCONFIGMASTERID"])
                                                                             + "&UTAmount=12500&HEADWISELIMITCONFIGURATIONID=" + (string)salaries["HEADWISELIMITCONFIGURATIONID"]));
            salaries = Api.Get(details).Single();
            Assert.Equal(12500, (int)salaries["UtilizedAmount"]);
            // The balance after use is 30000 - 12500 = 17500.
            Assert.Equal(17500, (int)salaries["BALANCE"]);
            // Two rows match the agency's name, which is the number of its limits.
            Assert.Equal(2, Api.Get(Aw + "fnGetAllList").Count(r => (string)r["CUSTOMERNAME"] == a.Name));
            var report = Api.Get(Aw + "fnGetReport?AgencyName=" + Uri.EscapeDataString(a.Name) + "&AccountNumber=" + Q(stored) + "&HeadComponent=&UserId=" + Q("1"));
            // With HeadComponent empty the report has three rows, and one of them is the 2027
            // limit with a COMPONENTAMOUNT of 0.
            Assert.Equal(3, report.Count());
            Assert.Contains(report, r => Plain(r["LIMITCONFIGMASTERID"]) == other.ToString() && (int)r["COMPONENTAMOUNT"] == 0);

            // Deleting a head limit works in two steps, like the limit itself. Status 7 marks the
            // first component and status 8 removes it, so only Salaries is left.
            Assert.Equal("Action Executed Sucessfully.", (string)Api.Post(Lm + "DeleteHeadLimit", new { HeadWiseLimitConfiguratonId = (int)heads[0]["HeadWiseLimitConfiguratonId"], ReviewStatus = 7 }));
            Assert.Equal(7, (int)Api.Post(Lm + "GetHeadLimitConfig", new { LimitConfigMasterIdforHead = limit })[0]["ReviewStatus"]);
            Api.Post(Lm + "DeleteHeadLimit", new { HeadWiseLimitConfiguratonId = (int)heads[0]["HeadWiseLimitConfiguratonId"], ReviewStatus = 8 });
            Assert.Equal(new[] { "Salaries" }, Api.Post(Lm + "GetHeadLimitConfig", new { LimitConfigMasterIdforHead = limit }).Select(h => (string)h["HeadComponent"]).ToArray());
        }

        [Fact]
        public void Upload_RecordsTheImportRefusesBadRowsAndStoresGoodOnes()
        {
            var a = new Agency();
            var form = new MultipartFormDataContent();
            // Four bytes are given an .xlsx name. The rows that are imported are sent later as
            // JSON, not read from this file.
            form.Add(new ByteArrayContent(new byte[] { 80, 75, 3, 4 }), "file", "limits" + seq + ".xlsx");
            string file = (string)JToken.Parse(Api.Send(HttpMethod.Post, Lm + "PostFile", Api.AdminToken, form).Content.ReadAsStringAsync().Result);
            // The import list can hold earlier imports, so the record is picked by the returned
            // file name. Its ImportId ties the following uploads to it.
            var import = Api.Get(Lm + "GetAndInsertImportFileData?userId=" + Q("1") + "&fileName=" + Q(file)).First(i => (string)i["FileName"] == file);
            Assert.Equal("Uploaded", (string)import["Status"]);

            Func<string, string, string, object> row = (frequency, total, year) => new
            {
                CustomerName = a.Name, Frequency = frequency, FinancialYear = year, AccountNumber = a.Number, ControlSum = "0",
                TotalLimit = total, Amount = 25000, ChildAgencyLimit = "0", Renark = "uploaded"
            };
            // headerColumns names the sheet columns the server checks. The row objects' own
            // property names are different.
            string upload = Lm + "UploadLimitFromService?headerColumns=CustomerName,Frequency,FinancialYear,AccountNumber,ControlSum,TotalLimit,ExpenditureLimit,"
                            + "AllocationForChildAgencyLimit,Remarks&UserId=1&FileName=limits.xlsx&importId=" + (int)import["ImportId"];
            string summary = Api.Post(upload, new[] { row("Monthly", "50000", "2026"), row("", "50000", "2026") })["m_StringValue"].ToString();
            // A summary starts with Red when no row was imported and with Green when all were.
            Assert.StartsWith("Red,<br/> Records 0/2 imported", summary);
            // Errors are numbered by sheet row, and the first data row is row 2. Here "Monthly"
            // fails in row 2 and the empty frequency fails in row 3.
            Assert.Contains("2 Frequency should be Yearly or Daily.", summary);
            Assert.Contains("3 Frequency is required . ", summary);
            // Both rows failed, so nothing was stored.
            Assert.Empty(a.List());

            summary = Api.Post(upload, new[] { row("Yearly", "50000", "2026") })["m_StringValue"].ToString();
            Assert.StartsWith("Green,<br/> Records 1/1 imported", summary);
            var limit = a.List().Single();
            Assert.Equal(25000, (int)limit["Amount"]);
            Assert.Equal("50000", (string)limit["TotalLimit"]);
            Assert.Equal("Yearly", (string)limit["TenureDesc"]);
            // Uploading the same year and account a second time hits the duplicate check used by
            // SubmitLimitConfig.
            Assert.Contains("Limit already exists", Api.Post(upload, new[] { row("Yearly", "50000", "2026") })["m_StringValue"].ToString());

            // a customer of a scheme head: its agencies' total limits of a year stay within the head's limit
            UserDb.Row("update customermaster set schemeheadid = :0 where custpkid = :1", NewSchemeHead(), a.Id);
            // The scheme head from NewSchemeHead has a limit of 500000. A total of 500001 is
            // refused and exactly 500000 is accepted, so the bound is inclusive.
            Assert.Contains("2 Total Limit exceeds the scheme limit 500000", Api.Post(upload, new[] { row("Yearly", "500001", "2027") })["m_StringValue"].ToString());
            Assert.StartsWith("Green", Api.Post(upload, new[] { row("Yearly", "500000", "2027") })["m_StringValue"].ToString());

            // Replacing one header name with a column that is not in the table makes the whole
            // upload fail, and the summary names that column.
            string bad = Api.Post(upload.Replace("ControlSum,", "Colour,"), new[] { row("Yearly", "50000", "2026") })["m_StringValue"].ToString();
            Assert.Contains("Colour", bad);
            Assert.Contains("does not belong to the table", bad);
        }

        // ---- DP limits: no job makes them (they come from the bank's side), so the test inserts them.

        const string DpAccount = "1508104000031976";

        /// <summary>
        /// Inserts a DP limit with ulbid 0 and created by user 1, with the fixed account number
        /// encrypted, and returns the new id.
        /// </summary>
        static int NewDp(decimal amount)
        {
            return Convert.ToInt32(UserDb.Scalar("insert into dplimitmaster (ulbid, accountnumber, unutilisedlimit, createdby) values (0, :0, :1, 1) returning id",
                                                 Enc.Encrypt(DpAccount), amount));
        }

        [Fact]
        public void DpLimit_ListReportAndUpdateSetsTheOdLimitAtTheBankOnlyWhenItIsTooLow()
        {
            // The high amount comes from the clock's seconds modulo 1e9 plus 1000000, so it is at
            // least 1000000 and changes between runs. The low amount is 1000.
            int low = NewDp(1000), high = NewDp(DateTime.Now.Ticks / 10000000 % 1000000000 + 1000000);
            try
            {
                // The list is filtered by creation date. Today's date includes the new rows, and
                // 2001-01-01 leaves them out.
                var list = Api.Get(Dp + "GetDPLimitMasterList?createdDate=" + DateTime.Now.ToString("yyyy-MM-dd"));
                var row = list.Single(r => (string)r["Id"] == high.ToString());
                Assert.Equal(DpAccount, (string)row["AccountID"]);
                Assert.Equal("Pending", (string)row["Status"]);
                // FirstName is the creator's name, read from usermaster in encrypted form and
                // compared after decrypting it.
                Assert.Equal(Enc.Decrypt((string)UserDb.Scalar("select firstname from usermaster where userid = 1")), (string)row["FirstName"]);
                Assert.DoesNotContain(Api.Get(Dp + "GetDPLimitMasterList?createdDate=2001-01-01"), r => (string)r["Id"] == high.ToString());

                // high was inserted after low and is the one row on page 1 when the page size is
                // 1. TotalRecords counts the whole table, not just the page.
                var page = Api.Get(Dp + "GetDPLimitReportList?fromDate=undefined&ToDate=undefined&PageSize=1&PageNo=1");
                Assert.Equal(high.ToString(), (string)page.Single()["Id"]);
                Assert.Equal(UserDb.Scalar("select count(*) from dplimitmaster").ToString(), (string)page[0]["TotalRecords"]);

                // Only high is updated. Afterwards its row records the request body, a reference
                // number and who reinitiated it.
                Assert.True((bool)Api.Post(Dp + "UpdateDPLimit", new { Id = high.ToString(), UserId = F("1"), Acc = DpAccount }));
                var done = UserDb.Row("select status, refnum, requestbody, reinitiatedby from dplimitmaster where id = :0", high);
                Assert.Equal("Success", (string)done["status"]);
                // The reference is "DP" plus the id padded to ten digits, so id 42 gives
                // DP0000000042.
                Assert.Equal("DP" + high.ToString("D10"), (string)done["refnum"]);
                Assert.Contains(DpAccount, (string)done["requestbody"]);
                Assert.Equal(1, Convert.ToInt32(done["reinitiatedby"]));
                // the bank's OD limit is already above this one: no call, it stays pending
                Assert.Equal("Pending", (string)UserDb.Scalar("select status from dplimitmaster where id = :0", low));
                Assert.Null(UserDb.Scalar("select requestbody from dplimitmaster where id = :0", low));
            }
            finally
            {
                // Both rows are removed even if an assertion fails, because later runs count the
                // whole table and list rows by date.
                UserDb.Row("delete from dplimitmaster where id in (:0, :1)", low, high);
            }
        }
    }
}
