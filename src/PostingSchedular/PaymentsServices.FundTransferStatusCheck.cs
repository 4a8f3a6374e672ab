/*
 * Routes a fund transfer status check to either the internal-transfer handler or the NEFT/RTGS
 * handler, based on the request's transaction mode, and returns that handler's response.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Net.Http;
using System.Web.Http;

namespace PostingSchedular
{
    partial class PaymentsServices
    {
        public FundTranResponse fundTransferStatusCheck(FundTransferRequest objFundTransferBean)
        {
            FundTranResponse fundTranRes = new FundTranResponse();

            // check ownBank internal or neft/RTgs 
            if (objFundTransferBean.transactionMode.ToLower() == "fund trans")
            {
                fundTranRes = internalFundTransferStatusCheck(objFundTransferBean);
            }
            else
            {
                // Any mode other than "fund trans", compared case-insensitively, comes here, so an
                // unrecognised mode is checked as NEFT/RTGS.
                fundTranRes = neftRtgsTransferStatusCheck(objFundTransferBean);
            }

            return fundTranRes;
        }
    }
}
