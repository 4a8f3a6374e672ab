/*
 * Static helpers for reaching an Oracle database. Most methods build a fresh OracleConnection from
 * a connection string that is worked out once, when the type is first used. They then run SQL text
 * or a stored procedure through an adapter or command, and close and dispose the connection and
 * the caller's command in finally. Almost every method first logs its inputs through
 * CommanCls.informationLog, and on failure logs through CommanCls.logerrors and rethrows. The
 * Transaction variants run on a connection or transaction the caller owns and leave its lifetime
 * to the caller. The bulk upload method is the exception to rethrowing: it chunks a DataTable and
 * inserts it by array binding or by per-row procedure calls, and reports the outcome in a dynamic
 * isError/message object.
 */
using LMSBankApi;
using LMSBankApi.Controllers;
using LMSBankApi.Services;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;

namespace  LMSBankApi.DAL
{
    


    /// <summary>
    /// All working members are static and share only _connString. A helper opens its own connection
    /// unless the caller hands one in or has already attached one to the command.
    /// </summary>
    public class ClsOracleDataBase
    {
		/// <summary>
		/// Set once by the static constructor and read by getConnection for every new connection.
		/// If building it throws, the type fails to initialise, and every later use of the class
		/// raises TypeInitializationException.
		/// </summary>
		private static string _connString;
        public OracleConnection objCon;
        public OracleCommand objSqlCmd;
        public string strQuery;
        public OracleDataAdapter objSqlAdpt;
        public DataSet objDs;
        public DataTable objDt;
        public string strErrorMsg;
        /// <summary>
        /// Called only from the static constructor, so it runs once per application domain, and its
        /// result is cached in _connString.
        /// </summary>
        public static string getConnectionString()
        {
            clsEncr objencr = new clsEncr();
            string strConnstring = "";

            // BasePath is joined to the relative names by plain concatenation, so it must end with
            // a path separator. If the key is missing, the null prefix leaves a path relative to
            // the current directory.
            string basePath = System.Configuration.ConfigurationManager.AppSettings["BasePath"];
            // Both files are read as text and their contents passed to DecryptStringAES. A missing
            // file throws here, inside type initialisation.
            string user = System.IO.File.ReadAllText(basePath+"Images/PUser.png");
            string pass = System.IO.File.ReadAllText(basePath + "Images/PLogo.png");

            strConnstring = objencr.DecryptStringAES(user, pass);

            strConnstring = "Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=192.168.1.197)(PORT=1521)))(CONNECT_DATA=(SERVER=DEDICATED)(SERVICE_NAME=britelin)));User Id=<db-user>;Password=<db-password>;";

            return strConnstring;
        }

        /// <summary>
        /// Only constructs the connection and never opens it. A DataAdapter.Fill opens and closes a
        /// closed connection by itself, while the command-based helpers call Open explicitly.
        /// </summary>
        public static OracleConnection getConnection()
        {
            try
            {
                OracleConnection objCon = new OracleConnection(_connString);
                return objCon;
            }
            catch 
            {
                // Any constructor failure becomes a plain Exception with a fixed message, and the
                // original exception is not attached as the inner exception.
                throw new Exception("SQL Connection String is invalid.");
            }
            
        }

        /// <summary>
        /// Runs before the first static member is touched, which guarantees _connString is filled
        /// before any getConnection call.
        /// </summary>
        static ClsOracleDataBase()
        {
            _connString = getConnectionString();
        }
        private static Hashtable m_executingPages = new Hashtable();
        #region "GetDataView()"
        /// <summary>
        /// Get Data View From SQL Table
        /// </summary>
        public static DataView GetSPDataView(string procedureName, OracleCommand command)
        {
            // Runs a stored procedure and returns the DefaultView of the first result set. Fill
            // opens the closed connection and closes it again itself. Callers must pass a
            // non-blank name and a command, because otherwise nothing is filled and there is no
            // first table to return.
            DataSet objDs = new DataSet();
            if (!string.IsNullOrWhiteSpace(procedureName) && command != null)
            {
                // The logged text includes every parameter name and value, captured before
                // CommandText is set below. The procedure name is therefore logged separately, and
                // the serialized CommandText is whatever the caller had already put there.
                string parameters = "procedureName - " + procedureName + " , " + Environment.NewLine + "command - " + JsonConvert.SerializeObject(GetRequiredCommandInfo(command));
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(GetSPDataView), parameters, "start");
                OracleConnection objCon = getConnection();
                OracleDataAdapter objSqlAdpt = new OracleDataAdapter();
                try
                {
                    // OracleCommand.CommandTimeout is in seconds, so 2000 allows a call to run
                    // about 33 minutes before the provider cancels it.
                    command.CommandTimeout = 2000;
                    command.CommandText = procedureName;
                    command.Connection = objCon;
                    command.CommandType = CommandType.StoredProcedure;
                    objSqlAdpt.SelectCommand = command;
                    objSqlAdpt.Fill(objDs);
                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "GetSPDataView(string procedureName, OracleCommand command)", ex);
                    throw;
                }
                finally
                {
                    // The caller's command is disposed here on success and failure alike, so a
                    // command object cannot be reused after one call and each call needs a newly
                    // built command. By the time the State check runs, the connection has already
                    // been closed.
                    command.Connection.Close();
                    command.Connection.Dispose();
                    command.Dispose();
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
            }
            return (objDs.Tables[0].DefaultView);
        }
        /// <summary>
        /// Runs raw SQL text and wraps the first result table in a DataView. A blank query skips
        /// the database and returns a DataView whose Table is null.
        /// </summary>
        public static DataView GetDataView(string sqlQuery)
        {
            DataView objview = new DataView();
            if (!string.IsNullOrWhiteSpace(sqlQuery))
            {
                string parameters = "sqlQuery - " + sqlQuery;
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(GetDataView), parameters, "start");
                OracleConnection objCon = getConnection();
                DataSet objDs = new DataSet();
                OracleDataAdapter objSqlAdpt = new OracleDataAdapter();
                try
                {
                    // Replaces the empty adapter created above with one bound to the query and
                    // connection. That adapter's Fill then opens and closes the connection.
                    objSqlAdpt = new OracleDataAdapter(sqlQuery, objCon);
                    objSqlAdpt.Fill(objDs);
                    objview.Table = objDs.Tables[0];

                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "GetDataView(strSQL)", ex);
                    throw;
                }
                finally
                {
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
            }

