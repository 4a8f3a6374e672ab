/*
 * Serializes a list of fund-transfer records into one XML string: a rows root holding one
 * BizRuleFinResult element per record, each value escaped by XmlText. Records are read through
 * dynamic binding, so members are resolved by name at run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using LMSBankApi.Models;
using System.Net.Http;
using System.Text;
using System.Security;
using System.Web.UI.WebControls;

namespace LMSBankApi.OracleServices
{
    public partial class BizRuleMasterOrclBAL
    {
        public string GetFinacleResultXmlPathFundTransfer(List<object> fundTransferList)
        {
            var DocListResult = new StringBuilder();

            DocListResult.Append("<rows>");
            // An empty list yields just "<rows></rows>".
            foreach (dynamic fundTransfer in fundTransferList)
            {
                // Some tags take differently named members (creditStatus from TRANSACTIONSTATUS,
                // TransaferType from StructureType), and every "S" is removed from tranId, so
                // "S123" becomes "123".
                DocListResult.Append("<BizRuleFinResult> <debitAcctNo>" + XmlText(fundTransfer.debitAcctNo) + "</debitAcctNo>" + "<creditAcctNo>" + XmlText(fundTransfer.creditAcctNo) + "</creditAcctNo>" + "<txnAmount>" + XmlText(fundTransfer.txnAmount) + "</txnAmount>" + "<refNo>" + XmlText(fundTransfer.refNo) + "</refNo>" + "<transParticular>" + XmlText(fundTransfer.transParticular) + "</transParticular>" + "<tranRemarks>" + XmlText(fundTransfer.tranRemarks) + "</tranRemarks>" + "<creditStatus>" + XmlText(fundTransfer.TRANSACTIONSTATUS) + "</creditStatus>" + "<tranId>" + XmlText(fundTransfer.tranId.Replace("S", "")) + "</tranId>" + "<posting_status>" + XmlText(fundTransfer.POSTING_STATUS) + "</posting_status>" + "<TransaferType>" + XmlText(fundTransfer.StructureType) + "</TransaferType>" + "</BizRuleFinResult>");
            }
            DocListResult.Append("</rows>");
            return DocListResult.ToString();
        }

        private static string XmlText(object value)
        {
            // Escapes the five XML special characters; a null value returns null, which
            // StringBuilder.Append adds as nothing, leaving an empty element.
            return value == null ? null : SecurityElement.Escape(value.ToString());
        }
    }
}
