/*
 * Holds the data shapes for payments, queued transfers, payment reports and payment status
 * replies, plus Mivivo, which pulls location code lists from the Mivivo connect API and stores
 * them through stored procedures. Each Mivivo fetch method follows the same path. It posts to a
 * LocationAPI endpoint with two empty dictionaries, deserializes the JSON reply into a list of the
 * matching code class, turns that list into XML with the paired GetXmlPath builder, and sends the
 * XML as the single parameter @p_XMLData to a stored procedure. Every builder writes a <rows> root
 * with one element per item. The remaining classes only hold values; the PFMSresponse tree
 * allocates each of its nested levels when it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using Newtonsoft.Json;
using LMSBankApi.Services;
using LMSBankApi.DAL;

namespace LMSBankApi.Models
{
    /// <summary>
    /// Mixes the fields of a payment record with paging, sorting and filter inputs, so which
    /// members matter depends on the call that fills it.
    /// </summary>
    public class PaymentULB
    {
        public int PaymentULBId { get; set; }
        public string ULBAccountId { get; set; }
        public string PayeeConfigType { get; set; }
        public string PayeeConfigId { get; set; }
        public double Amount { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Paging defaults to page 1 with 5 rows when the caller sets neither value.
        /// </summary>
        public int PageNo { get; set; } = 1;
        public int PageSize { get; set; } = 5;
        public string Status { get; set; }
        public int ReviewStatus { get; set; }
        public int IsExecuted { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedDate { get; set; }
        public string SortValue { get; set; }
        public string UserId { get; set; }
        public string Action { get; set; }		
        public string CustomerId { get; set; }
		public int ApprovedRejected { get; set; }
		 public string filterAmount  { get; set; }
        public string filterConfigType { get; set; }
		 public string filterRemark { get; set; }
		 public string filterStatus { get; set; }
		  public int WorkflowStageNumber { get; set; }
		   public int CanApproveRecord { get; set; }
		   public string LastActionBy { get; set; }
		   /// <summary>
		   /// CanUserCreate is a string flag that defaults to "1", so it must be compared as text,
		   /// not as a bool or an int.
		   /// </summary>
		   public string CanUserCreate { get; set; }= "1";
		   public string DebitIsNotionalPoolAccount { get; set; }
		    public int DebitAccountId { get; set; }
            public string DebitAccountNumber { get; set; }
            public double DebitBalance { get; set; }
            public double CreditBalance { get; set; }
            public int CreditAccountId { get; set; }
            public string CreditAccountNumber { get; set; }
            public string StructureTypeName { get; set; }
            public string DebitIFSC { get; set; }
            public string CreditIFSC { get; set; }
            public string DebitACHName { get; set; }
            public string DebitACHMobile { get; set; }
	public string CreditACHName { get; set; }
            public string CreditACHMobile { get; set; }
            public string DebitBankName { get; set; }
            public string CreditBankName { get; set; }	
		   public string PayeeName {get;set;}
		   	 /// <summary>
		   	 /// filterIds starts as an empty string rather than null, so string operations on it do
		   	 /// not throw before a caller sets it.
		   	 /// </summary>
		   	 public string filterIds {get;set;}= "";
		   public double TDS {get;set;}
		   public double IT {get;set;}
		   public double CGST {get;set;}
		   public double SGST {get;set;}
		   public double IGST {get;set;}
		   public double SECDEP {get;set;}
           public string OtherPayeeType {get;set;}
        public bool MobileAuthentication { get; set; }
           public string JobCardNumber { get; set; }
             public string RejectionRemarks {get;set;}
           public int ulbId {get;set;}		   
           public int ulbChildId {get;set;}		   
    }

    /// <summary>
    /// One queued transfer, with separate debit and credit fields that include notional pool flags
    /// and mapped account numbers. The amount is held twice, as text in txnAmount and as a number
    /// in Amount, and nothing here keeps the two in step.
    /// </summary>
    public class AeoNIecTransactionQueue
    {
        public long TransactionQueueId { get; set; }
        public string debitAcctNo { get; set; }
        public string creditAcctNo { get; set; }
        public string creditPoolAcctNo { get; set; }
        public string refNo { get; set; }
        public string txnAmount { get; set; }
        public double Amount { get; set; }
        public string transParticular { get; set; }
        public string tranRemarks { get; set; }
        public string tranId { get; set; }
        public string debitIfsc { get; set; }
        public string creditIfsc { get; set; }
        public string debitAccName { get; set; }
        public string creditAccName { get; set; }
        public string creditAccCode { get; set; }
        public string creditAccAddress { get; set; }
        public double DebitAccountCurrentBalance { get; set; }
        public double DebitAmount { get; set; }
        public string creditAccEmailId { get; set; }
        public string transactionMode { get; set; }
        public string debitAccMobile { get; set; }
        public string mmid { get; set; }
        public string batchId { get; set; }
        public string creditAccMobile { get; set; }
        public string solId { get; set; }
        public string creditsolId { get; set; }
        public string creditPoolsolId { get; set; }
        public string status { get; set; }
        public int currentProcessId { get; set; }
        public string postingStatus { get; set; }
        public string moduleName { get; set; }
        public string ttoTransId { get; set; }
        /// <summary>
        /// The notional pool flags are strings, not bools, the same as DebitIsNotionalPoolAccount
        /// on PaymentULB.
        /// </summary>
        public string DebitIsNotionalPoolAccount { get; set; }
        public string CreditIsNotionalPoolAccount { get; set; }
        public string DebitNotionalAccountNumber { get; set; }
        public string CreditNotionalAccountNumber { get; set; }
        public string fileName { get; set; }
        public int fileid { get; set; }
        public string schemecode { get; set; }
        public string debitAgencyCode { get; set; }
        public string tdsMatchId { get; set; }
        public string Remarks { get; set; }
        public int isTds { get; set; }
    }


    /// <summary>
    /// Every amount here is a string, so sums or comparisons need the value parsed first; only
    /// WorkOrderId and TotalCount are ints.
    /// </summary>
    public class PaymentReport
    {
        public int WorkOrderId { get; set; }
        public string WorkOrderNumber { get; set; }
        public string WorkOrderAmount { get; set; }
        public string TotalSpendAmount { get; set; }
		public string ProjectName {get;set;}
		public string WardName {get;set;}
        public string ULB { get; set; }
        public string ulbchildid { get; set; }
        public string WorkoOderLetterName {get;set;}
		public string ParentWorkOrderNumber {get;set;}
        public string WorkOrderStatus { get; set; }
        public string FINANCIALYEAR { get; set; }
        public int TotalCount {get;set;}
		public string WOActualAmount{get;set;}		
		public string SubWorkOrderAmount{get;set;}
        public string BalanceAmount{get;set;}
    }

	/// <summary>
	/// The four fetch methods have no access modifier, so they are private to this class. The four
	/// GetXmlPath builders are public, read only their list argument and return a new string.
	/// </summary>
	public class Mivivo
	{
		/// <summary>
		/// Fetches the state list and passes it to UDPStateLgdcode as XML. Any error from the API
		/// call, the JSON parsing or the database call reaches the caller, because the catch only
		/// rethrows it; a bare throw keeps the original stack trace.
		/// </summary>
		void getStateLgdcode()
		{
			try
			{
				DataTable dtDetails = new DataTable();
				SqlCommand oSqlCmd;
				List<AccountLinkMaster> _lstAccList = new List<AccountLinkMaster>();
				oSqlCmd = new SqlCommand();
				// Both dictionaries passed here are empty, so the only call-specific inputs are
				// the endpoint path and the "post" method string.
				var content = CommanCls.callMivivoConnectApi("/LocationAPI/GetStateLGD", new Dictionary<string, string>(), new Dictionary<string, string>(), "post");
				// Json.NET returns null for a JSON body of null. The builder's foreach would then
				// throw NullReferenceException.
				var stateLGDcode = JsonConvert.DeserializeObject<List<StateLgdcode>>(content);
				// The whole list travels as one XML string, so the procedure receives all rows in
				// a single call instead of one call per row.
				oSqlCmd.Parameters.AddWithValue("@p_XMLData", GetXmlPathStateLGD(stateLGDcode));
				dtDetails = clsDatabase.GetDataTable("UDPStateLgdcode", oSqlCmd, "");
			}
			catch
			{
				throw;
			}
		}
		/// <summary>
		/// Follows the same path as getStateLgdcode, but for districts. Each district keeps its
		/// state code, so the XML carries the parent link.
		/// </summary>
		void getDistrictLgdcode()
		{
			try
			{
				DataTable dtDetails = new DataTable();
				SqlCommand oSqlCmd;
				List<AccountLinkMaster> _lstAccList = new List<AccountLinkMaster>();
				oSqlCmd = new SqlCommand();
				var content = CommanCls.callMivivoConnectApi("/LocationAPI/GetDistrictLGD", new Dictionary<string, string>(), new Dictionary<string, string>(), "post");
				var districtLGDcode = JsonConvert.DeserializeObject<List<DistrictLgdcode>>(content);
				oSqlCmd.Parameters.AddWithValue("@p_XMLData", GetXmlPathDistrictLGD(districtLGDcode));
				dtDetails = clsDatabase.GetDataTable("UDPDistrictLgdcode", oSqlCmd, "");
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Follows the same path for blocks. Each block row carries both its state code and its
		/// district code.
		/// </summary>
		void getBlockLgdCode()
		{
			try
			{
				DataTable dtDetails = new DataTable();
				SqlCommand oSqlCmd;
				List<AccountLinkMaster> _lstAccList = new List<AccountLinkMaster>();
				oSqlCmd = new SqlCommand();
				var content = CommanCls.callMivivoConnectApi("/LocationAPI/GetBlockLGD", new Dictionary<string, string>(), new Dictionary<string, string>(), "post");
				var blockLGDcode = JsonConvert.DeserializeObject<List<BlockLgdcode>>(content);
				oSqlCmd.Parameters.AddWithValue("@p_XMLData", GetXmlPathBlockLGD(blockLGDcode));
				dtDetails = clsDatabase.GetDataTable("UDPBlockLgdCode", oSqlCmd, "");
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Follows the same path for panchayats. Each row carries block, district and state codes.
		/// </summary>
		void getPanchayatLGDcode()
		{
			try
			{
				DataTable dtDetails = new DataTable();
				SqlCommand oSqlCmd;
				List<AccountLinkMaster> _lstAccList = new List<AccountLinkMaster>();
				oSqlCmd = new SqlCommand();
				var content = CommanCls.callMivivoConnectApi("/LocationAPI/GetPanchayatLGD", new Dictionary<string, string>(), new Dictionary<string, string>(), "post");
				var panchayatLGDcode = JsonConvert.DeserializeObject<List<PanchayatLGDcode>>(content);
				oSqlCmd.Parameters.AddWithValue("@p_XMLData", GetXmlPathPanchayatLGD(panchayatLGDcode));
				dtDetails = clsDatabase.GetDataTable("UDPPanchayatLGDcode", oSqlCmd, "");
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Example: one item named A&amp;B with code 27 gives &lt;rows&gt;&lt;StateLGD&gt;
		/// &lt;StateName&gt;A&amp;amp;B&lt;/StateName&gt;&lt;StateLGDCode&gt;27&lt;/StateLGDCode&gt;&lt;/StateLGD&gt;&lt;/rows&gt;.
		/// An empty list gives &lt;rows&gt;&lt;/rows&gt;.
		/// </summary>
		public string GetXmlPathStateLGD(List<StateLgdcode> accList)
		{
			var sBuilder = new StringBuilder();
			sBuilder.Append("<rows>");
			foreach (var acc in accList)
			{
				// Only the name goes through SecurityElement.Escape, which turns &, <, >, double
				// quotes and apostrophes into entities; the int codes cannot hold those
				// characters. A null name escapes to null and concatenates as an empty element.
				sBuilder.Append("<StateLGD> <StateName>" + SecurityElement.Escape(acc.StateName) + "</StateName><StateLGDCode>" + acc.StateLGDcode.ToString() + "</StateLGDCode></StateLGD>");
			}
			sBuilder.Append("</rows>");

			return sBuilder.ToString();
		}


		/// <summary>
		/// Tag spelling differs between elements, for example DistrictLGDcode next to StateLGDCode.
		/// XML names are case-sensitive, so a reader of this XML must use exactly these spellings.
		/// </summary>
		public string GetXmlPathDistrictLGD(List<DistrictLgdcode> accList)
		{
			var sBuilder = new StringBuilder();
			sBuilder.Append("<rows>");
			foreach (var acc in accList)
			{
				sBuilder.Append("<DistrictLGD> <DistrictName>" + SecurityElement.Escape(acc.DistrictName) + "</DistrictName><DistrictLGDcode>" + acc.DistrictLGDcode.ToString() + "</DistrictLGDcode><StateLGDCode>" + acc.StateLGDcode.ToString() + "</StateLGDCode></DistrictLGD>");
			}
			sBuilder.Append("</rows>");

			return sBuilder.ToString();
		}

		/// <summary>
		/// Within each BlockLGD element, the block's own code comes first, followed by the state
		/// code and then the district code.
		/// </summary>
		public string GetXmlPathBlockLGD(List<BlockLgdcode> accList)
		{
			var sBuilder = new StringBuilder();
			sBuilder.Append("<rows>");
			foreach (var acc in accList)
			{
				sBuilder.Append("<BlockLGD> <BlockName>" + SecurityElement.Escape(acc.BlockName) + "</BlockName><BlockLGDcode>" + acc.BlockLGDcode.ToString() + "</BlockLGDcode><StateLGDCode>" + acc.StateLGDcode.ToString() + "</StateLGDCode><DistrictLGDcode>" + acc.DistrictLGDcode.ToString() + "</DistrictLGDcode></BlockLGD>");
			}
			sBuilder.Append("</rows>");

			return sBuilder.ToString();
		}

		/// <summary>
		/// Each panchayat element carries its full parent chain of block, district and state codes.
		/// Each row can therefore be placed under its parents using its own fields.
		/// </summary>
		public string GetXmlPathPanchayatLGD(List<PanchayatLGDcode> accList)
		{
			var sBuilder = new StringBuilder();
			sBuilder.Append("<rows>");
			foreach (var acc in accList)
			{
				sBuilder.Append("<PanchayatLGD> <PanchayatName>" + SecurityElement.Escape(acc.PanchayatName) + "</PanchayatName><PanchayatLGDCode>" + acc.PanchayatLGDCode.ToString() + "</PanchayatLGDCode><BlockLGDcode>" + acc.BlockLGDcode.ToString() + "</BlockLGDcode><StateLGDCode>" + acc.StateLGDcode.ToString() + "</StateLGDCode><DistrictLGDcode>" + acc.DistrictLGDcode.ToString() + "</DistrictLGDcode></PanchayatLGD>");
			}
			sBuilder.Append("</rows>");

			return sBuilder.ToString();
		}


	}
	/// <summary>
	/// Json.NET fills these properties by name and matches names case-insensitively by default, so
	/// StateLGDcode also binds a JSON key spelled StateLGDCode.
	/// </summary>
	public class StateLgdcode
	{
		/// <summary>
		/// The id fields of these code classes are never written into the XML; only names and codes
		/// are.
		/// </summary>
		public int StateLgdcodeid { get; set; }
		public string StateName { get; set; }
		public int StateLGDcode { get; set; }
	}

	public class DistrictLgdcode
	{
		public int DistrictLgdcodeid { get; set; }
		public string DistrictName { get; set; }
		public int DistrictLGDcode { get; set; }
		public int StateLGDcode { get; set; }
	}
	public class BlockLgdcode
	{
		public int BlockLgdcodeid { get; set; }
		public string BlockName { get; set; }
		public int BlockLGDcode { get; set; }
		public int StateLGDcode { get; set; }
		public int DistrictLGDcode { get; set; }
	}
	public class PanchayatLGDcode
	{

		
		public int PanchayatLgdcodeid { get; set; }
		public string PanchayatName { get; set; }
		public int PanchayatLGDCode { get; set; }
		public int BlockLGDcode { get; set; }
		public int DistrictLGDcode { get; set; }
		public int StateLGDcode { get; set; }
	}

	/// <summary>
	/// Every field is a string, including counts such as NbOfTxs and the timestamp CreDtTm, so
	/// numbers and dates arrive as text.
	/// </summary>
	public class Response
	{
		public string AckMsgId { get; set; }
		public string OrgMsgId { get; set; }
		public string NbOfTxs { get; set; }
		public string OrgNbOfTxs { get; set; }
		public string BatchId { get; set; }
		public string CreDtTm { get; set; }
		public string GrpSts { get; set; }
		public string RsCd { get; set; }
		public string RsnAddtlInf { get; set; }
	}

	public class ResponseAck
	{
		public string EndtoEndID { get; set; }
		public string PrtryId { get; set; }
		public string MIVIVOId { get; set; }
		public string TxSts { get; set; }
		public string RsnCd { get; set; }
		public string RsnAddtlInf { get; set; }
	}



	/// <summary>
	/// Each level of this tree is created by a property initializer. A new PFMSresponse therefore
	/// already holds DbtPaymentStatusAck, CstmrPmtAckRpt, its three children and their StsRsnInf,
	/// Rsn and Prtry objects, so a leaf such as TxInfAndSts.TxSts can be set without null checks.
	/// </summary>
	public class PFMSresponse
	{
		public DbtPaymentStatusAck DbtPaymentStatusAck { get; set; } = new DbtPaymentStatusAck();
	}

	public class GrpHdr1
	{
		public string MsgId { get; set; }
		public string CreDtTm { get; set; }
		public string NbOfTxs { get; set; }
		public string Src { get; set; }
		public string Dest { get; set; }
	}

	public class Rsn
	{
		public string Cd { get; set; }
		public string AddtlInf { get; set; }
	}

	public class StsRsnInf
	{
		public Rsn Rsn { get; set; } = new Rsn();
	}

	public class OrgnlGrpInfAndSts1
	{
		public string OrgnlMsgId { get; set; }
		public string OrgnlPmtInfId { get; set; }
		public string OrgnlNbOfTxs { get; set; }
		public string GrpSts { get; set; }
		public StsRsnInf StsRsnInf { get; set; } = new StsRsnInf();
	}

	public class Prtry
	{
		public string Id { get; set; }
	}

	public class TxInfAndSts1
	{
		public string OrgnlEndToEndId { get; set; }
		public string MIVIVOId { get; set; }
		public string TxSts { get; set; }
		public Prtry Prtry { get; set; } = new Prtry();
		public StsRsnInf StsRsnInf { get; set; } = new StsRsnInf();
	}

	public class OrgnlPmtInfAndSts
	{
		/// <summary>
		/// Holds a single TxInfAndSts1 rather than a collection.
		/// </summary>
		public TxInfAndSts1 TxInfAndSts { get; set; } = new TxInfAndSts1();
	}

	public class CstmrPmtAckRpt
	{
		public GrpHdr1 GrpHdr { get; set; } = new GrpHdr1();
		public OrgnlGrpInfAndSts1 OrgnlGrpInfAndSts { get; set; } = new OrgnlGrpInfAndSts1();
		public OrgnlPmtInfAndSts OrgnlPmtInfAndSts { get; set; } = new OrgnlPmtInfAndSts();
	}

	public class DbtPaymentStatusAck
	{
		public CstmrPmtAckRpt CstmrPmtAckRpt { get; set; } = new CstmrPmtAckRpt();
		public string Xmlns { get; set; }
		public string Text { get; set; }
		


	}

	/// <summary>
	/// isLatest is an int flag rather than a bool.
	/// </summary>
	public class PPAVerificationModel 
	{

	    public string BatchID { get;set; }
       public int isLatest { get; set; }
       public string FileName { get; set; }
       public string FolderPath { get; set; }
       public string msg { get; set; }
	}


}
