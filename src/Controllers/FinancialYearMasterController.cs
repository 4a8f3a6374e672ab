/*
 * Reads the financial year master list from Oracle through ClsOracleDataBase.GetDataSet and maps
 * the first result table into FinancialYearData objects. A non-empty result gives 200 with the
 * list, and a missing or empty result gives 404. Any exception, including a conversion failure
 * while mapping, becomes a 500 response.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Web.Http;
using LMSBankApi.DAL;
using LMSBankApi.Models;
using Oracle.ManagedDataAccess.Client;

namespace LMSBankApi.Controllers
{
    [RoutePrefix("api/FinancialYear")]
    [Authorize]
    public class FinancialYearMasterController : ApiController
    {
        [HttpGet]
        [Route("GetFinancialYearData")]
        public IHttpActionResult GetFinancialYearData()
        {
            try
            {
                OracleCommand cmd = new OracleCommand();
                // The rows come back through this ref cursor output parameter, which is the only
                // parameter set on the command.
                cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                DataSet ds = ClsOracleDataBase.GetDataSet("GETFINANCIALYEARMASTERDATA", cmd);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // ID and ISCURRENTFY must hold values Convert.ToInt32 accepts, while the date
                    // columns are returned as the text ToString gives, not parsed.
                    List<FinancialYearData> FinancialYearDataList = ds.Tables[0].Rows.Cast<DataRow>().Select(row => new FinancialYearData
                    {
                        FinancialYearId = Convert.ToInt32(row["ID"]),
                        FinancialYearName = row["NAME"].ToString(),
                        StartDate = row["STARTDATE"].ToString(),
                        EndDate = row["ENDDATE"].ToString(),
                        CurrentFY = Convert.ToInt32(row["ISCURRENTFY"])
                    }).ToList();
                    return Ok(FinancialYearDataList);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
