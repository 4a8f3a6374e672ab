/*
 * Reads and saves sweep charge setups through Oracle stored procedures, and maps the result rows
 * into SweepChargesModel, SweepChargesClass, FrequencyTypecls, graph and customer models. Every
 * method follows the same path: it assigns a new OracleCommand to the shared cmd field, adds the
 * procedure's parameters (some end with an output RefCursor named v_cursor), passes the procedure
 * name and command to ClsOracleDataBase, and maps the returned DataTable or DataSet by column
 * name. The two lookup-by-id methods and the save method first pass string identifiers through
 * clsEncr.DecryptStringAES, then parse them as integers. Every method rethrows any exception it
 * catches, so callers see the data-layer or conversion error.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace LMSBankApi.OracleServices
{

    public class SweepChargesMasterOrclBAL
    {
        /// <summary>
        /// Each method replaces this with a new OracleCommand before adding parameters, so
        /// parameters from an earlier call on the same instance never carry over. The field holds
        /// whichever command ran last.
        /// </summary>
        OracleCommand cmd;

        /// <summary>
        /// Returns every charge type as an id and name pair. When the procedure yields no rows, the
        /// empty list created above is returned, not null.
        /// </summary>
        public List<SweepChargesModel> GetChargeTypedata()
        {
            List<SweepChargesModel> sweepChargesMasters = new List<SweepChargesModel>();
            try
            {
                // This command is sent with no parameters, unlike the id-based lookups below.
                cmd = new OracleCommand();

                DataTable dt = ClsOracleDataBase.GetDataTable("UDPGetChageTypedata", cmd, "getChargeType");

                if (dt.Rows.Count > 0)
                {
                    // Convert.ToInt32 throws on a DBNull SweepChargeId, so each returned row must
                    // carry an id.
                    sweepChargesMasters = dt.Rows.Cast<DataRow>().Select(dr => new SweepChargesModel
                    {
                        SweepChargeId = Convert.ToInt32(dr["SweepChargeId"]),
                        SweepChargeType = dr["SweepChargeType"].ToString(),
                    }).ToList();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return sweepChargesMasters;
        }

        /// <summary>
        /// Loads one customer's charge setup for a charge type and picks between two shapes by
        /// ChargesMethod. isPayemnts and isInterest go to the procedure unchanged. SweepCharges and
        /// sweepChargeLsts are created up front, so an empty result returns default values rather
        /// than nulls.
        /// </summary>
        public SweepChargesClass GetChargeTypeById(string chargeTypeId, string customerID, int isPayemnts, int isInterest)
        {
            SweepChargesClass sweepChargesClass = new SweepChargesClass();
            sweepChargesClass.SweepCharges = new SweepChargesModel();
            sweepChargesClass.sweepChargeLsts = new List<SweepChargeLst>();
            DataTable dt = new DataTable();
            try
            {
                clsEncr obj = new clsEncr();
                // The ids are decrypted before Convert.ToInt32 below, so the caller must pass the
                // encrypted form. A decrypted value that is not numeric makes Convert.ToInt32
                // throw FormatException.
                chargeTypeId = obj.DecryptStringAES(chargeTypeId);
                customerID = obj.DecryptStringAES(customerID);
                cmd = new OracleCommand();

                cmd.Parameters.Add("v_ChargeTypeId", OracleDbType.Int32).Value = Convert.ToInt32(chargeTypeId);
                cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(customerID);
                cmd.Parameters.Add("v_isPayemnts", OracleDbType.Int32).Value = isPayemnts;
                cmd.Parameters.Add("v_isInterest", OracleDbType.Int32).Value = isInterest;
                // The result rows come back through this output cursor parameter.
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                dt = ClsOracleDataBase.GetDataTable("UDPGetChargeTypeById", cmd, "GetChargeTypeById");

                if (dt.Rows.Count > 0)
                {
                    // When ChargesMethod is "2", header fields come from the first row and every
                    // row adds one FromRange/ToRange/Rate entry. For any other value only a single
                    // Rate is read, and sweepChargeLsts stays empty.
                    if (dt.Rows[0]["ChargesMethod"].ToString() == "2")
                    {
                        sweepChargesClass.SweepCharges.SweepChargeId = Convert.ToInt32(dt.Rows[0]["SweepChargeId"]);
                        sweepChargesClass.SweepCharges.CustomerId = Convert.ToInt32(dt.Rows[0]["CustomerId"]);
                        sweepChargesClass.SweepCharges.ChargesMethod = Convert.ToString(dt.Rows[0]["ChargesMethod"]);
                        sweepChargesClass.SweepCharges.FrequencyId = Convert.ToInt32(dt.Rows[0]["Frequency"]);
                        sweepChargesClass.SweepCharges.TypeId = Convert.ToInt32(dt.Rows[0]["Type"]);
                        sweepChargesClass.SweepCharges.RangeType = dt.Rows[0]["rangetype"].ToString();
                        sweepChargesClass.SweepCharges.Status = dt.Rows[0]["status"].ToString();
                        sweepChargesClass.SweepCharges.RequestType = dt.Rows[0]["RequestType"].ToString();
                        sweepChargesClass.SweepCharges.ReviewStatus = Convert.ToInt32(dt.Rows[0]["reviewstatus"]);
                        sweepChargesClass.SweepCharges.CreatedBy = Convert.ToInt32(dt.Rows[0]["createdby"]);
                        sweepChargesClass.SweepCharges.UpdatedBy = Convert.ToInt32(dt.Rows[0]["updatedby"]);
                        // Example: three rows (0–1000 at 5, 1001–5000 at 10, 5001–10000 at 15)
                        // give three SweepChargeLst entries in row order, each keeping the Rate as
                        // text in Total. A DBNull FromRange or ToRange makes Convert.ToInt32
                        // throw.
                        sweepChargesClass.sweepChargeLsts = dt.Rows.Cast<DataRow>().Select(dr => new SweepChargeLst
                        {
                            FromRange = Convert.ToInt32(dr["FromRange"]),
                            ToRange = Convert.ToInt32(dr["ToRange"]),
                            Total = Convert.ToString(dr["Rate"])
                        }).ToList();


                        // Both branches read ChargeAccountNumber and IsMennualChargeAllowed from
                        // the first row.
                        sweepChargesClass.SweepCharges.ChargeAccountNumber = dt.Rows[0]["ChargeAccountNumber"].ToString();
                        sweepChargesClass.SweepCharges.IsMennualChargeAllowed = Convert.ToInt32(dt.Rows[0]["IsMennualChargeAllowed"]);
                    }
                    else
                    {
                        sweepChargesClass.SweepCharges.SweepChargeId = Convert.ToInt32(dt.Rows[0]["SweepChargeId"]);
                        sweepChargesClass.SweepCharges.CustomerId = Convert.ToInt32(dt.Rows[0]["CustomerId"]);
                        sweepChargesClass.SweepCharges.ChargesMethod = Convert.ToString(dt.Rows[0]["ChargesMethod"]);
                        // Here the single Rate is stored on SweepCharges itself instead of in the
                        // range list, and Frequency, Type and rangetype are not read.
                        sweepChargesClass.SweepCharges.Rate = Convert.ToString(dt.Rows[0]["Rate"]);
                        sweepChargesClass.SweepCharges.Status = dt.Rows[0]["status"].ToString();
                        sweepChargesClass.SweepCharges.RequestType = dt.Rows[0]["RequestType"].ToString();
                        sweepChargesClass.SweepCharges.ReviewStatus = Convert.ToInt32(dt.Rows[0]["reviewstatus"]);
                        sweepChargesClass.SweepCharges.CreatedBy = Convert.ToInt32(dt.Rows[0]["createdby"]);
                        sweepChargesClass.SweepCharges.UpdatedBy = Convert.ToInt32(dt.Rows[0]["updatedby"]);
                        sweepChargesClass.SweepCharges.ChargeAccountNumber = dt.Rows[0]["ChargeAccountNumber"].ToString();
                        sweepChargesClass.SweepCharges.IsMennualChargeAllowed = Convert.ToInt32(dt.Rows[0]["IsMennualChargeAllowed"]);
                    }                   

                }
            }
            catch (Exception)
            {
                throw;
            }
            return sweepChargesClass;
        }

        /// <summary>
        /// Sends the whole charge setup to UDPAddSweepChargesDetails and returns the first result
        /// row joined with a tilde. For example, CurrID 42 and Message "Saved" give "42~Saved".
        /// </summary>
        public string SaveSweepChargesDetails(SweepChargesClass chargesModel)
        {
            string result = "0";
            try
            {
                clsEncr obj = new clsEncr();
                // Only UserId is decrypted here. SweepChargeId and CustomerId are sent as the
                // numeric values already in the model.
                string UserId = obj.DecryptStringAES(chargesModel.SweepCharges.UserId);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_SweepChargesId", OracleDbType.Int32).Value = chargesModel.SweepCharges.SweepChargeId;
                cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = chargesModel.SweepCharges.CustomerId;
                cmd.Parameters.Add("v_ChargeType", OracleDbType.Varchar2).Value = chargesModel.SweepCharges.ChargesMethod;
                cmd.Parameters.Add("v_Rate", OracleDbType.Varchar2).Value = chargesModel.SweepCharges.Rate;
                // xmlFlatRange is sent as given, as one Varchar2 value; this method does not build
                // it from sweepChargeLsts.
                cmd.Parameters.Add("v_XmlFlatRange", OracleDbType.Varchar2).Value = chargesModel.SweepCharges.xmlFlatRange;
                cmd.Parameters.Add("v_Frequency", OracleDbType.Int32).Value = chargesModel.SweepCharges.FrequencyId;
                cmd.Parameters.Add("v_Type", OracleDbType.Int32).Value = chargesModel.SweepCharges.TypeId;
                cmd.Parameters.Add("v_UserId", OracleDbType.Int32).Value = Convert.ToInt32(UserId);
                // RangeType and Status are strings in the model and are parsed here. A null string
                // becomes 0, and non-numeric text throws FormatException.
                cmd.Parameters.Add("v_rangeType", OracleDbType.Int32).Value = Convert.ToInt32(chargesModel.SweepCharges.RangeType);
                cmd.Parameters.Add("v_Status", OracleDbType.Int32).Value = Convert.ToInt32(chargesModel.SweepCharges.Status);
                cmd.Parameters.Add("v_ReviewStatus", OracleDbType.Int32).Value = chargesModel.SweepCharges.ReviewStatus;
                cmd.Parameters.Add("v_isPayments", OracleDbType.Int32).Value = chargesModel.isPayments;
                cmd.Parameters.Add("v_isInterest", OracleDbType.Int32).Value = chargesModel.isInterest;
                cmd.Parameters.Add("v_ChargeAccountNumber", OracleDbType.Varchar2).Value = chargesModel.SweepCharges.ChargeAccountNumber;
                cmd.Parameters.Add("v_IsMennualChargeAllowed", OracleDbType.Int32).Value = chargesModel.SweepCharges.IsMennualChargeAllowed;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataSet ds = ClsOracleDataBase.GetDataSet("UDPAddSweepChargesDetails", cmd);
                // Only the first row of the first table is read, so a result with no table or no
                // row throws here rather than returning the initial "0".
                result = ds.Tables[0].Rows[0]["CurrID"].ToString() + "~" + ds.Tables[0].Rows[0]["Message"].ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Loads the frequency list and the type list from one procedure call that returns two
        /// tables. Each list maps TypeMasterDataId and TypeMasterDataValue into its own pair of
        /// model fields.
        /// </summary>
        public FrequencyTypecls GetFrequencyAndTypeData()
        {
            FrequencyTypecls frequencyTypecls = new FrequencyTypecls();
            frequencyTypecls.frequencylst = new List<SweepChargesModel>();
            frequencyTypecls.typelst = new List<SweepChargesModel>();
            DataSet ds = new DataSet();
            try
            {
                cmd = new OracleCommand();

                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                // The DataSet must hold at least two tables, because ds.Tables[1] throws if only
                // one comes back.
                ds = ClsOracleDataBase.GetDataSet("UDPGetFrequencyAndType", cmd);
                System.Data.DataTable dt = ds.Tables[0];
                System.Data.DataTable dt1 = ds.Tables[1];

                // Both lists are filled only when both tables have rows. If either table is empty,
                // both stay as the empty lists created above.
                if (dt.Rows.Count > 0 && dt1.Rows.Count > 0)
                {
                    frequencyTypecls.frequencylst = dt.Rows.Cast<DataRow>().Select(dr => new SweepChargesModel
                    {
                        FrequencyId = Convert.ToInt32(dr["TypeMasterDataId"]),
                        Frequency = dr["TypeMasterDataValue"].ToString(),
                    }).ToList();

                    frequencyTypecls.typelst = dt1.Rows.Cast<DataRow>().Select(dr => new SweepChargesModel
                    {
                        TypeId = Convert.ToInt32(dr["TypeMasterDataId"]),
                        TypeName = dr["TypeMasterDataValue"].ToString(),
                    }).ToList();

                }
            }
            catch (Exception)
            {
                throw;
            }
            return frequencyTypecls;
        }

        /// <summary>
        /// Returns the first column of the first row as text. When the procedure returns no rows it
        /// returns an empty string, and a DBNull cell gives an empty string as well.
        /// </summary>
        public string GetPaymentsChargesReviewStatus(int id, int isPayments, int isInterest)
        {
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("p_id", OracleDbType.Int32).Value = id;
                cmd.Parameters.Add("p_isPayments", OracleDbType.Int32).Value = isPayments;
                cmd.Parameters.Add("p_isInterest", OracleDbType.Int32).Value = isInterest;

                DataTable dtble = ClsOracleDataBase.GetDataTable("GetPaymentsChargesReviewStatus", cmd, "");
                if (dtble.Rows.Count != 0)
                {
                    return dtble.Rows[0][0].ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public int PerSweepCharges(string userId, int customerId, DateTime? fromDate, DateTime? toDate)
        {
            try
            {
                int count = 0;
                cmd = new OracleCommand();
                // userId is parsed before it is sent: null becomes 0 and non-numeric text throws
                // FormatException. These parameters are added by name and value, so the provider
                // infers each type from the value.
                cmd.Parameters.Add("@UserId", Convert.ToInt32(userId));
                cmd.Parameters.Add("@CustomerId", customerId);
                cmd.Parameters.Add("@FromDate", fromDate);
                cmd.Parameters.Add("@Todate", toDate);
                cmd.Parameters.Add("@charge", true);
                // The count comes back through this Int32 output parameter.
                cmd.Parameters.Add("@TotalCount", OracleDbType.Int32);
                cmd.Parameters["@TotalCount"].Direction = ParameterDirection.Output;
                DataSet dt = ClsOracleDataBase.GetDataSet("PerSweepCharges", cmd);

                // The output value is read only after GetDataSet has run the procedure.
                count = Convert.ToInt32(cmd.Parameters["@TotalCount"].Value);
                return count;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns transfer figures for one customer and type, one entry per row holding
        /// SweepMethod, WDays, DayOrder and BalanceTransfer.
        /// </summary>
        public List<SweepTransGraphData> GetSweepTransGraphData(int customerId, int type)
        {
            List<SweepTransGraphData> lst = new List<SweepTransGraphData>();
            try
            {
                cmd = new OracleCommand();
                cmd.Parameters.Add("@CustomerId", customerId);
                cmd.Parameters.Add("@Type", type);

                DataTable dt = ClsOracleDataBase.GetDataTable("UDPGetSweepTransGraphData", cmd, "SweepCharge");

                // An empty result returns the empty list created above. A DBNull DayOrder or
                // BalanceTransfer makes its conversion throw.
                if (dt.Rows.Count > 0)
                {
                    lst = dt.Rows.Cast<DataRow>().Select(dr => new SweepTransGraphData
                    {
                        SweepMethod = dr["SweepMethod"].ToString(),
                        WDays = dr["WDays"].ToString(),
                        DayOrder = Convert.ToInt32(dr["DayOrder"]),
                        BalanceTransfer = Convert.ToDouble(dr["BalanceTransfer"])
                    }).ToList();
                }
            }
            catch
            {
                throw;
            }
            return lst;
        }

        /// <summary>
        /// Lists the customers returned for the given user id. CustPkId and CustomerName are kept
        /// as strings, and the ChargeType column goes into SweepChargeType.
        /// </summary>
        public List<CustomerModel> GetCustomerListForSweepCharges(string UserId)
        {
            List<CustomerModel> customers = new List<CustomerModel>();
            try
            {
                cmd = new OracleCommand();
                // Convert.ToInt32 turns a null UserId into 0 and throws FormatException on
                // non-numeric text.
                cmd.Parameters.Add("@UserId", Convert.ToInt32(UserId));
                DataTable dt = ClsOracleDataBase.GetDataTable("GetCustomerListForSweepCharges", cmd, "CustomerMaster");

                if (dt.Rows.Count > 0)
                {
                    customers = dt.Rows.Cast<DataRow>().Select(dr => new CustomerModel
                    {
                        CustPkId = dr["CustPkId"].ToString(),
                        CustomerName = dr["CustomerName"].ToString(),
                        SweepChargeType = dr["ChargeType"].ToString()
                    }).ToList();
                }
            }
            catch
            {
                throw;
            }
            return customers;
        }

        /// <summary>
        /// Performs the same lookup as GetChargeTypeById, with the same decrypt-then-parse handling
        /// of the ids, but against UDPGetEditedSweepChargeMasterById. It reads approval state and
        /// effective date instead of status, request type, review status and creator fields.
        /// </summary>
        public SweepChargesClass fnGetEditedSweepChargeTypeById(string chargeTypeId, string customerID, int isPayments, int isInterest)
        {
            SweepChargesClass sweepChargesClass = new SweepChargesClass();
            sweepChargesClass.SweepCharges = new SweepChargesModel();
            sweepChargesClass.sweepChargeLsts = new List<SweepChargeLst>();
            DataTable dt = new DataTable();
            try
            {
                clsEncr obj = new clsEncr();
                chargeTypeId = obj.DecryptStringAES(chargeTypeId);
                customerID = obj.DecryptStringAES(customerID);
                cmd = new OracleCommand();
                cmd.Parameters.Add("v_ChargeTypeId", OracleDbType.Int32).Value = Convert.ToInt32(chargeTypeId);
                cmd.Parameters.Add("v_CustomerId", OracleDbType.Int32).Value = Convert.ToInt32(customerID);
                cmd.Parameters.Add("v_isPayments", OracleDbType.Int32).Value = isPayments;
                cmd.Parameters.Add("v_isInterest", OracleDbType.Int32).Value = isInterest;
                cmd.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                dt = ClsOracleDataBase.GetDataTable("UDPGetEditedSweepChargeMasterById", cmd, "GetChargeTypeById");

                if (dt.Rows.Count > 0)
                {
                    // The same ChargesMethod "2" split applies: the range branch fills
                    // sweepChargeLsts from every row, while the other branch reads a single Rate.
                    if (dt.Rows[0]["ChargesMethod"].ToString() == "2")
                    {
                        sweepChargesClass.SweepCharges.SweepChargeId = Convert.ToInt32(dt.Rows[0]["SweepChargeId"]);
                        sweepChargesClass.SweepCharges.CustomerId = Convert.ToInt32(dt.Rows[0]["CustomerId"]);
                        sweepChargesClass.SweepCharges.ChargesMethod = Convert.ToString(dt.Rows[0]["ChargesMethod"]);
                        sweepChargesClass.SweepCharges.FrequencyId = Convert.ToInt32(dt.Rows[0]["Frequency"]);
                        sweepChargesClass.SweepCharges.TypeId = Convert.ToInt32(dt.Rows[0]["Type"]);
                        sweepChargesClass.SweepCharges.RangeType = dt.Rows[0]["rangetype"].ToString();
                        // isapproved arrives as a number: any nonzero value becomes true, 0
                        // becomes false, and DBNull throws. witheffectdate is kept in the column's
                        // default string form.
                        sweepChargesClass.SweepCharges.IsApproved = Convert.ToBoolean(Convert.ToInt32(dt.Rows[0]["isapproved"]));
                        sweepChargesClass.SweepCharges.WithEffectDate = dt.Rows[0]["witheffectdate"].ToString();
                        sweepChargesClass.sweepChargeLsts = dt.Rows.Cast<DataRow>().Select(dr => new SweepChargeLst
                        {
                            FromRange = Convert.ToInt32(dr["FromRange"]),
                            ToRange = Convert.ToInt32(dr["ToRange"]),
                            Total = Convert.ToString(dr["Rate"])
                        }).ToList();

                        sweepChargesClass.SweepCharges.ChargeAccountNumber = dt.Rows[0]["ChargeAccountNumber"].ToString();
                        sweepChargesClass.SweepCharges.IsMennualChargeAllowed = Convert.ToInt32(dt.Rows[0]["IsMennualChargeAllowed"]);
                    }
                    else
                    {
                        sweepChargesClass.SweepCharges.SweepChargeId = Convert.ToInt32(dt.Rows[0]["SweepChargeId"]);
                        sweepChargesClass.SweepCharges.CustomerId = Convert.ToInt32(dt.Rows[0]["CustomerId"]);
                        sweepChargesClass.SweepCharges.ChargesMethod = Convert.ToString(dt.Rows[0]["ChargesMethod"]);
                        sweepChargesClass.SweepCharges.Rate = Convert.ToString(dt.Rows[0]["Rate"]);
                        // This flat branch reads the same approval and date columns as the range
                        // branch, plus the single Rate.
                        sweepChargesClass.SweepCharges.IsApproved =Convert.ToBoolean(Convert.ToInt32(dt.Rows[0]["isapproved"]));
                        sweepChargesClass.SweepCharges.WithEffectDate = dt.Rows[0]["witheffectdate"].ToString();
                        sweepChargesClass.SweepCharges.ChargeAccountNumber = dt.Rows[0]["ChargeAccountNumber"].ToString();
                        sweepChargesClass.SweepCharges.IsMennualChargeAllowed = Convert.ToInt32(dt.Rows[0]["IsMennualChargeAllowed"]);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return sweepChargesClass;
        }
    }
}
