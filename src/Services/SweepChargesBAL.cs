/*
 * Reads and saves sweep-charge settings. Each public method puts a fresh SqlCommand in the shared
 * cmd field, adds its parameters, runs one named routine through clsDatabase, and maps the
 * returned DataTable or DataSet rows into model objects. Empty results give empty lists or
 * default-filled objects rather than null. The save method reports back through an output
 * parameter that is read after the call completes. Each method rethrows any database or conversion
 * error to its caller.
 */
using LMSBankApi.DAL;
using LMSBankApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace LMSBankApi.Services
{
    public class SweepChargesBAL
    {
        /// <summary>
        /// Shared by every method, and each method replaces it with a new SqlCommand first, so
        /// parameters from an earlier call are never carried into the next.
        /// </summary>
        SqlCommand cmd;
        /// <summary>
        /// Returns every charge type as id/name pairs. An empty result set yields an empty list,
        /// and a non-numeric SweepChargeId throws from Convert.ToInt32 and is rethrown.
        /// </summary>
        public List<SweepChargesModel> GetChargeTypedata()
        {
            List<SweepChargesModel> lstBalAccount = new List<SweepChargesModel>();
            try
            {
                cmd = new SqlCommand();
                DataTable dt = clsDatabase.GetDataTable("UDPGetChageTypedata", cmd, "getChargeType");
                if (dt.Rows.Count > 0)
                {
                    lstBalAccount = dt.Rows.Cast<DataRow>().Select(dr => new SweepChargesModel
                    {
                        SweepChargeId = Convert.ToInt32(dr["SweepChargeId"]),
                        SweepChargeType = dr["SweepChargeType"].ToString()
                    }).ToList();
                }
                return lstBalAccount;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the charge settings for one charge type and customer. When no row comes back, the
        /// result keeps its freshly created, empty SweepCharges and list instead of null.
        /// </summary>
        public SweepChargesClass GetChargeTypeById(int chargeTypeId, int customerID)
        {
            SweepChargesClass _charges = new SweepChargesClass()
            {
                SweepCharges = new SweepChargesModel(),
                sweepChargeLsts = new List<SweepChargeLst>()
            };
            DataTable dt = new DataTable();
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@ChargeTypeId", chargeTypeId);
                cmd.Parameters.AddWithValue("@CustomerId", customerID);
                dt = clsDatabase.GetDataTable("UDPGetChargeTypeById", cmd, "GetChargeTypeById");
                if (dt.Rows.Count > 0)
                {
                    // When ChargesMethod is "2", the rows are read as a ranged setup: header
                    // fields come from the first row and every row adds one range entry, so three
                    // returned rows give three FromRange/ToRange/Rate items. Any other method
                    // reads only a single Rate from the first row and leaves the list empty.
                    if(dt.Rows[0]["ChargesMethod"].ToString() == "2")
                    {
                        _charges.SweepCharges.SweepChargeId = Convert.ToInt32(dt.Rows[0]["SweepChargeId"]);
                        _charges.SweepCharges.CustomerId = Convert.ToInt32(dt.Rows[0]["CustomerId"]);
                        _charges.SweepCharges.ChargesMethod = Convert.ToString(dt.Rows[0]["ChargesMethod"]);
                        _charges.SweepCharges.FrequencyId = Convert.ToInt32(dt.Rows[0]["Frequency"]);
                        _charges.SweepCharges.TypeId = Convert.ToInt32(dt.Rows[0]["Type"]);
                        _charges.sweepChargeLsts = dt.Rows.Cast<DataRow>().Select(dr => new SweepChargeLst
                        {
                            FromRange = Convert.ToInt32(dr["FromRange"]),
                            ToRange = Convert.ToInt32(dr["ToRange"]),
                            Total = Convert.ToString(dr["Rate"])
                        }).ToList();
                    }
                    else
                    {
                        _charges.SweepCharges.SweepChargeId = Convert.ToInt32(dt.Rows[0]["SweepChargeId"]);
                        _charges.SweepCharges.CustomerId = Convert.ToInt32(dt.Rows[0]["CustomerId"]);
                        _charges.SweepCharges.ChargesMethod = Convert.ToString(dt.Rows[0]["ChargesMethod"]);
                        _charges.SweepCharges.Rate = Convert.ToString(dt.Rows[0]["Rate"]);
                    }
                }
                return _charges;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public int SaveSweepChargesDetails(SweepChargesClass chargesModel)
        {
            int msg = 0;
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@SweepChargesId", chargesModel.SweepCharges.SweepChargeId);
                cmd.Parameters.AddWithValue("@CustomerId", chargesModel.SweepCharges.CustomerId);
                cmd.Parameters.AddWithValue("@ChargeType", chargesModel.SweepCharges.ChargesMethod);
                cmd.Parameters.AddWithValue("@Rate", chargesModel.SweepCharges.Rate);
                cmd.Parameters.AddWithValue("@XmlFlatRange", chargesModel.SweepCharges.xmlFlatRange);
                cmd.Parameters.AddWithValue("@Frequency", chargesModel.SweepCharges.FrequencyId);
                cmd.Parameters.AddWithValue("@Type", chargesModel.SweepCharges.TypeId);
                cmd.Parameters.AddWithValue("@UserId", chargesModel.SweepCharges.UserId);
                // Registered as an output parameter so its value can be read back from cmd once
                // GetDataSet returns; the returned DataSet itself is not used.
                cmd.Parameters.AddWithValue("@retID", SqlDbType.Int).Direction = ParameterDirection.Output;
                clsDatabase.GetDataSet("UDPAddSweepChargesDetails", cmd);
                msg = Convert.ToInt32(cmd.Parameters["@retID"].Value);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return msg;
        }

        /// <summary>
        /// Fetches both lookup lists in one round trip: table 0 supplies frequencies and table 1
        /// supplies types, both keyed by TypeMasterDataId.
        /// </summary>
        public FrequencyTypecls GetFrequencyAndTypeData()
        {
            FrequencyTypecls lstBalAccountType = new FrequencyTypecls();
            lstBalAccountType.frequencylst = new List<SweepChargesModel>();
            lstBalAccountType.typelst = new List<SweepChargesModel>();
            DataSet dt = new DataSet();
            try
            {
                cmd = new SqlCommand();
                dt = clsDatabase.GetDataSet("UDPGetFrequencyAndType", cmd);
                DataTable dt1 = dt.Tables[0];
                DataTable dt2 = dt.Tables[1];
                // Both lists are filled only together, so if either table is empty both stay empty
                // and a caller never receives frequencies without types. Fewer than two returned
                // tables makes the Tables indexers above throw.
                if (dt1.Rows.Count > 0 && dt2.Rows.Count > 0)
                {
                    lstBalAccountType.frequencylst = dt1.Rows.Cast<DataRow>().Select(dr => new SweepChargesModel
                    {
                        FrequencyId = Convert.ToInt32(dr["TypeMasterDataId"]),
                        Frequency = dr["TypeMasterDataValue"].ToString()
                    }).ToList();
                    lstBalAccountType.typelst = dt2.Rows.Cast<DataRow>().Select(dr => new SweepChargesModel
                    {
                        TypeId = Convert.ToInt32(dr["TypeMasterDataId"]),
                        TypeName = dr["TypeMasterDataValue"].ToString()
                    }).ToList();
                }
                return lstBalAccountType;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns one graph point per row for the given customer and type. DayOrder is carried as
        /// an int beside the WDays text label, and BalanceTransfer is read as a double.
        /// </summary>
        public List<SweepTransGraphData> GetSweepTransGraphData(int customerId,int type)
        {
            List<SweepTransGraphData> lstBalAccount = new List<SweepTransGraphData>();
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@CustomerId", customerId);
                cmd.Parameters.AddWithValue("@Type", type);
                DataTable dt = clsDatabase.GetDataTable("UDPGetSweepTransGraphData", cmd, "SweepCharge");
                if (dt.Rows.Count > 0)
                {
                    lstBalAccount = dt.Rows.Cast<DataRow>().Select(dr => new SweepTransGraphData
                    {
                        SweepMethod = dr["SweepMethod"].ToString(),
                        WDays = dr["WDays"].ToString(),
                        DayOrder = Convert.ToInt32(dr["DayOrder"]),
                        BalanceTransfer = Convert.ToDouble(dr["BalanceTransfer"])
                    }).ToList();
                }
                return lstBalAccount;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// UserId arrives as a string and is converted before binding: null becomes 0, and
        /// non-numeric text throws FormatException, which is rethrown. Each row yields the
        /// customer's id and name, plus its ChargeType column as SweepChargeType.
        /// </summary>
        public List<CustomerModel> GetCustomerListForSweepCharges(string UserId)
        {
            List<CustomerModel> customerModels = new List<CustomerModel>();
            try
            {
                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@UserId", Convert.ToInt32(UserId));
                DataTable dt = clsDatabase.GetDataTable("GetCustomerListForSweepCharges", cmd, "CustomerMaster");
                if (dt.Rows.Count > 0)
                {
                    customerModels = dt.Rows.Cast<DataRow>().Select(dr => new CustomerModel
                    {
                        CustPkId = dr["CustPkId"].ToString(),
                        CustomerName = dr["CustomerName"].ToString(),
                        SweepChargeType = dr["ChargeType"].ToString()
                    }).ToList();
                }
                return customerModels;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
