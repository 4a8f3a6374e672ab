/*
 * Provides lookups and a save for payment charge settings. Each method sends parameters to a
 * stored procedure through clsDatabase and maps the rows or output parameters it gets back into
 * model objects. The methods share one SqlCommand field, and each call replaces it before use.
 * Reads return empty lists or default-filled models when no rows come back. Every caught exception
 * is rethrown to the caller.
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
    public class PaymentChargesBAL
    {
        /// <summary>
        /// Shared by every method. Each method assigns a new SqlCommand here before adding
        /// parameters, so parameters from an earlier call never carry into the next procedure call.
        /// </summary>
        SqlCommand cmd;
        /// <summary>
        /// Maps each returned row to a PaymentChargeId and PaymentChargeType pair. If no rows come
        /// back, the result is the empty list created at the start, never null.
        /// </summary>
        public List<PaymentChargesModel> GetChargeTypedata()
        {
            List<PaymentChargesModel> getPaymentCharges = new List<PaymentChargesModel>();

            try
            {

                cmd = new SqlCommand();
                DataTable dt = clsDatabase.GetDataTable("UDPGetChageTypedata", cmd, "getChargeType");
                if (dt.Rows.Count > 0)
                {
                    getPaymentCharges = (from DataRow dr in dt.Rows
                                         select new PaymentChargesModel()
                                         {
                                             PaymentChargeId = Convert.ToInt32(dr["PaymentChargeId"]),
                                             PaymentChargeType = dr["PaymentChargeType"].ToString(),
                                         }).ToList();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return getPaymentCharges;
        }

        /// <summary>
        /// Returns a container whose PaymentCharges model and range list are set up first. With no
        /// matching row, the caller gets a model with default values (PaymentChargeId 0) and an
        /// empty list instead of null.
        /// </summary>
        public PaymentChargesClass GetChargeTypeById(int chargeTypeId, int customerID)
        {
            PaymentChargesClass getPaymentCharges = new PaymentChargesClass();
            getPaymentCharges.PaymentCharges = new PaymentChargesModel();
            getPaymentCharges.paymentChargeLsts = new List<PaymentChargeLst>();
            DataTable dt = new DataTable();

            try
            {

                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@ChargeTypeId", chargeTypeId);
                cmd.Parameters.AddWithValue("@CustomerId", customerID);
                dt = clsDatabase.GetDataTable("UDPGetChargeTypeById", cmd, "GetChargeTypeById");

                if (dt.Rows.Count > 0)
                {
                    // The first row's ChargesMethod chooses the layout. When it is exactly "2",
                    // Frequency and Type are read from row 0, and every row becomes one
                    // FromRange/ToRange/Rate band. For example, three returned rows give one
                    // header and three bands. Any other value is read as a single Rate from row 0,
                    // and the band list stays empty.
                    if (dt.Rows[0]["ChargesMethod"].ToString() == "2")
                    {
                        getPaymentCharges.PaymentCharges.PaymentChargeId = Convert.ToInt32(dt.Rows[0]["PaymentChargeId"]);
                        getPaymentCharges.PaymentCharges.CustomerId = Convert.ToInt32(dt.Rows[0]["CustomerId"]);
                        getPaymentCharges.PaymentCharges.ChargesMethod = Convert.ToString(dt.Rows[0]["ChargesMethod"]);
                        getPaymentCharges.PaymentCharges.FrequencyId = Convert.ToInt32(dt.Rows[0]["Frequency"]);
                        getPaymentCharges.PaymentCharges.TypeId = Convert.ToInt32(dt.Rows[0]["Type"]);
                        getPaymentCharges.paymentChargeLsts = (from DataRow dr in dt.Rows
                                                               select new PaymentChargeLst()
                                                               {
                                                                   // The Rate column goes into Total as a string.
                                                                   // FromRange and ToRange must convert to Int32, or
                                                                   // the whole call throws.
                                                                   FromRange = Convert.ToInt32(dr["FromRange"]),
                                                                   ToRange = Convert.ToInt32(dr["ToRange"]),
                                                                   Total = Convert.ToString(dr["Rate"]),
                                                               }).ToList();
                    }
                    else
                    {
                        getPaymentCharges.PaymentCharges.PaymentChargeId = Convert.ToInt32(dt.Rows[0]["PaymentChargeId"]);
                        getPaymentCharges.PaymentCharges.CustomerId = Convert.ToInt32(dt.Rows[0]["CustomerId"]);
                        getPaymentCharges.PaymentCharges.ChargesMethod = Convert.ToString(dt.Rows[0]["ChargesMethod"]);
                        getPaymentCharges.PaymentCharges.Rate = Convert.ToString(dt.Rows[0]["Rate"]);
                    }


                }
            }
            catch (Exception)
            {
                throw;
            }
            return getPaymentCharges;
        }


        /// <summary>
        /// Sends the flat Rate and the xmlFlatRange value together, along with frequency, type and
        /// user.
        /// </summary>
        public int SavePaymentChargesDetails(PaymentChargesClass chargesModel)
        {

            int retId = 0;
            try
            {

                cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@PaymentChargesId", chargesModel.PaymentCharges.PaymentChargeId);
                cmd.Parameters.AddWithValue("@CustomerId", chargesModel.PaymentCharges.CustomerId);
                cmd.Parameters.AddWithValue("@ChargeType", chargesModel.PaymentCharges.ChargesMethod);
                cmd.Parameters.AddWithValue("@Rate", chargesModel.PaymentCharges.Rate);
                cmd.Parameters.AddWithValue("@XmlFlatRange", chargesModel.PaymentCharges.xmlFlatRange);
                cmd.Parameters.AddWithValue("@Frequency", chargesModel.PaymentCharges.FrequencyId);
                cmd.Parameters.AddWithValue("@Type", chargesModel.PaymentCharges.TypeId);
                cmd.Parameters.AddWithValue("@UserId", chargesModel.PaymentCharges.UserId);
                cmd.Parameters.AddWithValue("@retID", SqlDbType.Int).Direction = ParameterDirection.Output;
                clsDatabase.GetDataSet("UDPAddPaymentChargesDetails", cmd);
                // Output parameter values are filled in only after the procedure runs, so this
                // read must come after GetDataSet.
                retId = Convert.ToInt32(cmd.Parameters["@retID"].Value);

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return retId;
        }

        public List<CustomerModel> GetCustomerListForPaymentCharges(string UserId)
        {
            List<CustomerModel> _CustomerModel = new List<CustomerModel>();


            try
            {
                cmd = new SqlCommand();
                // The string id is converted before any database call. A non-numeric value throws
                // FormatException, and a null string converts to 0.
                cmd.Parameters.AddWithValue("@UserId", Convert.ToInt32(UserId));
                DataTable dt = clsDatabase.GetDataTable("GetCustomerListForSweepCharges", cmd, "CustomerMaster");
                if (dt.Rows.Count > 0)
                {
                    _CustomerModel = (from DataRow dr in dt.Rows
                                      select new CustomerModel()
                                      {
                                          // The ChargeType column is stored in the model's
                                          // SweepChargeType property.
                                          CustPkId = dr["CustPkId"].ToString(),
                                          CustomerName = dr["CustomerName"].ToString(),
                                          SweepChargeType = dr["ChargeType"].ToString()

                                      }).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return _CustomerModel;
        }


    }
}
