/*
 * Turns one sweep movement between two accounts into queued records. addToSeepList always appends
 * a record of its inputs to lstLMSSweepParams. It then builds a second transfer record whose
 * destination depends on the two pool flags. When both the account and its parent are notional
 * pools, that record keeps the raw from and to details and goes to lstNotionalAccountSweepParams.
 * Otherwise it goes to lstFinacleSweepParams, with the mapped account details swapped in when
 * either flag is set. The method only appends to these lists and sends nothing itself.
 */
using LMSBankApi.Models;
using Newtonsoft.Json;
using System.Dynamic;

namespace LMSBankApi.OracleServices
{
    public partial class AccountLinkOrclBAL
    {
        /// <summary>
        /// The optional arguments default to empty strings, a zero balance and false notional
        /// flags, and callers that omit them get those values in every record. The mapped account
        /// parameters are read only on the non-notional path, and only when exactly one pool flag
        /// is set.
        /// </summary>
        private void addToSeepList(int SweepId, string SweepMethod, int FromAccountId, int ToAccountId, bool isPositiveBalance, int TransactionId, int AccountRelationId, string FromAccountNumber, string ToAccountNumber, double SweepAmount, string refNo, string FromAcIFSCCode, string ToAcIFSCCode, string FromAccountName, string ToAcccountName, string StructureType, string FromBankName, string ToBankName, string mobileNo, bool IsAccountNotionalPool, bool IsParentAccountNotionalPool,
            string debitMappedAccountNumber, string creditMappedAccountNumber, string debitMappedIFSCCode, string creditMappedIFSCCode, string debitMappedAcccountName, string creditMappedAcccountName, string childsolid = "", string parentsolid = "", string parentEMAILID = "", string parentMOBILENUMBER = "", string parentACCOUNTCODE = "", string parentACCOUNTADDRESS = "", string childEMAILID = "", string childMOBILENUMBER = "", string childACCOUNTCODE = "", string childACCOUNTADDRESS = "", double currentbalance = 0d, bool debitIsNotionalAccount = false, bool CreditIsNotionalAccount = false)
        {
            // ExpandoObject gains a member on each assignment, and a new object is made per call,
            // so list entries stay independent of each other.
            dynamic myparams = new ExpandoObject();
            myparams.SweepMethod = SweepMethod;
            myparams.FromAccountId = FromAccountId;
            myparams.ToAccountId = ToAccountId;
            myparams.isPositiveBalance = isPositiveBalance;
            myparams.AccountRelationId = AccountRelationId;
            // transactionId here and TransactionId further down differ only in case. C# dynamic
            // member names are case-sensitive, so the record carries both members with the same
            // value.
            myparams.transactionId = TransactionId;
            myparams.FromAccountNo = FromAccountNumber;
            myparams.ToAccountNo = ToAccountNumber;
            myparams.refNo = refNo;
            myparams.FromAcIFSCCode = FromAcIFSCCode;
            myparams.ToAcIFSCCode = ToAcIFSCCode;
            myparams.FromAccountName = FromAccountName;
            myparams.ToAcccountName = ToAcccountName;
            myparams.StructureType = StructureType;
            myparams.FromBankName = FromBankName;
            myparams.ToBankName = ToBankName;
            myparams.SweepId = SweepId;
            myparams.txnAmount = SweepAmount;
            myparams.childsolid = childsolid;
            myparams.parentsolid = parentsolid;
            myparams.parentEMAILID = parentEMAILID;
            myparams.parentMOBILENUMBER = parentMOBILENUMBER;
            myparams.parentACCOUNTCODE = parentACCOUNTCODE;
            myparams.parentACCOUNTADDRESS = parentACCOUNTADDRESS;

            myparams.childEMAILID = childEMAILID;
            myparams.childMOBILENUMBER = childMOBILENUMBER;
            myparams.childACCOUNTCODE = childACCOUNTCODE;
            myparams.childACCOUNTADDRESS = childACCOUNTADDRESS;

            myparams.TransactionId = TransactionId;
            myparams.CurrentBalance = currentbalance;
            myparams.debitIsNotionalAccount = debitIsNotionalAccount;
            myparams.CreditIsNotionalAccount = CreditIsNotionalAccount;

            // This append happens before any branching, so every call adds exactly one entry here
            // whatever the pool flags are.
            lstLMSSweepParams.Add(myparams);

            // The second record is filled on exactly one of two paths, and the early return below
            // keeps it out of the Finacle list.
            dynamic fieldParams = new ExpandoObject();
            // Only when both the account and its parent are notional pools does the record take
            // the raw from and to details. If either flag is false, control drops to the
            // mapped-or-raw assignments further down.
            if (IsAccountNotionalPool)
            {
                if (IsParentAccountNotionalPool)
                {
                    fieldParams.debitAcctNo = FromAccountNumber;
                    fieldParams.creditAcctNo = ToAccountNumber;
                    fieldParams.refNo = refNo;
                    // A transaction id of 42 gives tranId "S42" and transParticular "CLMS42". The
                    // other path builds both values the same way.
                    fieldParams.tranId = "S" + TransactionId.ToString();
                    fieldParams.txnAmount = SweepAmount;
                    fieldParams.transParticular = "CLMS" + TransactionId.ToString();
                    fieldParams.tranRemarks = "From CLMS";
                    fieldParams.debitIfsc = FromAcIFSCCode;
                    fieldParams.creditIfsc = ToAcIFSCCode;
                    fieldParams.debitAccName = FromAccountName;
                    fieldParams.creditAccName = ToAcccountName;
                    fieldParams.StructureType = StructureType;
                    // The remitter is the debit side and the beneficiary the credit side, so these
                    // repeat the from and to values under a second set of names.
                    fieldParams.remitterMobileNo = mobileNo;
                    fieldParams.remitterAccNo = FromAccountNumber;
                    fieldParams.remitterCustomerName = FromAccountName;
                    fieldParams.tranRefNo = refNo;
                    fieldParams.beneficiaryIFSC = ToAcIFSCCode;
                    fieldParams.beneficiaryAccNo = ToAccountNumber;
                    fieldParams.amount = SweepAmount;
                    fieldParams.remark = "IMPSP2A";

                    fieldParams.childsolid = childsolid;
                    fieldParams.parentsolid = parentsolid;
                    fieldParams.parentEMAILID = parentEMAILID;
                    fieldParams.parentMOBILENUMBER = parentMOBILENUMBER;
                    fieldParams.parentACCOUNTCODE = parentACCOUNTCODE;
                    fieldParams.parentACCOUNTADDRESS = parentACCOUNTADDRESS;

                    fieldParams.childEMAILID = childEMAILID;
                    fieldParams.childMOBILENUMBER = childMOBILENUMBER;
                    fieldParams.childACCOUNTCODE = childACCOUNTCODE;
                    fieldParams.childACCOUNTADDRESS = childACCOUNTADDRESS;

                    fieldParams.TransactionId = TransactionId;
                    fieldParams.CurrentBalance = currentbalance;
                    fieldParams.debitIsNotionalAccount = debitIsNotionalAccount;
                    fieldParams.CreditIsNotionalAccount = CreditIsNotionalAccount;
                    fieldParams.DebitNotionalAccountNumber = FromAccountNumber;
                    fieldParams.CreditNotionalAccountNumber = ToAccountNumber;
                    fieldParams.debitIsNotionalAccount = debitIsNotionalAccount;
                    fieldParams.CreditIsNotionalAccount = CreditIsNotionalAccount;
                    fieldParams.DebitNotionalAccountNumber = FromAccountNumber;
                    fieldParams.CreditNotionalAccountNumber = ToAccountNumber;

                    // Entries in this list always carry unmapped account numbers. The return
                    // queues a fully pooled movement here only, never also for Finacle.
                    lstNotionalAccountSweepParams.Add(fieldParams);
                    return;
                }
            }

            // At most one flag can be true here, because the both-true case returned above. In
            // each pair of lines, the later line uses the mapped number if its flag is set and
            // otherwise keeps the earlier line's choice. Account flag only gives mapped numbers,
            // parent flag only gives mapped numbers, and neither flag gives FromAccountNumber and
            // ToAccountNumber.
            fieldParams.debitAcctNo = IsAccountNotionalPool ? debitMappedAccountNumber : FromAccountNumber;
            fieldParams.creditAcctNo = IsAccountNotionalPool ? creditMappedAccountNumber : ToAccountNumber;
            fieldParams.debitAcctNo = IsParentAccountNotionalPool ? debitMappedAccountNumber : fieldParams.debitAcctNo;
            fieldParams.creditAcctNo = IsParentAccountNotionalPool ? creditMappedAccountNumber : fieldParams.creditAcctNo;
            fieldParams.refNo = refNo;
            fieldParams.tranId = "S" + TransactionId.ToString();
            fieldParams.txnAmount = SweepAmount;
            fieldParams.transParticular = "CLMS" + TransactionId.ToString();
            fieldParams.tranRemarks = "From CLMS";
            // The IFSC codes, account names, remitter and beneficiary fields below check either
            // pool flag, the same as debitAcctNo and creditAcctNo, so all of them refer to the
            // same accounts.
            fieldParams.debitIfsc = (IsAccountNotionalPool || IsParentAccountNotionalPool) ? debitMappedIFSCCode : FromAcIFSCCode;
            fieldParams.creditIfsc = (IsAccountNotionalPool || IsParentAccountNotionalPool) ? creditMappedIFSCCode : ToAcIFSCCode;
            fieldParams.debitAccName = (IsAccountNotionalPool || IsParentAccountNotionalPool) ? debitMappedAcccountName : FromAccountName;
            fieldParams.creditAccName = (IsAccountNotionalPool || IsParentAccountNotionalPool) ? creditMappedAcccountName : ToAcccountName;
            fieldParams.StructureType = StructureType;
            fieldParams.remitterMobileNo = mobileNo;
            fieldParams.remitterAccNo = (IsAccountNotionalPool || IsParentAccountNotionalPool) ? debitMappedAccountNumber : FromAccountNumber;
            fieldParams.remitterCustomerName = (IsAccountNotionalPool || IsParentAccountNotionalPool) ? debitMappedAcccountName : FromAccountName;
            fieldParams.tranRefNo = refNo;
            fieldParams.beneficiaryIFSC = (IsAccountNotionalPool || IsParentAccountNotionalPool) ? creditMappedIFSCCode : ToAcIFSCCode;
            fieldParams.beneficiaryAccNo = (IsAccountNotionalPool || IsParentAccountNotionalPool) ? creditMappedAccountNumber : ToAccountNumber;
            fieldParams.amount = SweepAmount;
            fieldParams.remark = "IMPSP2A";

            fieldParams.childsolid = childsolid;
            fieldParams.parentsolid = parentsolid;
            fieldParams.parentEMAILID = parentEMAILID;
            fieldParams.parentMOBILENUMBER = parentMOBILENUMBER;
            fieldParams.parentACCOUNTCODE = parentACCOUNTCODE;
            fieldParams.parentACCOUNTADDRESS = parentACCOUNTADDRESS;

            fieldParams.childEMAILID = childEMAILID;
            fieldParams.childMOBILENUMBER = childMOBILENUMBER;
            fieldParams.childACCOUNTCODE = childACCOUNTCODE;
            fieldParams.childACCOUNTADDRESS = childACCOUNTADDRESS;

            fieldParams.TransactionId = TransactionId;
            fieldParams.CurrentBalance = currentbalance;
            fieldParams.debitIsNotionalAccount = debitIsNotionalAccount;
            fieldParams.CreditIsNotionalAccount = CreditIsNotionalAccount;
            // Unlike debitAcctNo and creditAcctNo, these always hold the unmapped from and to
            // numbers. A record built with a mapping therefore keeps the original pair alongside
            // the mapped one.
            fieldParams.DebitNotionalAccountNumber = FromAccountNumber;
            fieldParams.CreditNotionalAccountNumber = ToAccountNumber;

            // Every call except the fully pooled case reaches this line, so each call adds one
            // entry to either this list or the notional list, never to both.
            lstFinacleSweepParams.Add(fieldParams);
        }
    }
}