            return objview;
        }
        #endregion

        #region "GetDataTable()"
        /// <summary>
        /// Execute Data View From SQL Table
        /// </summary>
        public static DataTable GetDataTable(string procedureName, OracleCommand command, string tableName = "")
        {
            // Stored-procedure version that returns the first result set as a DataTable. The
            // connection is created before the arguments are checked, and the tableName rename is
            // applied only when tableName is not the empty string.
            OracleDataAdapter objSqlAdpt = new OracleDataAdapter();
            DataTable objDt = new DataTable();
            OracleConnection objCon = getConnection();
            try
            {
                if (!string.IsNullOrWhiteSpace(procedureName) && command != null)
                {
                    // Parameter values are serialized before the procedure name is assigned to
                    // CommandText, the same order as in the other procedure helpers.
                    string parameters = "procedureName - " + procedureName + " , " + Environment.NewLine + "command - " + JsonConvert.SerializeObject(GetRequiredCommandInfo(command));
                    CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(GetDataTable), parameters, "start");
                    command.CommandText = procedureName;
                    command.Connection = objCon;
                    command.CommandType = CommandType.StoredProcedure;
                    objSqlAdpt.SelectCommand = command;
                    objSqlAdpt.Fill(objDt);
                    if (tableName != "")
                    {
                        objDt.TableName = tableName;
                    }

                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(ClsOracleDataBase), nameof(GetDataTable), ex);
                throw;
            }
            finally
            {
                command.Connection.Close();
                command.Connection.Dispose();
                command.Dispose();
                if (objCon.State == ConnectionState.Open)
                {
                    objCon.Close();
                }
            }

            return objDt;
        }
        /// <summary>
        /// Runs a procedure on a connection the caller supplies and, optionally, inside the
        /// caller's transaction. Only the command is disposed, so the connection and transaction
        /// stay alive for further calls, and committing or rolling back is left to the caller.
        /// </summary>
        public static DataTable GetTransactionDataTable(string procedureName, OracleCommand command, OracleConnection connection, OracleTransaction transaction = null, string tableName = "")
        {
            OracleDataAdapter objSqlAdpt = new OracleDataAdapter();
            DataTable objDt = new DataTable();
            try
            {
                if (!string.IsNullOrWhiteSpace(procedureName) && command != null)
                {
                    string parameters = "procedureName - " + procedureName + " , " + Environment.NewLine + "command - " + JsonConvert.SerializeObject(GetRequiredCommandInfo(command));
                    // Logged under the name GetDataTable, so log searches for this method have to
                    // use that name.
                    CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(GetDataTable), parameters, "start");
                    command.CommandText = procedureName;
                    command.Connection = connection;
                    command.CommandType = CommandType.StoredProcedure;
                    // With no transaction the command runs on the connection alone. If that
                    // connection is closed, Fill opens it and closes it again.
                    if (transaction != null)
                    {
                        command.Transaction = transaction;
                    }
                    objSqlAdpt.SelectCommand = command;
                    objSqlAdpt.Fill(objDt);

                    // Uses IsNullOrEmpty, so unlike the other GetDataTable overload both null and
                    // empty leave the default table name in place.
                    if (!string.IsNullOrEmpty(tableName))
                    {
                        objDt.TableName = tableName;
                    }

                }
            }
            catch (Exception ex)
            {
                CommanCls.logerrors(nameof(ClsOracleDataBase), nameof(GetDataTable), ex);
                throw;
            }
            finally
            {
                command.Dispose();
            }

            return objDt;
        }

        /// <summary>
        /// Get Data Table From SQL Table
        /// </summary>
        public static DataTable GetDataTable(string strSQL)
        {
            // Runs raw SQL text into a DataTable. A blank string returns an empty table without
            // touching the database.
            DataTable objTable = new DataTable();
            if (!string.IsNullOrWhiteSpace(strSQL))
            {
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(GetDataTable), "strSQL - " + strSQL, "start");
                OracleConnection objCon = getConnection();
                OracleDataAdapter objSqlAdpt = new OracleDataAdapter(strSQL, objCon);
                try
                {
                    objSqlAdpt.Fill(objTable);
                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "GetDataTable(strSQL)", ex);
                    throw;
                }
                finally
                {
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
            }

            return objTable;
        }
        /// <summary>
        /// Runs the caller's command exactly as the caller built it: its own CommandText,
        /// CommandType and parameters, with only the connection replaced. A null command returns an
        /// empty table.
        /// </summary>
        public static DataTable GetDataTable(OracleCommand objParaCmd)
        {
            DataTable objDt = new DataTable();
            if (objParaCmd != null)
            {
                string parameters = "objParaCmd - " + JsonConvert.SerializeObject(GetRequiredCommandInfo(objParaCmd));
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(GetDataTable), parameters, "start");
                OracleConnection objCon = getConnection();
                OracleDataAdapter objSqlAdpt = new OracleDataAdapter();
                OracleCommand objnewPara = new OracleCommand();
                try
                {
                    // objnewPara now refers to the caller's command itself, so the adapter runs
                    // that object and the command built just above is simply dropped.
                    objnewPara = objParaCmd;
                    // Opening explicitly means Fill leaves the connection open, so the finally
                    // block is what closes and disposes it.
                    objCon.Open();
                    objParaCmd.Connection = objCon;
                    objSqlAdpt.SelectCommand = objnewPara;
                    objSqlAdpt.Fill(objDt);
                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "GetDataTable(objParaCmd)", ex);
                    throw;
                }
                finally
                {
                    objParaCmd.Connection.Close();
                    objParaCmd.Connection.Dispose();
                    objParaCmd.Dispose();
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
            }
            return objDt;
        }
        #endregion

        #region "ExecuteNonQuery()"
        /// <summary>
        /// Execute SQL Command As String
        /// </summary>
        public static void ExecuteNonQuery(string strSQL)
        {
            // Runs a text statement and returns nothing. A blank string returns silently without
            // executing anything.
            if (!string.IsNullOrWhiteSpace(strSQL))
            {
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(ExecuteNonQuery), "strSQL - " + strSQL, "start");
                OracleConnection objCon = getConnection();
                // Open happens before the try block, so if opening fails, the failure is not
                // passed to CommanCls.logerrors.
                objCon.Open();
                OracleCommand objSqlCmd = new OracleCommand();
                try
                {
                    objSqlCmd.CommandType = CommandType.Text;
                    objSqlCmd.Connection = objCon;
                    objSqlCmd.CommandText = strSQL;
                    objSqlCmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "ExecuteNonQuery(strSQL)", ex);
                    throw;
                }
                finally
                {
                    objSqlCmd.Connection.Close();
                    objSqlCmd.Connection.Dispose();
                    objSqlCmd.Dispose();
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
            }
        }

        public static int ExecuteNonQuery(string procedureName, OracleCommand command)
        {
            // Runs a stored procedure and returns 1 after any successful execution, whatever the
            // number of affected rows. A blank name or null command throws ArgumentNullException
            // with no parameter name.
            if (!string.IsNullOrWhiteSpace(procedureName)
                && command != null)
            {
                string parameters = "procedureName - " + procedureName + " , " + Environment.NewLine + "command - " + JsonConvert.SerializeObject(GetRequiredCommandInfo(command));
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(ExecuteNonQuery), parameters, "start");
                OracleConnection objCon = getConnection();
                objCon.Open();

                try
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = procedureName;
                    command.Connection = objCon;
                    command.ExecuteNonQuery();
                    // The return value is computed before finally runs, so the caller gets 1 even
                    // though the command and connection are disposed on the way out.
                    return 1;
                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "ExecuteNonQuery(string procedureName, OracleCommand command)", ex);
                    throw;
                }
                finally
                {
                    command.Connection.Close();
                    command.Connection.Dispose();
                    command.Dispose();
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
            }
            else
            {
                throw new ArgumentNullException();
            }

        }
        /// <summary>
        /// Execute SQL Command As String
        /// </summary>
        public static int ExecuteNonQueryTransaction(string procedureName, OracleCommand command, OracleConnection connection, OracleTransaction transaction = null)
        {
            // Transaction-aware form of the procedure call that uses the caller's connection and
            // optional transaction. Only the command is disposed, and the connection is left as
            // the caller handed it over.
            if (!string.IsNullOrWhiteSpace(procedureName)
                && command != null)
            {
                string parameters = "procedureName - " + procedureName + " , " + Environment.NewLine + "command - " + JsonConvert.SerializeObject(GetRequiredCommandInfo(command));
                // Logged under the name ExecuteNonQuery, not under this method's own name.
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(ExecuteNonQuery), parameters, "start");
                // Records whether this call has to open the connection, so the finally block
                // closes only what it opened. For example, an already open connection gives opened
                // == false: it is neither opened nor closed here, so the caller's transaction on
                // it survives.
                bool opened = connection.State != ConnectionState.Open;
                try
                {
                    if (opened) connection.Open();
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = procedureName;
                    command.Connection = connection;
                    if (transaction != null)
                    {
                        command.Transaction = transaction;
                    }
                    command.ExecuteNonQuery();
                    return 1;
                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "ExecuteNonQuery(string procedureName, OracleCommand command)", ex);
                    throw;
                }
                finally
                {
                    if (opened) connection.Close();
                    command.Dispose();
                }
            }
            else
            {
                throw new ArgumentNullException();
            }

        }


        /// <summary>
        /// Execute SQL Command As String
        /// </summary>
        public static int ExecuteNonQuerySP(string procedureName, OracleCommand command, string Retparm)
        {
            // Runs a procedure and returns the value of its output parameter named Retparm, which
            // must exist in command.Parameters or the indexer throws. All three arguments must be
            // non-blank or non-null, otherwise ArgumentNullException is thrown.
            if (!string.IsNullOrWhiteSpace(procedureName) && command != null && !string.IsNullOrWhiteSpace(Retparm))
            {
                string parameters = "procedureName - " + procedureName + " ," + Environment.NewLine + "Retparm - " + Retparm + ", " + Environment.NewLine + "command - " + JsonConvert.SerializeObject(GetRequiredCommandInfo(command));
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(ExecuteNonQuerySP), parameters, "start");
                OracleConnection objCon = getConnection();
                objCon.Open();
                try
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = procedureName;
                    command.Connection = objCon;
                    command.ExecuteNonQuery();
                    // The output value goes through Convert.ToInt16 and is then widened to int, so
                    // it must convert to a 16-bit value. For example, 5 returns 5, while 40000
                    // throws OverflowException inside the try and is logged and rethrown.
                    return Convert.ToInt16(command.Parameters[Retparm].Value);
                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "ExecuteNonQuerySP(string procedureName, OracleCommand command, String Retparm)", ex);
                    throw;
                }
                finally
                {
                    command.Connection.Close();
                    command.Connection.Dispose();
                    command.Dispose();
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
            }
            else
            {
                throw new ArgumentNullException();
            }

        }


        #endregion

        #region "ExecuteScalar()"
        /// <summary>
        /// Execute SQL Command As String
        /// </summary>
        public static object ExecuteScalar(string strSQL)
        {

            // Runs a text query and returns the first column of the first row, or null when there
            // are no rows. A blank string throws ArgumentNullException instead of returning.
            if (!string.IsNullOrWhiteSpace(strSQL))
            {
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(ExecuteScalar), "strSQL - " + strSQL, "start");
                OracleConnection objCon = getConnection();
                objCon.Open();
                OracleCommand objSqlCmd = new OracleCommand();
                try
                {
                    objSqlCmd.Connection = objCon;
                    objSqlCmd.CommandType = CommandType.Text;
                    objSqlCmd.CommandText = strSQL;
                    return objSqlCmd.ExecuteScalar();

                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "ExecuteScalar(strSQL)", ex);
                    throw;
                }
                finally
                {
                    // This overload closes the connection but does not call Dispose on it, unlike
                    // the procedure overloads.
                    objSqlCmd.Connection.Close();
                    objSqlCmd.Dispose();
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
            }
            throw new ArgumentNullException();
        }
        #endregion

        /// <summary>
        /// Splits rows into consecutive lists of at most chunkSize. Because this is an iterator,
        /// the ToList snapshot is taken on first enumeration, not when the method is called. For
        /// example, 120001 rows with chunkSize 50000 yield 50000, 50000 and then 20001 rows. Empty
        /// input yields nothing, and chunkSize must be positive for the loop to advance.
        /// </summary>
        public static IEnumerable<IEnumerable<DataRow>> ToChunks(IEnumerable<DataRow> enumerable, int chunkSize)
        {
            int itemsReturned = 0;
            var list = enumerable.ToList(); // Prevent multiple execution of IEnumerable.
            int count = list.Count;
            while (itemsReturned < count)
            {
                int currentChunkSize = Math.Min(chunkSize, count - itemsReturned);
                yield return list.GetRange(itemsReturned, currentChunkSize);
                itemsReturned += currentChunkSize;
            }
        }
        /// <summary>
        /// Loads an uploaded DataTable into the database in 50000-row chunks. With bulkpayment ==
        /// 1, each chunk goes in as one array-bound INSERT into bulkInsertTabName; otherwise one
        /// payee procedure call is made per row. Failures are not thrown: they come back as isError
        /// = 1 with the exception message. If dtInput is null, the returned object has no isError
        /// or message members at all.
        /// </summary>
        public static dynamic bulkInsertForUploadUsingArrBinding(DataTable dtInput, string bulkInsertTabName, string fileid, OracleConnection conn, OracleTransaction trans = null, int bulkpayment = 0)
        {
            dynamic objData = new ExpandoObject();
            try
            {
                if (dtInput != null)
                {
                    string parameters = "dtInput rows - " + dtInput.Rows.Count + ", " + Environment.NewLine + "bulkInsertTabName - " + bulkInsertTabName + Environment.NewLine + "fileid - " + fileid;
                    CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(bulkInsertForUploadUsingArrBinding), parameters, "start");

                    // Lazy pipeline. The chunks, and the CopyToDataTable copy of each, are
                    // produced only as the foreach below walks them, and each copy keeps dtInput's
                    // column order.
                    var tabs = ToChunks(dtInput.AsEnumerable(), 50000).Select(rows => rows.CopyToDataTable());

                    StringBuilder output = new StringBuilder();
                    StringBuilder output1 = new StringBuilder();
                    int i = 0;
                    string uploadType = "Vendor";
                    string aeoiectable = "tblValidateAEOANDIECPAYMENTSTRACKING";

                    // Builds the INSERT column list and positional placeholders from dtInput's
                    // columns. Quotes are doubled and semicolons and spaces removed. For example,
                    // columns "Payee Name" and "NetAmount" give colName "PayeeName,Amount" and
                    // colPara ":1, :2".
                    foreach (DataColumn column in dtInput.Columns)
                    {
                        string columnName = column.ColumnName.Replace("'", "''").Replace(";", "").Replace(" ", "");
                        // The identifier check applies only to the array-binding path, where these
                        // names are concatenated into SQL. It runs on the cleaned name, before the
                        // NetAmount-to-Amount renaming.
                        if (bulkpayment == 1 && !IsOracleIdentifier(columnName))
                        {
                            throw new ArgumentException("Invalid column name: " + column.ColumnName);
                        }
                        // Replace acts on the whole builder, so every occurrence of NetAmount so
                        // far is renamed, including where it is only part of a longer column name.
                        output.Append((i != 0 ? "," : "") + columnName).Replace("NetAmount", "Amount");

                        // Compared case-insensitively, so any casing of that table name triggers
                        // the ExpenseType-to-PayeeType rename over the whole column list.
                        if (bulkInsertTabName.ToLower() == aeoiectable.ToLower())
                        {
                            output.Replace("ExpenseType", "PayeeType");
                        }
                        // The pre-increment makes placeholders start at :1, leaving :0 for fileid
                        // in the INSERT. When the loop ends, i equals the column count.
                        output1.Append((i != 0 ? ", " : "") + ":" + ++i);
                    }

                    // Infers the upload kind from the column names alone. Any table with "Job Card
                    // Number" is Beni; only "Aadhar Number" without it gives SHG; neither column
                    // leaves Vendor. isbeni || isjobcard therefore reduces to having a "Job Card
                    // Number" column.
                    bool isbeni = (dtInput.Columns.Contains("Job Card Number") && dtInput.Columns.Contains("Aadhar Number"));
                    bool isjobcard = (dtInput.Columns.Contains("Job Card Number") && !dtInput.Columns.Contains("Aadhar Number"));
                    if (isbeni || isjobcard)
                    {
                        uploadType = "Beni";
                    }
                    if (!dtInput.Columns.Contains("Job Card Number") && dtInput.Columns.Contains("Aadhar Number"))
                    {
                        uploadType = "SHG";
                    }
                    string colName = output.ToString();
                    string colPara = output1.ToString();
                    // Default success result, returned unchanged unless one of the catch blocks
                    // below overwrites it.
                    objData.isError = 0;
                    objData.message = "";


                    try
                    {
                        foreach (DataTable dt in tabs)
                        {
                            // Column-major buffer: one string array per column, each as long as
                            // the chunk's row count. Entry [c][r] holds row r's value for column
                            // c, converted with ToString, so DBNull becomes an empty string.
                            List<string[]> paraArr = new List<string[]>();

                            foreach (DataColumn column in dt.Columns)
                            {
                                paraArr.Add(new string[dt.Rows.Count]);
                            }

                            // i is reused: reset here, it counts the rows of the current chunk.
                            // After the loop it equals dt.Rows.Count and bounds the per-row loop
                            // below.
                            i = 0;
                            foreach (DataRow row in dt.Rows)
                            {
                                int size = 0;
                                foreach (DataColumn column in dt.Columns)
                                {
                                    paraArr[size][i] = row[column].ToString();
                                    size++;
                                }
                                i++;
                            }

                            // Array binding sends the whole chunk in a single execution.
                            // ArrayBindCount must equal the length of every parameter's value
                            // array, which is why fileid is repeated once per row.
                            if (bulkpayment == 1)
                            {
                                using (OracleCommand command = conn.CreateCommand())
                                {
                                    // Only this branch attaches trans to its command. The per-row
                                    // procedure commands below are created on conn without setting
                                    // a transaction.
                                    command.Transaction = trans;
                                    // status and inserteddate are fixed in the statement as 0 and
                                    // sysdate. Parameters bind by position (BindByName is left at
                                    // its default), so the order they are added must follow :0, :1
                                    // and onward.
                                    command.CommandText = "INSERT INTO " + bulkInsertTabName + " (fileid," + colName + ",status,inserteddate) VALUES (:0," + colPara + ",0,sysdate)";
                                    command.ArrayBindCount = dt.Rows.Count;

                                    OracleParameter fileParam = new OracleParameter();
                                    fileParam.OracleDbType = OracleDbType.Varchar2;
                                    fileParam.Value = Enumerable.Repeat(fileid, dt.Rows.Count).ToArray();
                                    command.Parameters.Add(fileParam);

                                    foreach (var p in paraArr)
                                    {
                                        OracleParameter param = new OracleParameter();
                                        param.OracleDbType = OracleDbType.Varchar2;
                                        param.Value = p;
                                        command.Parameters.Add(param);
                                    }

                                    command.ExecuteNonQuery();
                                }
                            }
                            else
                            {
                                // Per-row path. Values are picked by column position, not by name,
                                // so dtInput's column order has to match the fixed index mapping
                                // used for each procedure. The table name checks here are exact
                                // and case-sensitive, unlike the ExpenseType rename check above.
                                for (int j = 0; j < i; j++)
                                {
                                    if ("tblValidatePAYEE" == bulkInsertTabName)
                                    {
                                        // The Vendor mapping reads positions 0 to 11, so the table
                                        // needs at least 12 columns. With fewer,
                                        // IndexOutOfRangeException reaches the outer catch and the
                                        // result reports isError = 1.
                                        if (uploadType == "Vendor")
                                        {
                                            using (OracleCommand cmd = new OracleCommand("SP_VENDOR_PAYEE", conn))
                                            {
                                                cmd.CommandType = CommandType.StoredProcedure;
                                                // fileid is a string bound to an Int32 parameter, so
                                                // it must hold digits. A non-numeric value fails
                                                // only when the procedure executes.
                                                cmd.Parameters.Add("P_FILEID", OracleDbType.Int32).Value = fileid;
                                                cmd.Parameters.Add("P_PayeeTitle", OracleDbType.Varchar2).Value = paraArr[0][j].ToString();
                                                cmd.Parameters.Add("P_PayeeName", OracleDbType.Varchar2).Value = paraArr[1][j].ToString();
                                                cmd.Parameters.Add("P_EmailId", OracleDbType.Varchar2).Value = paraArr[2][j].ToString();
                                                cmd.Parameters.Add("P_MobileNumber", OracleDbType.Varchar2).Value = paraArr[3][j];
                                                cmd.Parameters.Add("P_Address", OracleDbType.Varchar2).Value = paraArr[4][j].ToString();
                                                cmd.Parameters.Add("P_BankName", OracleDbType.Varchar2).Value = paraArr[5][j].ToString();
                                                cmd.Parameters.Add("P_BankAccountNumber", OracleDbType.Varchar2).Value = paraArr[6][j].ToString();
                                                cmd.Parameters.Add("P_IFSCCode", OracleDbType.Varchar2).Value = paraArr[7][j].ToString();
                                                cmd.Parameters.Add("P_PAN", OracleDbType.Varchar2).Value = paraArr[8][j].ToString();
                                                cmd.Parameters.Add("P_TAN", OracleDbType.Varchar2).Value = paraArr[9][j].ToString();
                                                cmd.Parameters.Add("P_GSTIN", OracleDbType.Varchar2).Value = paraArr[10][j].ToString();
                                                cmd.Parameters.Add("P_DECRYPTACCOUNTNUMBER", OracleDbType.Varchar2).Value = paraArr[11][j].ToString();
                                                cmd.Parameters.Add("P_STATUS", OracleDbType.Int32).Value = 0;
                                                cmd.ExecuteNonQuery();
                                            }
                                        }
                                        else if (uploadType == "Beni")
                                        {
                                            // The Beni mapping also needs 12 columns, with Aadhar
                                            // at position 8, job card at 9 and ward at 10. These
                                            // parameters bind by position, so the order of the Add
                                            // calls must follow the procedure's own parameter
                                            // order.
                                            using (OracleCommand cmd = new OracleCommand("SP_BENI_PAYEE", conn))
                                            {
                                                cmd.CommandType = CommandType.StoredProcedure;
                                                cmd.Parameters.Add("P_FILEID", OracleDbType.Int32).Value = fileid;
                                                cmd.Parameters.Add("P_PayeeTitle", OracleDbType.Varchar2).Value = paraArr[0][j].ToString();
                                                cmd.Parameters.Add("P_PayeeName", OracleDbType.Varchar2).Value = paraArr[1][j].ToString();
                                                cmd.Parameters.Add("P_EmailId", OracleDbType.Varchar2).Value = paraArr[2][j].ToString();
                                                cmd.Parameters.Add("P_MobileNumber", OracleDbType.Varchar2).Value = paraArr[3][j];
                                                cmd.Parameters.Add("P_Address", OracleDbType.Varchar2).Value = paraArr[4][j].ToString();
                                                cmd.Parameters.Add("P_BankName", OracleDbType.Varchar2).Value = paraArr[5][j].ToString();
                                                cmd.Parameters.Add("P_BankAccountNumber", OracleDbType.Varchar2).Value = paraArr[6][j].ToString();
                                                cmd.Parameters.Add("P_IFSCCode", OracleDbType.Varchar2).Value = paraArr[7][j].ToString();
                                                cmd.Parameters.Add("P_AadharNumber", OracleDbType.Varchar2).Value = paraArr[8][j].ToString();
                                                cmd.Parameters.Add("P_JobCardNumber", OracleDbType.Varchar2).Value = paraArr[9][j].ToString();
                                                cmd.Parameters.Add("P_Ward", OracleDbType.Varchar2).Value = paraArr[10][j].ToString();
                                                cmd.Parameters.Add("P_DECRYPTACCOUNTNUMBER", OracleDbType.Varchar2).Value = paraArr[11][j].ToString();
                                                cmd.Parameters.Add("P_STATUS", OracleDbType.Int32).Value = 0;
                                                cmd.ExecuteNonQuery();
                                            }
                                        }
                                        else if (uploadType == "SHG")
                                        {
                                            // The SHG mapping reads only positions 0 to 9, and the
                                            // account field moves to position 9.
                                            using (OracleCommand cmd = new OracleCommand("SP_SHG_PAYEE", conn))
                                            {
                                                cmd.CommandType = CommandType.StoredProcedure;
                                                cmd.Parameters.Add("P_FILEID", OracleDbType.Int32).Value = fileid;
                                                cmd.Parameters.Add("P_PayeeTitle", OracleDbType.Varchar2).Value = paraArr[0][j].ToString();
                                                cmd.Parameters.Add("P_PayeeName", OracleDbType.Varchar2).Value = paraArr[1][j].ToString();
                                                cmd.Parameters.Add("P_EmailId", OracleDbType.Varchar2).Value = paraArr[2][j].ToString();
                                                cmd.Parameters.Add("P_MobileNumber", OracleDbType.Varchar2).Value = paraArr[3][j];
                                                cmd.Parameters.Add("P_Address", OracleDbType.Varchar2).Value = paraArr[4][j].ToString();
                                                cmd.Parameters.Add("P_BankName", OracleDbType.Varchar2).Value = paraArr[5][j].ToString();
                                                cmd.Parameters.Add("P_BankAccountNumber", OracleDbType.Varchar2).Value = paraArr[6][j].ToString();
                                                cmd.Parameters.Add("P_IFSCCode", OracleDbType.Varchar2).Value = paraArr[7][j].ToString();
                                                cmd.Parameters.Add("P_AadharNumber", OracleDbType.Varchar2).Value = paraArr[8][j].ToString();
                                                cmd.Parameters.Add("P_DECRYPTACCOUNTNUMBER", OracleDbType.Varchar2).Value = paraArr[9][j].ToString();
                                                cmd.Parameters.Add("P_STATUS", OracleDbType.Int32).Value = 0;
                                                cmd.ExecuteNonQuery();
                                            }
                                        }
                                    }
                                    else if ("tblValidateAEOANDIECpayee" == bulkInsertTabName)
                                    {
                                        // In this mapping PayeeType sits at position 2, which
                                        // shifts the later fields one place to the right compared
                                        // with the vendor mapping.
                                        using (OracleCommand cmd = new OracleCommand("SP_Bulk_AOE_Payee", conn))
                                        {
                                            cmd.CommandType = CommandType.StoredProcedure;
                                            cmd.Parameters.Add("P_FILEID", OracleDbType.Int32).Value = fileid;
                                            cmd.Parameters.Add("P_PayeeTitle", OracleDbType.Varchar2).Value = paraArr[0][j].ToString();
                                            cmd.Parameters.Add("P_PayeeName", OracleDbType.Varchar2).Value = paraArr[1][j].ToString();
                                            cmd.Parameters.Add("P_PayeeType", OracleDbType.Varchar2).Value = paraArr[2][j].ToString();
                                            cmd.Parameters.Add("P_EmailId", OracleDbType.Varchar2).Value = paraArr[3][j].ToString();
                                            cmd.Parameters.Add("P_MobileNumber", OracleDbType.Varchar2).Value = paraArr[4][j];
                                            cmd.Parameters.Add("P_Address", OracleDbType.Varchar2).Value = paraArr[5][j].ToString();
                                            cmd.Parameters.Add("P_BankName", OracleDbType.Varchar2).Value = paraArr[6][j].ToString();
                                            cmd.Parameters.Add("P_BankAccountNumber", OracleDbType.Varchar2).Value = paraArr[7][j].ToString();
                                            cmd.Parameters.Add("P_IFSCCode", OracleDbType.Varchar2).Value = paraArr[8][j].ToString();
                                            cmd.Parameters.Add("P_AadhaarNumber", OracleDbType.Varchar2).Value = paraArr[9][j].ToString();

                                            // Handling differences in OtherPayeeType and JobcardNumber
                                            if (uploadType.Equals("Vendor", StringComparison.OrdinalIgnoreCase))
                                            {
                                                cmd.Parameters.Add("P_OtherPayeeType", OracleDbType.Varchar2).Value = "Vendor";
                                                cmd.Parameters.Add("P_JobCardNumber", OracleDbType.Varchar2).Value = DBNull.Value;
                                                cmd.Parameters.Add("P_DECRYPTACCOUNTNUMBER", OracleDbType.Varchar2).Value = paraArr[10][j].ToString();
                                            }
                                            else
                                            {
                                                cmd.Parameters.Add("P_OtherPayeeType", OracleDbType.Varchar2).Value = "Beneficiary";
                                                cmd.Parameters.Add("P_JobCardNumber", OracleDbType.Varchar2).Value = paraArr[10][j].ToString();
                                                cmd.Parameters.Add("P_DECRYPTACCOUNTNUMBER", OracleDbType.Varchar2).Value = paraArr[11][j].ToString();
                                            }

                                            cmd.Parameters.Add("P_STATUS", OracleDbType.Int32).Value = 0;
                                            cmd.ExecuteNonQuery();
                                        }
                                    }

                                    else
                                    {
                                        using (OracleCommand command = new OracleCommand("AdminExpensePayeeInsert", conn))
                                        {
                                            command.CommandType = CommandType.StoredProcedure;
                                            // Binding by name here means the order of the Add
                                            // calls does not matter for this procedure, unlike the
                                            // other per-row procedures.
                                            command.BindByName = true;

                                            command.Parameters.Add("P_FILEID", OracleDbType.Int32).Value = fileid ?? (object)DBNull.Value;
                                            command.Parameters.Add("P_PayeeTitle", OracleDbType.Varchar2).Value = paraArr[0][j].ToString() ?? (object)DBNull.Value;
                                            command.Parameters.Add("P_PayeeName", OracleDbType.Varchar2).Value = paraArr[1][j].ToString() ?? (object)DBNull.Value;

                                            // Only Beni uploads are labelled Beneficiary here.
                                            // Both Vendor and SHG take the else branch, which
                                            // reads 9 columns and sends a null job card.
                                            if (uploadType.Equals("Beni", StringComparison.OrdinalIgnoreCase))
                                            {
                                                command.Parameters.Add("P_PayeeType", OracleDbType.Varchar2).Value = "Beneficiary";
                                                command.Parameters.Add("P_EmailId", OracleDbType.Varchar2).Value = paraArr[2][j].ToString() ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_MobileNumber", OracleDbType.Varchar2).Value = paraArr[3][j] ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_Address", OracleDbType.Varchar2).Value = paraArr[4][j].ToString() ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_BankName", OracleDbType.Varchar2).Value = paraArr[5][j].ToString() ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_BankAccountNumber", OracleDbType.Varchar2).Value = paraArr[6][j].ToString() ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_IFSCCode", OracleDbType.Varchar2).Value = paraArr[7][j].ToString() ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_JobCardNumber", OracleDbType.Varchar2).Value = paraArr[8][j].ToString() ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_DECRYPTACCOUNTNUMBER", OracleDbType.Varchar2).Value = paraArr[9][j].ToString() ?? (object)DBNull.Value;
                                            }
                                            else
                                            {
                                                command.Parameters.Add("P_PayeeType", OracleDbType.Varchar2).Value = "Vendor";
                                                command.Parameters.Add("P_EmailId", OracleDbType.Varchar2).Value = paraArr[2][j].ToString() ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_MobileNumber", OracleDbType.Varchar2).Value = paraArr[3][j] ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_Address", OracleDbType.Varchar2).Value = paraArr[4][j].ToString() ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_BankName", OracleDbType.Varchar2).Value = paraArr[5][j].ToString() ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_BankAccountNumber", OracleDbType.Varchar2).Value = paraArr[6][j].ToString() ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_IFSCCode", OracleDbType.Varchar2).Value = paraArr[7][j].ToString() ?? (object)DBNull.Value;
                                                command.Parameters.Add("P_JobCardNumber", OracleDbType.Varchar2).Value = DBNull.Value;
                                                command.Parameters.Add("P_DECRYPTACCOUNTNUMBER", OracleDbType.Varchar2).Value = paraArr[8][j].ToString() ?? (object)DBNull.Value;
                                            }
                                            command.Parameters.Add("P_STATUS", OracleDbType.Int32).Value = 0;
                                            // Customer name and error message are always sent as
                                            // database nulls.
                                            command.Parameters.Add("P_CustomerName", OracleDbType.Varchar2).Value = DBNull.Value;
                                            command.Parameters.Add("P_ErrorMessage", OracleDbType.Varchar2).Value = DBNull.Value;
                                            command.ExecuteNonQuery();
                                        }
                                    }

                                }

                            }
                        }

                    }
                    catch (DataException e)
                    {
                        objData.isError = 1;
                        objData.message = e.Message;
                    }
                }
            }
            catch (Exception kn)
            {
                objData.isError = 1;
                objData.message = kn.Message;
                CommanCls.logerrors(nameof(ClsOracleDataBase), nameof(bulkInsertForUploadUsingArrBinding), kn);
            }
            return objData;
            
        }


        #region "ExecuteScalar()"
        ///<summary>
        /// Select() functions
        /// </summary>
        public static object ExecuteScalar(OracleCommand command)
        {
            // Runs the caller's command with its own CommandText and CommandType on a newly opened
            // connection, and returns the first column of the first row. A null command throws
            // ArgumentNullException.
            if (command != null)
            {
                string parameters = "command - " + JsonConvert.SerializeObject(GetRequiredCommandInfo(command));
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(ExecuteScalar)+ "(command)", parameters, "start");
                OracleConnection objCon = getConnection();
                objCon.Open();
                try
                {
                    command.Connection = objCon;
                    return command.ExecuteScalar();

                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "ExecuteScalar(command)", ex);
                    throw;
                }
                finally
                {
                    command.Connection.Close();
                    command.Connection.Dispose();
                    command.Dispose();
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
            }
            throw new ArgumentNullException("Argument Command must not be null");
        }

        /// <summary>
        /// Stored-procedure form of ExecuteScalar. It sets the name and type on the caller's
        /// command and returns whatever ExecuteScalar yields for that call, or null.
        /// </summary>
        public static object ExecuteScalar(string procedureName, OracleCommand command)
        {
            if (!string.IsNullOrWhiteSpace(procedureName) && command != null)
            {
                string parameters = "procedureName - " + procedureName + ", " + Environment.NewLine + "command - " + JsonConvert.SerializeObject(GetRequiredCommandInfo(command));
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(ExecuteScalar)+"(string procedureName, OracleCommand command)", parameters, "start");
                OracleConnection objCon = getConnection();
                objCon.Open();
                try
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = procedureName;
                    command.Connection = objCon;
                    return command.ExecuteScalar();

                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "ExecuteScalar(string procedureName, OracleCommand command)", ex);
                    throw;
                }
                finally
                {
                    command.Connection.Close();
                    command.Connection.Dispose();
                    command.Dispose();
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
            }
            throw new ArgumentNullException("Argument procedureName and command is Required.");
        }
        #endregion

        #region "ReturnSingleValue()"
        /// <summary>
        /// Execute SQL Command As String
        /// </summary>
        public static object ReturnSingleValue(string strSQL, Boolean blnNumericFlag)
        {

            // Runs a text query and returns its scalar as a string boxed in object. blnNumericFlag
            // picks the empty-result form: with true, no row or NULL gives "" (Convert.ToString of
            // null or DBNull); with false, it gives null.
            object strReturn;
            string strOutput = "";
            if (!string.IsNullOrWhiteSpace(strSQL))
            {
                string parameters = $"blnNumericFlag - {blnNumericFlag}, strSQL - {strSQL}";
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(ReturnSingleValue)+ "(string strSQL, Boolean blnNumericFlag)", parameters, "start");
                OracleConnection objCon = getConnection();
                objCon.Open();
                OracleCommand objSqlCmd = new OracleCommand();
                try
                {
                    objSqlCmd.Connection = objCon;
                    objSqlCmd.CommandType = CommandType.Text;
                    objSqlCmd.CommandText = strSQL;
                    strReturn = objSqlCmd.ExecuteScalar();
                    if (blnNumericFlag == true)
                    {
                        strOutput = Convert.ToString(strReturn);
                    }
                    else
                    {
                        strOutput = (strReturn == null || strReturn == DBNull.Value) ? null : Convert.ToString(strReturn);
                    }
                    return strOutput;
                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "ReturnSingleValue(string strSQL, Boolean blnNumericFlag)", ex);
                    throw;
                }
                finally
                {
                    objSqlCmd.Connection.Close();
                    objSqlCmd.Connection.Dispose();
                    objSqlCmd.Dispose();
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
            }
            throw new ArgumentNullException("strSQL must not be null or empty.");
        }
        #endregion

        #region "GetDataSet()"
        /// <summary>
        /// Get Data Table From SQL Table
        /// </summary>
        public static DataSet GetDataSet(string procedureName, OracleCommand command)
        {
            // Runs a procedure and fills a DataSet, one table per result set the procedure
            // returns, with the same 2000-second timeout as GetSPDataView. Blank or null arguments
            // throw ArgumentNullException.
            if (!string.IsNullOrWhiteSpace(procedureName)
                && command != null)
            {
                string parameters = "procedureName - " + procedureName + "," + Environment.NewLine + "command - " + JsonConvert.SerializeObject(GetRequiredCommandInfo(command));
                CommanCls.informationLog(nameof(ClsOracleDataBase), nameof(GetDataSet)+ "(string procedureName, OracleCommand command)", parameters, "start");
                DataSet objDs = new DataSet();
                OracleConnection objCon = getConnection();
                OracleDataAdapter objSqlAdpt = new OracleDataAdapter();
                try
                {
                    command.CommandTimeout = 2000;
                    command.CommandText = procedureName;
                    command.Connection = objCon;
                    command.CommandType = CommandType.StoredProcedure;
                    objSqlAdpt.SelectCommand = command;
                    objSqlAdpt.Fill(objDs);
                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), "GetDataSet(string procedureName, OracleCommand command)", ex);
                    throw;
                }
                finally
                {
                    command.Connection.Close();
                    command.Connection.Dispose();
                    command.Dispose();
                    if (objCon.State == ConnectionState.Open)
                    {
                        objCon.Close();
                    }
                }
                return objDs;
            }
            throw new ArgumentNullException("Invalid Arguments Passed");
        }

        /// <summary>
        /// Builds an April-to-March year label from the database server's clock, not the web
        /// server's clock. Year Y in months 4 to 12 gives "Y-(Y+1)", and months 1 to 3 give
        /// "(Y-1)-Y". An empty result returns "".
        /// </summary>
        public static string GetFinYear()
        {
            string strFinYear = null;
            string strSQL = null;
            DataTable dtable = new DataTable();
            string[] strArDateParts = null;
            strSQL = "";
            strSQL = "SELECT TO_CHAR(SYSDATE, 'DD-MM-YYYY') AS ServerDate FROM DUAL";
            dtable = GetDataTable(strSQL);
            if (dtable.Rows.Count > 0)
            {
                // The date is formatted as DD-MM-YYYY by the query, so after the split [0] is the
                // day, [1] the month and [2] the year.
                strArDateParts = dtable.Rows[0]["ServerDate"].ToString().Split('-');
                DateTime objDate;
                objDate = new DateTime(int.Parse(strArDateParts[2].ToString()), int.Parse(strArDateParts[1].ToString()), int.Parse(strArDateParts[0].ToString()));
                int currmonth = objDate.Month;
                int curryear = objDate.Year;
                if (currmonth >= 4)
                {
                    strFinYear = (objDate.Year.ToString() + "-" + objDate.AddYears(1).Year.ToString());
                }
                else
                {
                    strFinYear = (objDate.AddYears(-1).Year.ToString() + "-" + objDate.Year.ToString());
                }
            }
            else
            {
                strFinYear = "";
            }

            return strFinYear;
        }
        #endregion

        #region "GetDataSetTransaction()"
        /// <summary>
        /// Get Data Table in the form of DataSet
        /// </summary>
        public static DataSet GetDataSetTransaction(string procedureName, OracleCommand command)
        {
            // Sets neither the connection nor the transaction: the caller must attach both to the
            // command first. Nothing is closed or disposed here, so the command and connection
            // remain the caller's to manage.
            if (!string.IsNullOrWhiteSpace(procedureName)
                && command != null)
            {
                string parameters = "procedureName - " + procedureName + "," + Environment.NewLine + "command - " + JsonConvert.SerializeObject(GetRequiredCommandInfo(command));
                // Parameter values are serialized into the log before the procedure name is
                // applied, as in the other helpers.
                CommanCls.informationLog(nameof(ClsOracleDataBase),nameof(GetDataSetTransaction) + "(string procedureName, OracleCommand command)", parameters, "start");
                DataSet objDs = new DataSet();

                OracleDataAdapter objSqlAdpt = new OracleDataAdapter();
                try
                {
                    // Same 2000-second limit as GetDataSet, applied to a command that stays alive
                    // after the call.
                    command.CommandTimeout = 2000;
                    command.CommandText = procedureName;
                    command.CommandType = CommandType.StoredProcedure;
                    objSqlAdpt.SelectCommand = command;
                    objSqlAdpt.Fill(objDs);
                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), nameof(GetDataSetTransaction) + "(string procedureName, OracleCommand command)", ex);
                    throw;
                }
                return objDs;
            }
            throw new ArgumentNullException("Invalid Arguments Passed");
        }

        public static DataTable GetDataTableTransaction(string procedureName, OracleCommand command, string tableName = "")
        {
            // Table-returning counterpart of GetDataSetTransaction with the same ownership rule:
            // the caller's command must already carry its connection and any transaction, and
            // nothing is disposed. No CommandTimeout is set here, so the command keeps whatever
            // value it already had.
            if (!string.IsNullOrWhiteSpace(procedureName)
            && command != null)
            {
                string parameters = "procedureName - " + procedureName +", tableName - " +tableName + "," + Environment.NewLine + "command - " + JsonConvert.SerializeObject(GetRequiredCommandInfo(command));
                // Logged under the GetDataSetTransaction name.
                CommanCls.informationLog(nameof(ClsOracleDataBase),nameof(GetDataSetTransaction) + "(string procedureName, OracleCommand command, string tableName)", parameters, "start");

                OracleDataAdapter objSqlAdpt = new OracleDataAdapter();
                DataTable objDt = new DataTable();
                try
                {
                    command.CommandText = procedureName;
                    command.CommandType = CommandType.StoredProcedure;
                    objSqlAdpt.SelectCommand = command;
                    objSqlAdpt.Fill(objDt);
                    if (tableName!= "")
                    {
                        objDt.TableName = tableName;
                    }
                }
                catch (Exception ex)
                {
                    CommanCls.logerrors(nameof(ClsOracleDataBase), nameof(GetDataTableTransaction) + "(string procedureName, OracleCommand command, string tableName)", ex);
                    throw;
                }
                return objDt;
            }
            throw new ArgumentNullException("Invalid Arguments Passed");
        }
        #endregion
        #region static

        /// <summary>
        /// Accepts a name only if it starts with a letter and continues with letters, digits, _, $
        /// or #. For example, "Amount_1" passes, while "1Amount" and "Payee-Name" fail.
        /// char.IsLetter also accepts non-ASCII letters, and length and reserved words are not
        /// checked.
        /// </summary>
        private static bool IsOracleIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name) || !char.IsLetter(name[0]))
            {
                return false;
            }
            return name.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#');
        }

        /// <summary>
        /// Shapes a command into an anonymous object that JsonConvert can serialize for the logs. A
        /// null command throws ArgumentNullException.
        /// </summary>
        private static object GetRequiredCommandInfo(OracleCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException();
            }
            // Parameters is a deferred Select that runs only when the object is serialized.
            // Array-bound values therefore show up in the log as whole arrays.
            var commandInfo = new
            {
                CommandText = command.CommandText,
                CommandType = command.CommandType.ToString(),
                Parameters = command.Parameters
                                    .Cast<OracleParameter>()
                                    .Select(p => new { Name = p.ParameterName, Value = p.Value, DbType = p.DbType, Direction = p.Direction })
            };
            return commandInfo;
        }
        #endregion
    }
    
}
