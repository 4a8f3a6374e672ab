// Stand-in for the bank's outside services, which cannot be had here: its API gateway (the
// setting baseURL: OAuth token, account 360 view, IFSC inquiry, SMS, fund transfer, NEFT/RTGS,
// transaction and NEFT status inquiries, OD limit maintenance, the Funds/... and Account/... calls),
// its encryption service (encryptionAPIURL), MIVIVO/PFMS (mivivoApiURL) and the limits API
// (LimitApiURL). One HttpListener on 127.0.0.1 answers every path the code sends there, in the
// shapes its callers build and parse. Answers are computed from the request and a small state:
// the accounts, balances, OD limits and IFSC directory of bank.json; transfers, which move the
// amount and are kept with their reference, UTR and status in <state>/state.json; each SMS is
// appended to <state>/sms-outbox.txt.
// Usage: mono BankGateway.exe <bank.json> <state folder> [prefix, default http://127.0.0.1:8090/]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BankGateway
{
    public class Account
    {
        public string AccountId, Name, Ifsc, Mobile, Status;
        public decimal Balance, OdLimit;
        public int LimitNo;
    }

    public class Transfer
    {
        public string Kind, Reference, TxnRefNo, Utr, TranId, From, To, Ifsc, BenName, Status, Reason, Time;
        public decimal Amount;
    }

    public class Bank
    {
        public string ClientId, ClientSecret, MivivoUser, MivivoPassword, CryptoKey, BankIfscPrefix;
        public List<Account> Accounts = new List<Account>();
        public List<JObject> Ifsc = new List<JObject>();
        public JArray Lgd = new JArray();
    }

    public class State
    {
        public List<Account> Accounts = new List<Account>();
        public List<Transfer> Transfers = new List<Transfer>();
        public int Seq;
    }

    /// <summary>A refusal: the bank's error code and reply text.</summary>
    public class Refusal : Exception
    {
        public readonly string Code;
        public Refusal(string code, string text) : base(text) { Code = code; }
    }

    public class Program
    {
        static Bank bank;
        static State state;
        static string stateDir;
        static readonly HashSet<string> tokens = new HashSet<string>();

        public static void Main(string[] args)
        {
            bank = JsonConvert.DeserializeObject<Bank>(File.ReadAllText(args[0]));
            stateDir = args[1];
            Directory.CreateDirectory(stateDir);
            string prefix = args.Length > 2 ? args[2] : "http://127.0.0.1:8090/";
            LoadState();
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("BankGateway listening on " + prefix);
            while (true)
            {
                var context = listener.GetContext();
                try { Handle(context); }
                catch (Exception ex) { Console.WriteLine(ex); Reply(context, 500, "text/plain", ex.Message); }
            }
        }

        // ---- state ----------------------------------------------------------------------------

        static void LoadState()
        {
            string file = Path.Combine(stateDir, "state.json");
            var saved = File.Exists(file) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(file)) : new State();
            state = new State { Transfers = saved.Transfers, Seq = saved.Seq };
            foreach (var a in bank.Accounts)
            {
                var kept = saved.Accounts.FirstOrDefault(s => s.AccountId == a.AccountId);
                if (kept != null) { a.Balance = kept.Balance; a.OdLimit = kept.OdLimit; a.LimitNo = kept.LimitNo; }
                state.Accounts.Add(a);
            }
            foreach (var kept in saved.Accounts.Where(s => bank.Accounts.All(a => a.AccountId != s.AccountId)))
                state.Accounts.Add(kept);
        }

        static void SaveState()
        {
            File.WriteAllText(Path.Combine(stateDir, "state.json"), JsonConvert.SerializeObject(state, Formatting.Indented));
        }

        static string Next(string prefix)
        {
            state.Seq++;
            return prefix + DateTime.Now.ToString("yyMMdd") + state.Seq.ToString("D6");
        }

        static Account Find(string accountId)
        {
            accountId = (accountId ?? "").Trim();
            return state.Accounts.FirstOrDefault(a => a.AccountId == accountId);
        }

        static JObject FindIfsc(string code)
        {
            code = (code ?? "").Trim();
            return bank.Ifsc.FirstOrDefault(i => string.Equals((string)i["IFSCCode"], code, StringComparison.OrdinalIgnoreCase));
        }

        static bool OwnBank(string ifsc)
        {
            return (ifsc ?? "").StartsWith(bank.BankIfscPrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Checks that the account can pay the amount (balance plus OD limit).</summary>
        static Account Debitable(string accountId, decimal amount)
        {
            var from = Find(accountId);
            if (from == null) throw new Refusal("1001", "Debit account " + accountId + " does not exist");
            if (from.Status != null && from.Status != "ACTIVE") throw new Refusal("1002", "Debit account " + accountId + " is " + from.Status.ToLower());
            if (amount <= 0) throw new Refusal("1003", "Invalid amount");
            if (from.Balance + from.OdLimit < amount) throw new Refusal("1004", "Insufficient balance in account " + accountId);
            return from;
        }

        static Transfer Keep(string kind, string reference, string from, string to, string ifsc, string benName, decimal amount, string status, string reason)
        {
            var t = new Transfer
            {
                Kind = kind, Reference = reference, TxnRefNo = Next(kind.Substring(0, 1)), TranId = Next("S"), From = from, To = to,
                Ifsc = ifsc, BenName = benName, Amount = amount, Status = status, Reason = reason, Time = DateTime.Now.ToString("s")
            };
            t.Utr = status == "SUCCESSFUL" ? Next("LMSB") : null;
            state.Transfers.Add(t);
            SaveState();
            return t;
        }

        /// <summary>
        /// Moves the amount within the bank, or out of it to another bank's IFSC (the credit then
        /// leaves the bank). Kept as SUCCESSFUL, or as FAILED with the reason, and the refusal
        /// is thrown on.
        /// </summary>
        static Transfer Move(string kind, string reference, string fromId, string toId, string ifsc, string benName, decimal amount)
        {
            try
            {
                // A repeat of a posted transfer is refused; another transfer under the same reference
                // (a charge's GST) is posted.
                if (!string.IsNullOrEmpty(reference) && state.Transfers.Any(t => t.Reference == reference && t.Status == "SUCCESSFUL"
                                                                             && t.From == fromId && t.To == toId && t.Amount == amount))
                    throw new Refusal("1010", "Duplicate reference " + reference);
                bool inside = string.IsNullOrEmpty(ifsc) || OwnBank(ifsc);
                if (!string.IsNullOrEmpty(ifsc) && FindIfsc(ifsc) == null) throw new Refusal("1005", "Invalid IFSC " + ifsc);
                var from = Debitable(fromId, amount);
                var to = Find(toId);
                if (inside && to == null) throw new Refusal("1006", "Credit account " + toId + " does not exist");
                if (to != null && to.Status != null && to.Status != "ACTIVE") throw new Refusal("1007", "Credit account " + toId + " is " + to.Status.ToLower());
                if (to == from) throw new Refusal("1008", "Debit and credit account are the same");
                from.Balance -= amount;
                if (inside) to.Balance += amount;
                return Keep(kind, reference, fromId, toId, ifsc, benName, amount, "SUCCESSFUL", null);
            }
            catch (Refusal r)
            {
                Keep(kind, reference, fromId, toId, ifsc, benName, amount, "FAILED", r.Message);
                throw;
            }
        }

        // ---- crypto: the encryption service ----------------------------------------------------

        static byte[] Key() { using (var sha = SHA256.Create()) return sha.ComputeHash(Encoding.UTF8.GetBytes(bank.CryptoKey)); }

        static string Encrypt(string plain)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                aes.GenerateIV();
                var data = Encoding.UTF8.GetBytes(plain);
                var cipher = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }

        static string Decrypt(string text)
        {
            var all = Convert.FromBase64String(text.Trim().Trim('"'));
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                aes.IV = all.Take(16).ToArray();
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16));
            }
        }

        // ---- HTTP -----------------------------------------------------------------------------

        static void Reply(HttpListenerContext c, int status, string type, string body)
        {
            try
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                c.Response.StatusCode = status;
                c.Response.ContentType = type;
                c.Response.ContentLength64 = bytes.Length;
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.OutputStream.Close();
            }
            catch (Exception) { }
        }

        static void Json(HttpListenerContext c, object value) { Reply(c, 200, "application/json", JsonConvert.SerializeObject(value)); }

        /// <summary>An encrypted gateway answer: the cipher text as a JSON string.</summary>
        static void Sealed(HttpListenerContext c, object value) { Json(c, Encrypt(value is string ? (string)value : JsonConvert.SerializeObject(value))); }

        /// <summary>The gateway's bad-request body: the errors ride as JSON text in "message".</summary>
        static void Refused(HttpListenerContext c, string code, object errorData)
        {
            var errors = new { Errors = new[] { new { ErrorCode = code, ErrorMessage = new { Data = errorData } } } };
            Sealed(c, new { statusCode = 400, message = JsonConvert.SerializeObject(errors) });
        }

        static object ReplyStatus(string code, string text, string reference)
        {
            return new
            {
                IsOverriden = "false", ReplyCode = code, SpReturnValue = code, ReplyText = text, Memo = (string)null,
                ExternalReferenceNo = reference, IsServiceChargeApplied = "false", ErrorCode = code,
                ExtendedReply = new { Messages = new object[0] }, FCYHangeHandlingApplied = false
            };
        }

        static void Handle(HttpListenerContext c)
        {
            string path = c.Request.Url.AbsolutePath;
            while (path.Contains("//")) path = path.Replace("//", "/");
            path = path.TrimEnd('/').ToLowerInvariant();
            string body;
            using (var reader = new StreamReader(c.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            Console.WriteLine(DateTime.Now.ToString("s") + " " + c.Request.HttpMethod + " " + path);

            if (path == "/crypto/encryption") { Json(c, Encrypt((string)JObject.Parse(body)["body"] ?? "")); return; }
            if (path == "/crypto/decryption") { Json(c, Decrypt((string)JObject.Parse(body)["body"] ?? "")); return; }
            if (path.StartsWith("/mivivo/")) { Mivivo(c, path.Substring(7), body); return; }
            if (path == "/limits/limitapi/api/getlimit/getlimitutilizationpost") { Limits(c); return; }
            if (!path.StartsWith("/gateway/")) { Reply(c, 404, "text/plain", "No such service: " + path); return; }
            path = path.Substring(8);

            if (path == "/oauth/oauth20/generateaccesstoken") { Token(c, body); return; }
            string auth = c.Request.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || !tokens.Contains(auth.Substring(7).Trim()))
            {
                Reply(c, 401, "application/json", "{\"message\":\"invalid or missing access token\"}");
                return;
            }
            string plain;
            try { plain = Decrypt(body); }
            catch (Exception) { Reply(c, 400, "application/json", "{\"message\":\"request body is not encrypted with the gateway key\"}"); return; }
            var request = JToken.Parse(plain);

            switch (path)
            {
                case "/prov/v1/query/fcaccount360view": Account360(c, (JObject)request); return;
                case "/prov/v1/query/fcifscinquiry": IfscInquiry(c, (JObject)request); return;
                case "/prov/v1/transaction/sms": Sms(c, (JObject)request); return;
                case "/prov/v1/transaction/fcfundtransfer": FundTransfer(c, (JObject)request); return;
                case "/prov/v1/query/fctransactioninq": TransactionInquiry(c, (JObject)request); return;
                case "/prov/v1/transaction/neftrtgs": NeftRtgs(c, (JObject)request); return;
                case "/neft/status": NeftStatus(c, (JObject)request); return;
                case "/prov/v1/query/fcodlimitmaintenance": OdLimit(c, (JObject)request); return;
                case "/account/validateifscstatus": ValidateIfscStatus(c, (JArray)request); return;
                case "/funds/internalfundtransfer": Json(c, ((JArray)request).Select(i => InternalFundTransfer((JObject)i)).ToList()); return;
                case "/funds/internalfundtransferttum": Json(c, Ttum(request)); return;
                case "/funds/impsgenmmid": Json(c, ((JArray)request).Select(i => Imps((JObject)i, "MMID")).ToList()); return;
                case "/funds/impsp2ptransfer": Json(c, ((JArray)request).Select(i => Imps((JObject)i, "P2P")).ToList()); return;
                case "/funds/impsp2atransfer": Json(c, ((JArray)request).Select(i => Imps((JObject)i, "P2A")).ToList()); return;
                case "/funds/impsposting": Json(c, ((JArray)request).Select(i => Imps((JObject)i, "POST")).ToList()); return;
                case "/funds/rtgsfundtransfer":
                case "/funds/rtgsmessageposting": Json(c, ((JArray)request).Select(i => Interbank((JObject)i, "RTGS")).ToList()); return;
                case "/funds/neftfundtransfer":
                case "/funds/neftmessageposting": Json(c, ((JArray)request).Select(i => Interbank((JObject)i, "NEFT")).ToList()); return;
            }
            Reply(c, 404, "application/json", "{\"message\":\"no such gateway service\"}");
        }

        // ---- gateway services -------------------------------------------------------------------

        static void Token(HttpListenerContext c, string body)
        {
            var form = body.Split('&').Where(p => p.Contains("=")).ToDictionary(
                p => Uri.UnescapeDataString(p.Substring(0, p.IndexOf('=')).Replace('+', ' ')),
                p => Uri.UnescapeDataString(p.Substring(p.IndexOf('=') + 1).Replace('+', ' ')));
            string v;
            if (!form.TryGetValue("grant_type", out v) || v != "client_credentials"
                || !form.TryGetValue("client_id", out v) || v != bank.ClientId
                || !form.TryGetValue("client_secret", out v) || v != bank.ClientSecret)
            {
                Reply(c, 401, "application/json", "{\"error\":\"invalid_client\"}");
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            // The token is kept only in memory and is never removed, so it stays valid until the
            // process stops even though the reply gives an expires_in of 3600 seconds; a standard
            // OAuth 2.0 token server stops accepting a token once that lifetime has passed.
            tokens.Add(token);
            Json(c, new { access_token = token, token_type = "bearer", expires_in = "3600" });
        }

        static void Account360(HttpListenerContext c, JObject r)
        {
            string id = (string)r.SelectToken("Data.AccountId");
            string reference = (string)r.SelectToken("Data.SessionContext.ExternalReferenceNo");
            var a = Find(id);
            if (a == null)
            {
                Sealed(c, new { Data = new { TransactionStatus = ReplyStatus("1001", "Account " + id + " does not exist", reference), AccountDetails = new object[0] } });
                return;
            }
            var ifsc = FindIfsc(a.Ifsc);
            var detail = new
            {
                ModuleCode = "C", ProductName = "Current Account", AccountId = a.AccountId, CurrencyCode = 1, CurrencyShortName = "INR",
                CustomerRelationship = "SOW", BalanceBook = a.Balance, AvailableBalance = a.Balance + a.OdLimit, OriginalBalance = a.Balance,
                lcyAmount = a.Balance, AcyAmount = a.Balance, TotalAcyAmount = a.Balance, TotalLcyAmount = a.Balance, TotalBalBook = a.Balance,
                CurrentStatus = a.Status ?? "ACTIVE", CurrentStatusDescription = a.Status ?? "ACTIVE",
                BranchName = ifsc == null ? "" : (string)ifsc["BranchName"], BranchCode = ifsc == null ? "" : (string)ifsc["BankCode"],
                OdLimit = a.OdLimit, AuthorizedOdLimit = a.OdLimit, AmtHold = 0, AmtLien = "0", ProdCode = 1
            };
            var customer = new { CustomerId = "C" + a.AccountId, FullName = a.Name, ShortName = a.Name, MobileNumber = a.Mobile, HomeBranch = a.Ifsc };
            Sealed(c, new { Data = new { TransactionStatus = ReplyStatus("0", "Success", reference), AccountDetails = new[] { detail }, CustomerMemo = new object[0], CustomerInfo = customer } });
        }

        static void IfscInquiry(HttpListenerContext c, JObject r)
        {
            string code = (string)r.SelectToken("Data.TxnDet.IFSCCode");
            string network = (string)r.SelectToken("Data.TxnDet.NetworkServiceId") ?? "RTGS";
            var i = FindIfsc(code);
            if (i == null || !(bool)(i[network.Substring(0, 1).ToUpper() + network.Substring(1).ToLower()] ?? false))
            {
                Sealed(c, "null"); // the callers take a null answer as "no such IFSC"
                return;
            }
            var entry = new JObject(i.Properties().Where(p => p.Value.Type == JTokenType.String));
            entry["NetworkServiceId"] = network;
            Sealed(c, new { Data = new { IFSCDirLists = new[] { entry } } });
        }

        static void Sms(HttpListenerContext c, JObject r)
        {
            string mobile = (string)r.SelectToken("Data.MobileNumber") ?? "";
            string text = ((string)r.SelectToken("Data.MessageTemplate") ?? "").Replace("\r", " ").Replace("\n", " ");
            string id = Next("SMS");
            File.AppendAllText(Path.Combine(stateDir, "sms-outbox.txt"), DateTime.Now.ToString("s") + "\t" + id + "\t" + mobile + "\t" + text + Environment.NewLine);
            SaveState();
            Json(c, "Message " + id + " accepted for " + mobile);
        }

        static void FundTransfer(HttpListenerContext c, JObject r)
        {
            string reference = (string)r.SelectToken("Data.SessionContext.ExternalReferenceNo");
            try
            {
                var t = Move("INTERNAL", reference, (string)r.SelectToken("Data.FromAccountId"), (string)r.SelectToken("Data.ToAccount"), null, null,
                    Amount(r.SelectToken("Data.Amount")));
                var status = JObject.FromObject(ReplyStatus("0", "Success", reference));
                status["Memo"] = t.TranId;
                Sealed(c, new { Data = new { TransactionStatus = status } });
            }
            catch (Refusal x)
            {
                Refused(c, x.Code, new { TransactionStatus = ReplyStatus(x.Code, x.Message, reference) });
            }
        }

        static void TransactionInquiry(HttpListenerContext c, JObject r)
        {
            string reference = (string)r.SelectToken("Data.UserReferenceNumber");
            string session = (string)r.SelectToken("Data.SessionContext.ExternalReferenceNo");
            var t = state.Transfers.LastOrDefault(x => x.Kind == "INTERNAL" && x.Reference == reference && x.Status == "SUCCESSFUL")
                    ?? state.Transfers.LastOrDefault(x => x.Kind == "INTERNAL" && x.Reference == reference);
            if (t == null)
            {
                Refused(c, "1020", new { TransactionStatus = ReplyStatus("1020", "No transaction with reference " + reference, session) });
                return;
            }
            Sealed(c, new { Data = new { TransactionStatus = ReplyStatus("0", "Success", session), TransactionstatusBasedOnTheUserReferenceNumber = t.Status } });
        }

        static void NeftRtgs(HttpListenerContext c, JObject r)
        {
            var det = r.SelectToken("Data.TxnDet");
            string network = ((string)r.SelectToken("Data.TxnDet.NetworkCode") ?? "NEFT").ToUpper();
            string ifsc = (string)det.SelectToken("CustcrdtrfinitCdttxinfDto.Cdtragtclrsysmmbid");
            try
            {
                var t = Move(network == "RTGS" ? "RTGS" : "NEFT", null, (string)det.SelectToken("CustcrdtrfinitPmtinfDto.Dbtraccothrid"),
                    (string)det.SelectToken("CustcrdtrfinitCdttxinfDto.Cdtraccothrid"), ifsc ?? "", (string)det.SelectToken("CustcrdtrfinitCdttxinfDto.Cdtrnm"),
                    Amount(det.SelectToken("CustcrdtrfinitCdttxinfDto.Instdamt")));
                Sealed(c, new
                {
                    Data = new
                    {
                        HostCode = (string)det["HostCode"], TxnRefNo = t.TxnRefNo, BranchCode = (string)det["TxnBranch"], MessageStatus = "SUCCESS",
                        MSGSTATUS = "SUCCESS", TXNID = t.TranId, Resp = new[] { new { RespCode = "0", RespDesc = "Accepted" } }
                    }
                });
            }
            catch (Refusal x)
            {
                Refused(c, x.Code, new { MSGSTATUS = "FAILED", TXNID = "", Resp = new[] { new { RespCode = x.Code, RespDesc = x.Message } } });
            }
        }

        static void NeftStatus(HttpListenerContext c, JObject r)
        {
            string reference = (string)r.SelectToken("Data.TxnDet.TxnRefNo");
            var t = state.Transfers.LastOrDefault(x => (x.Kind == "NEFT" || x.Kind == "RTGS") && x.TxnRefNo == reference);
            if (t == null)
            {
                Refused(c, "1020", new { Header = new { TransactionStatus = "FAILED" }, TxnDet = new { TransactionStatus = "FAILED", Description = "No transaction with reference " + reference } });
                return;
            }
            var a = Find(t.From);
            var entry = new
            {
                TxnRefno = t.TxnRefNo, TxnBranch = (string)r.SelectToken("Data.TxnDet.TxnBranch"), HostCode = (string)r.SelectToken("Data.TxnDet.HostCode"),
                SourceCode = (string)r.SelectToken("Data.TxnDet.SourceCode"), NetworkCode = t.Kind, DrAccNo = t.From, DrAccType = "CA",
                DrName = a == null ? "" : a.Name, TxnAmt = t.Amount.ToString("0.00"), TxnCcy = "INR", BenAccNo = t.To, BenIfscCode = t.Ifsc, BenCcy = "INR",
                BenName = t.BenName, TxnValueDate = t.Time.Substring(0, 10), TxnStatus = t.Status == "SUCCESSFUL" ? "SUCCESS" : "FAILED",
                PaymentType = t.Kind, AuthStatus = "A", InitiateChannel = "API", UtrRefNo = t.Utr
            };
            Sealed(c, new { Data = new { Header = new { TransactionStatus = "SUCCESS" }, TxnDet = new { TransactionStatus = entry.TxnStatus, NeftHistoryDetailList = new[] { entry } } } });
        }

        static void OdLimit(HttpListenerContext c, JObject r)
        {
            string reference = (string)r.SelectToken("Data.SessionContext.ExternalReferenceNo");
            string id = (string)r.SelectToken("Data.AccountNo");
            var dto = (JObject)r.SelectToken("Data.OverdraftDetailDTO") ?? new JObject();
            var a = Find(id);
            decimal limit = Amount(dto["LimitAmount"]);
            string refusal = a == null ? "Account " + id + " does not exist" : limit < 0 ? "Invalid limit amount" : null;
            if (refusal != null)
            {
                Refused(c, "1001", new { TransactionStatus = ReplyStatus("1001", refusal, reference) });
                return;
            }
            a.OdLimit = limit;
            state.Seq++;
            a.LimitNo = state.Seq;
            SaveState();
            var echo = new JObject(dto.Properties().Select(p => new JProperty(p.Name, (string)p.Value)));
            echo["LimitNo"] = a.LimitNo.ToString();
            Sealed(c, new
            {
                Data = new
                {
                    TransactionStatus = ReplyStatus("0", "Success", reference), OverdraftDetailDTO = echo, LimitNo = a.LimitNo,
                    SanctionAuthority = "API", SanctionReference = (string)r.SelectToken("Data.SanctionReferenceNumber")
                }
            });
        }

        static void ValidateIfscStatus(HttpListenerContext c, JArray items)
        {
            Json(c, items.Select(i =>
            {
                string code = (string)i["ifscCode"] ?? (string)i["IFSCCode"];
                string type = ((string)i["transactionType"] ?? "NEFT").ToUpper();
                var entry = FindIfsc(code);
                bool live = entry != null && (bool)(entry[type.Substring(0, 1) + type.Substring(1).ToLower()] ?? false);
                return new { ifscCode = code, transactionType = type, bankIfscStatus = live ? "ACTIVE" : "INACTIVE" };
            }).ToList());
        }

        static object InternalFundTransfer(JObject i)
        {
            var o = (JObject)i.DeepClone();
            try
            {
                var t = Move("INTERNAL", (string)i["refNo"], (string)i["debitAcctNo"], (string)i["creditAcctNo"], null, null, Amount(i["txnAmount"]));
                o["creditStatus"] = "P";
                o["stanId"] = t.TranId;
                o["rejectReasonCode"] = "";
                o["rejectReasonDesc"] = "";
            }
            catch (Refusal x)
            {
                o["creditStatus"] = "F";
                o["rejectReasonCode"] = x.Code;
                o["rejectReasonDesc"] = x.Message;
            }
            foreach (var side in new[] { "debit", "credit" })
            {
                var a = Find((string)i[side + "AcctNo"]);
                o[side + "_accClsFlag"] = a == null ? "Y" : "N";
                o[side + "_freezCode"] = a != null && a.Status == "FROZEN" ? "T" : "";
            }
            return o;
        }

        /// <summary>A TTUM posting: its debit legs and credit legs must balance; all post or none.</summary>
        static object Ttum(JToken request)
        {
            var rows = request is JArray ? (JArray)request : (JArray)(request["rows"] ?? request["lstbulkUploadTtum"] ?? new JArray());
            decimal debit = rows.Where(x => (string)x["part_tran_type"] == "D").Sum(x => Amount(x["tran_amt"]));
            decimal credit = rows.Where(x => (string)x["part_tran_type"] == "C").Sum(x => Amount(x["tran_amt"]));
            var unknown = rows.Select(x => (string)x["foracid"]).FirstOrDefault(id => Find(id) == null);
            if (rows.Count == 0 || debit != credit || unknown != null)
                return new { successCode = "1", tranId = "", errorCode = unknown != null ? "Account " + unknown + " does not exist" : "Debits and credits do not balance" };
            foreach (var x in rows)
            {
                var a = Find((string)x["foracid"]);
                a.Balance += (string)x["part_tran_type"] == "D" ? -Amount(x["tran_amt"]) : Amount(x["tran_amt"]);
            }
            var t = Keep("TTUM", (string)rows[0]["ref_num"], "", "", null, null, debit, "SUCCESSFUL", null);
            return new { successCode = "0", tranId = t.TranId, errorCode = "" };
        }

        static object Imps(JObject i, string kind)
        {
            var o = new JObject();
            foreach (var p in i.Properties()) o[char.ToUpper(p.Name[0]) + p.Name.Substring(1)] = p.Value;
            var remitter = Find((string)i["remitterAccNo"]);
            o["LocalTxnDtTime"] = DateTime.Now.ToString("yyyyMMddHHmmss");
            o["BankRRN"] = Next("R");
            if (remitter == null || (kind == "MMID" && remitter.Mobile != (string)i["remitterMobileNo"]))
            {
                o["ActCode"] = "M1";
                o["Response"] = remitter == null ? "Remitter account does not exist" : "Mobile number is not registered for the account";
                return o;
            }
            // The MMID: 9, the last three digits of the branch code, the last three of the account.
            string branch = FindIfsc(remitter.Ifsc) == null ? "000" : ((string)FindIfsc(remitter.Ifsc)["BankCode"]).PadLeft(3, '0');
            o["RemitterMMID"] = "9" + branch.Substring(branch.Length - 3) + remitter.AccountId.Substring(Math.Max(0, remitter.AccountId.Length - 3));
            if (kind == "MMID") { o["ActCode"] = "0"; o["Response"] = "Success"; return o; }
            try
            {
                string to = (string)i["beneficiaryAccNo"];
                if (kind == "P2P" || (kind == "POST" && string.IsNullOrEmpty(to)))
                    to = state.Accounts.Where(a => a.Mobile == (string)i["beneficiaryMobileNo"]).Select(a => a.AccountId).FirstOrDefault() ?? "";
                var t = Move("IMPS", (string)i["tranRefNo"], remitter.AccountId, to, (string)i["beneficiaryIFSC"], null, Amount(i["amount"]));
                o["ActCode"] = "0";
                o["Response"] = "Success";
                o["BankRRN"] = t.Utr;
            }
            catch (Refusal x)
            {
                o["ActCode"] = x.Code;
                o["Response"] = x.Message;
            }
            return o;
        }

        static object Interbank(JObject i, string network)
        {
            var o = (JObject)i.DeepClone();
            string ifsc = (string)i["creditIfsc"];
            var entry = FindIfsc(ifsc);
            o["creditIfscStatus"] = entry != null ? "ACTIVE" : "INACTIVE";
            var debit = Find((string)i["debitAcctNo"]);
            o["debit_accClsFlag"] = debit == null ? "Y" : "N";
            o["debit_freezCode"] = debit != null && debit.Status == "FROZEN" ? "T" : "";
            o["debit_accountStatus"] = debit == null ? "" : debit.Status ?? "ACTIVE";
            o["debitAccName"] = debit == null ? "" : debit.Name;
            try
            {
                if (entry != null && !(bool)(entry[network.Substring(0, 1) + network.Substring(1).ToLower()] ?? false))
                    throw new Refusal("1009", "IFSC " + ifsc + " does not take " + network);
                var t = Move(network, (string)i["refNo"], (string)i["debitAcctNo"], (string)i["creditAcctNo"], ifsc ?? "", (string)i["creditAccName"], Amount(i["txnAmount"]));
                o["creditStatus"] = "P";
                o["tranId"] = t.TranId;
                o["stanId"] = t.Utr;
                o[network.ToLower() + "Msg_Posting"] = "SUCCESS";
            }
            catch (Refusal x)
            {
                o["creditStatus"] = "F";
                o["rejectReasonCode"] = x.Code;
                o["rejectReasonDesc"] = x.Message;
                o[network.ToLower() + "Msg_Posting"] = "FAILED";
            }
            return o;
        }

        static decimal Amount(JToken t)
        {
            decimal d;
            return t != null && decimal.TryParse(t.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        // ---- MIVIVO / PFMS and the limits API --------------------------------------------------------

        static void Mivivo(HttpListenerContext c, string path, string body)
        {
            if (c.Request.Headers["userID"] != bank.MivivoUser || c.Request.Headers["pwd"] != bank.MivivoPassword)
            {
                Reply(c, 401, "application/json", "{\"message\":\"invalid MIVIVO user\"}");
                return;
            }
            var args = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            Func<JToken, string, bool> match = (item, key) => args[key] == null || (string)item[key] == (string)args[key];
            var states = bank.Lgd.Cast<JObject>().Where(s => match(s, "StateLGDCode")).ToList();
            var districts = states.SelectMany(s => s["Districts"].Select(d => new { s, d })).Where(x => match(x.d, "DistrictLGDCode")).ToList();
            var blocks = districts.SelectMany(x => x.d["Blocks"].Select(b => new { x.s, x.d, b })).Where(x => match(x.b, "BlockLGDcode")).ToList();
            switch (path)
            {
                case "/locationapi/getstatelgd":
                    Json(c, states.Select(s => new { StateLGDCode = (string)s["StateLGDCode"], StateName = (string)s["StateName"] })); return;
                case "/locationapi/getdistrictlgd":
                    Json(c, districts.Select(x => new { StateLGDCode = (string)x.s["StateLGDCode"], DistrictLGDCode = (string)x.d["DistrictLGDCode"], DistrictName = (string)x.d["DistrictName"] })); return;
                case "/locationapi/getblocklgd":
                    Json(c, blocks.Select(x => new { StateLGDCode = (string)x.s["StateLGDCode"], DistrictLGDCode = (string)x.d["DistrictLGDCode"], BlockLGDcode = (string)x.b["BlockLGDcode"], BlockName = (string)x.b["BlockName"] })); return;
                case "/locationapi/getpanchayatlgd":
                    Json(c, blocks.SelectMany(x => x.b["Panchayats"].Select(p => new
                    {
                        StateLGDCode = (string)x.s["StateLGDCode"], DistrictLGDCode = (string)x.d["DistrictLGDCode"], BlockLGDcode = (string)x.b["BlockLGDcode"],
                        PanchayatLGDcode = (string)p["PanchayatLGDcode"], PanchayatLGDCode = (string)p["PanchayatLGDcode"], PanchayatName = (string)p["PanchayatName"]
                    }))); return;
                case "/bankapi/getbankbranchdetail":
                    var i = FindIfsc((string)args["IFSCCode"]);
                    Json(c, i == null ? new object[0] : new object[]
                    {
                        new { BankName = (string)i["BankName"], Correspondent = (string)i["BankName"], BranchName = (string)i["BranchName"], BranchCode = (string)i["BankCode"], solId = (string)i["BankCode"], IFSCCode = (string)i["IFSCCode"],
                              MICRCode = (string)i["MICRCode"], Address1 = (string)i["Address"], Address2 = "", Country = "India",
                              State = (string)i["State"], City = (string)i["City"], District = (string)i["District"] }
                    }); return;
            }
            Reply(c, 404, "application/json", "{\"message\":\"no such MIVIVO service\"}");
        }

        /// <summary>Limit utilisation of an account: its OD limit, how much of it the balance uses, what is left.</summary>
        static void Limits(HttpListenerContext c)
        {
            var a = Find(c.Request.QueryString["AccountNumber"]);
            if (a == null) { Json(c, new object[0]); return; }
            decimal used = a.Balance < 0 ? Math.Min(-a.Balance, a.OdLimit) : 0;
            Json(c, new[] { new { AccountNumber = a.AccountId, TotalLimit = a.OdLimit, UtilizedLimit = used, AvailableLimit = a.OdLimit - used } });
        }
    }
}
