/*
 * Adapts callers that build SqlCommand parameters so they run through the Oracle helpers. Each
 * public method converts the command with ToOracle and calls the matching ClsOracleDataBase
 * method. GetDataTable, GetDataSet and ExecuteNonQuery then copy output values back with
 * CopyOutputs, so the caller reads them from its own SqlCommand. The transaction variants and
 * ExecuteScalar do not copy outputs back.
 */
using Oracle.ManagedDataAccess.Client;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace LMSBankApi.DAL
{
    /// <summary>
    /// The data access of the SQL Server-era services. Their procedures now live in the same
    /// database as the rest, so each call is handed on to ClsOracleDataBase: the SqlCommand's
    /// parameters are copied in order and the result set comes back through a RefCursor.
    /// </summary>
    public static class clsDatabase
    {
        /// <summary>
        /// Returns a new, unopened connection built from the SqlServer connection string; the
        /// caller owns it and must dispose it.
        /// </summary>
        public static SqlConnection getConnection()
        {
            return new SqlConnection(ConfigurationManager.ConnectionStrings["SqlServer"].ConnectionString);
        }

        public static DataTable GetDataTable(string procedureName, SqlCommand command, string tableName = "")
        {
            OracleCommand oracleCommand = ToOracle(command);
            DataTable table = ClsOracleDataBase.GetDataTable(procedureName, oracleCommand, tableName);
            CopyOutputs(oracleCommand, command);
            return table;
        }

        public static DataTable GetDataTableTransaction(string procedureName, SqlCommand command, string tableName = "")
        {
            return ClsOracleDataBase.GetDataTableTransaction(procedureName, ToOracle(command), tableName);
        }

        public static DataSet GetDataSet(string procedureName, SqlCommand command)
        {
            OracleCommand oracleCommand = ToOracle(command);
            DataSet dataSet = ClsOracleDataBase.GetDataSet(procedureName, oracleCommand);
            CopyOutputs(oracleCommand, command);
            return dataSet;
        }

        public static DataSet GetDataSetTransaction(string procedureName, SqlCommand command)
        {
            return ClsOracleDataBase.GetDataSetTransaction(procedureName, ToOracle(command));
        }

        public static int ExecuteNonQuery(string procedureName, SqlCommand command)
        {
            // Built without the v_cursor parameter, so the Oracle parameter list matches the
            // SqlCommand list one to one.
            OracleCommand oracleCommand = ToOracle(command, false);
            int result = ClsOracleDataBase.ExecuteNonQuery(procedureName, oracleCommand);
            CopyOutputs(oracleCommand, command);
            return result;
        }

        public static object ExecuteScalar(string procedureName, SqlCommand command)
        {
            return ClsOracleDataBase.ExecuteScalar(procedureName, ToOracle(command));
        }

        private static OracleCommand ToOracle(SqlCommand command, bool withCursor = true)
        {
            OracleCommand oracleCommand = new OracleCommand();
            // Parameters are added in the same order as in the SqlCommand, and CopyOutputs depends
            // on that, because it pairs parameters by index, not by name.
            foreach (SqlParameter parameter in command.Parameters)
            {
                // The leading '@' is stripped, so "@UserId" becomes "UserId"; the parameter type
                // comes from ToOracleType.
                OracleParameter oracleParameter = oracleCommand.Parameters.Add(parameter.ParameterName.TrimStart('@'), ToOracleType(parameter.SqlDbType));
                oracleParameter.Direction = parameter.Direction;
                oracleParameter.Value = parameter.Value;
            }
            if (withCursor)
            {
                // Appended after all copied parameters, so the indexes of those parameters stay
                // the same as in the SqlCommand.
                oracleCommand.Parameters.Add("v_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
            }
            return oracleCommand;
        }

        private static void CopyOutputs(OracleCommand from, SqlCommand to)
        {
            // The loop runs to the SqlCommand's count, so the trailing v_cursor is never visited.
            // Output, InputOutput and ReturnValue parameters are all copied back.
            for (int i = 0; i < to.Parameters.Count; i++)
            {
                if (to.Parameters[i].Direction != ParameterDirection.Input)
                {
                    to.Parameters[i].Value = from.Parameters[i].Value;
                }
            }
        }

        private static OracleDbType ToOracleType(SqlDbType type)
        {
            switch (type)
            {
                case SqlDbType.Int: return OracleDbType.Int32;
                case SqlDbType.BigInt: return OracleDbType.Int64;
                // Several SQL Server types share one Oracle type: SmallInt, TinyInt and Bit all
                // become Int16.
                case SqlDbType.SmallInt: case SqlDbType.TinyInt: case SqlDbType.Bit: return OracleDbType.Int16;
                case SqlDbType.Decimal: case SqlDbType.Money: return OracleDbType.Decimal;
                case SqlDbType.Float: return OracleDbType.Double;
                // Every date kind maps to Oracle Date, which holds no fractional seconds.
                case SqlDbType.Date: case SqlDbType.DateTime: case SqlDbType.DateTime2: case SqlDbType.SmallDateTime: return OracleDbType.Date;
                case SqlDbType.VarBinary: case SqlDbType.Image: return OracleDbType.Blob;
                // Any type not listed above, such as NVarChar, Char or UniqueIdentifier, falls
                // back to Varchar2.
                default: return OracleDbType.Varchar2;
            }
        }
    }
}
