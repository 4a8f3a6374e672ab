// Stand-in for Oracle.ManagedDataAccess.Client (ODP.NET), which is not served for net48.
// It holds only the members that LMSBankApi calls and hands every call on to PostgreSQL
// through Npgsql: a stored procedure becomes a call of the PL/pgSQL function of the same
// name (IN parameters in the order added, or by name when BindByName is set), each
// RefCursor output is fetched whole into a DataTable, and scalar outputs are read back.
// The Oracle connection string is ignored: the PostgreSQL one comes from the connection
// string named "PostgreSQL" in the host's configuration (Web.config, or a test's App.config).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType
    {
        BFile, Blob, Byte, Char, Clob, Date, Decimal, Double, Long, LongRaw, Int16, Int32, Int64,
        IntervalDS, IntervalYM, NClob, NChar, NVarchar2, Raw, RefCursor, Single, TimeStamp,
        TimeStampLTZ, TimeStampTZ, Varchar2, XmlType, BinaryDouble, BinaryFloat, Boolean, Number
    }

    public class OracleException : Exception
    {
        public OracleException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Number is never set here and stays 0, unlike ODP.NET, where it holds the Oracle error
        /// code of the failure.
        /// </summary>
        public int Number { get; set; }
    }

    public class OracleConnection : IDisposable
    {
        internal NpgsqlConnection Pg;
        internal OracleTransaction ActiveTransaction;

        public OracleConnection() : this(null) { }

        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
            var setting = ConfigurationManager.ConnectionStrings["PostgreSQL"];
            if (setting == null)
                throw new InvalidOperationException("The connection string \"PostgreSQL\" is not configured.");
            Pg = new NpgsqlConnection(setting.ConnectionString);
        }

        public string ConnectionString { get; set; }
        public ConnectionState State { get { return Pg.State == ConnectionState.Open ? ConnectionState.Open : ConnectionState.Closed; } }

        public void Open()
        {
            try { Pg.Open(); }
            catch (Exception ex) { throw new OracleException(ex.Message, ex); }
        }

        public void Close()
        {
            ActiveTransaction = null;
            Pg.Close();
        }

        public void Dispose() { Close(); Pg.Dispose(); }

        public OracleTransaction BeginTransaction()
        {
            ActiveTransaction = new OracleTransaction(this, Pg.BeginTransaction());
            return ActiveTransaction;
        }

        /// <summary>
        /// The isolation level is ignored and the default one is used, unlike ODP.NET, which
        /// applies the requested level to the new transaction.
        /// </summary>
        public OracleTransaction BeginTransaction(IsolationLevel level) { return BeginTransaction(); }

        public OracleCommand CreateCommand() { return new OracleCommand { Connection = this }; }
    }

    public class OracleTransaction : IDisposable
    {
        internal readonly NpgsqlTransaction Pg;

        internal OracleTransaction(OracleConnection connection, NpgsqlTransaction pg)
        {
            Connection = connection;
            Pg = pg;
        }

        public OracleConnection Connection { get; private set; }

        public void Commit() { Pg.Commit(); End(); }
        public void Rollback() { Pg.Rollback(); End(); }

        public void Dispose()
        {
            if (Connection != null && Connection.ActiveTransaction == this && !Pg.IsCompleted) Pg.Rollback();
            End();
        }

        void End()
        {
            if (Connection != null && Connection.ActiveTransaction == this) Connection.ActiveTransaction = null;
        }
    }

    public class OracleParameter
    {
        public OracleParameter() { Direction = ParameterDirection.Input; }
        public OracleParameter(string name, OracleDbType type) : this() { ParameterName = name; OracleDbType = type; }
        public OracleParameter(string name, OracleDbType type, int size) : this(name, type) { Size = size; }
        /// <summary>
        /// The type is fixed at Varchar2 whatever the value is, so DbType reports String here even
        /// for numbers or dates, unlike ODP.NET, which infers OracleDbType from the value's .NET
        /// type.
        /// </summary>
        public OracleParameter(string name, object value) : this() { ParameterName = name; Value = value; OracleDbType = OracleDbType.Varchar2; }
        public OracleParameter(string name, OracleDbType type, object value, ParameterDirection direction) : this(name, type) { Value = value; Direction = direction; }

        public string ParameterName { get; set; }
        public OracleDbType OracleDbType { get; set; }
        public ParameterDirection Direction { get; set; }
        public object Value { get; set; }
        public int Size { get; set; }

        /// <summary>
        /// DbType can only be read here, unlike ODP.NET, where setting it also changes
        /// OracleDbType.
        /// </summary>
        public DbType DbType
        {
            get
            {
                switch (OracleDbType)
                {
                    case OracleDbType.Int16: return DbType.Int16;
                    case OracleDbType.Int32: return DbType.Int32;
                    // Long is mapped to Int64 here, unlike ODP.NET, where OracleDbType.Long is
                    // Oracle's LONG character type and maps to DbType.String.
                    case OracleDbType.Int64: case OracleDbType.Long: return DbType.Int64;
                    case OracleDbType.Decimal: case OracleDbType.Number: return DbType.Decimal;
                    case OracleDbType.Double: return DbType.Double;
                    case OracleDbType.Date: case OracleDbType.TimeStamp: return DbType.DateTime;
                    case OracleDbType.Blob: case OracleDbType.Raw: return DbType.Binary;
                    case OracleDbType.RefCursor: return DbType.Object;
                    default: return DbType.String;
                }
            }
        }

        internal bool IsCursor { get { return OracleDbType == OracleDbType.RefCursor; } }
        internal bool IsPassed { get { return Direction != ParameterDirection.Output || IsCursor; } }
        internal string PgName { get { return (ParameterName ?? "").TrimStart(':').ToLowerInvariant(); } }
    }

    public class OracleParameterCollection : IEnumerable
    {
        readonly List<OracleParameter> items = new List<OracleParameter>();

        public int Count { get { return items.Count; } }
        public OracleParameter this[int index] { get { return items[index]; } }

        public OracleParameter this[string name]
        {
            get
            {
                var p = items.FirstOrDefault(x => string.Equals(x.PgName, name.TrimStart(':'), StringComparison.OrdinalIgnoreCase));
                if (p == null) throw new IndexOutOfRangeException("No parameter named " + name);
                return p;
            }
        }

        public OracleParameter Add(OracleParameter parameter) { items.Add(parameter); return parameter; }
        public OracleParameter Add(string name, OracleDbType type) { return Add(new OracleParameter(name, type)); }
        public OracleParameter Add(string name, OracleDbType type, int size) { return Add(new OracleParameter(name, type, size)); }
        public OracleParameter Add(string name, object value) { return Add(new OracleParameter(name, value)); }
        public OracleParameter Add(string name, OracleDbType type, object value, ParameterDirection direction) { return Add(new OracleParameter(name, type, value, direction)); }
        public OracleParameter Add(string name, OracleDbType type, ParameterDirection direction) { return Add(new OracleParameter(name, type, null, direction)); }
        public OracleParameter AddWithValue(string name, object value) { return Add(name, value); }

        public void Clear() { items.Clear(); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        internal List<OracleParameter> List { get { return items; } }
    }

    public class OracleCommand : IDisposable
    {
        public OracleCommand() { Parameters = new OracleParameterCollection(); CommandType = CommandType.Text; }
        public OracleCommand(string commandText) : this() { CommandText = commandText; }
        public OracleCommand(string commandText, OracleConnection connection) : this(commandText) { Connection = connection; }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public OracleConnection Connection { get; set; }
        public OracleTransaction Transaction { get; set; }
        public OracleParameterCollection Parameters { get; private set; }
        public bool BindByName { get; set; }
        public int ArrayBindCount { get; set; }
        /// <summary>
        /// CommandTimeout is stored but never applied, so a slow statement runs to its end, unlike
        /// ODP.NET, which cancels the statement once it runs past the timeout.
        /// </summary>
        public int CommandTimeout { get; set; }

        public void Dispose() { }

        public int ExecuteNonQuery()
        {
            int affected;
            Run(out affected);
            return CommandType == CommandType.StoredProcedure ? -1 : affected;
        }

        public object ExecuteScalar()
        {
            int affected;
            var tables = Run(out affected);
            if (tables.Count > 0)
                return tables[0].Rows.Count > 0 && tables[0].Columns.Count > 0 ? tables[0].Rows[0][0] : null;
            var output = Parameters.List.FirstOrDefault(p => p.Direction != ParameterDirection.Input && !p.IsCursor);
            return output == null ? null : output.Value;
        }

        /// <summary>
        /// The whole command has run and its transaction or savepoint has ended before the reader
        /// is handed out, and only the first result set can be read while later ones are dropped,
        /// unlike ODP.NET, whose reader fetches rows from the server as it goes.
        /// </summary>
        public IDataReader ExecuteReader()
        {
            int affected;
            var tables = Run(out affected);
            return (tables.Count > 0 ? tables[0] : new DataTable()).CreateDataReader();
        }

        /// <summary>Runs the command and returns every result set it yields, in order.</summary>
        internal List<DataTable> Run(out int affected)
        {
            if (Connection == null) throw new InvalidOperationException("OracleCommand has no connection.");
            if (Connection.State != ConnectionState.Open) throw new InvalidOperationException("Connection must be open for this operation");
            var pg = Connection.Pg;
            bool ownTransaction = Connection.ActiveTransaction == null;
            var tx = ownTransaction ? pg.BeginTransaction() : null;
            // Inside the caller's transaction a failed statement is undone alone, as Oracle does,
            // and the transaction goes on (PostgreSQL would refuse every later statement).
            if (!ownTransaction) new NpgsqlCommand("savepoint lms_statement", pg).ExecuteNonQuery();
            try
            {
                var tables = new List<DataTable>();
                affected = 0;
                // With array binding, each round is a separate statement, and for a stored
                // procedure the tables and outputs of the last round overwrite the earlier ones,
                // unlike ODP.NET, which sends all rows in one call and gives output parameters an
                // array of values.
                int rounds = ArrayBindCount > 0 ? ArrayBindCount : 1;
                for (int round = 0; round < rounds; round++)
                {
                    if (CommandType == CommandType.StoredProcedure)
                        tables = CallFunction(pg, round);
                    else
                        affected += RunText(pg, round, tables);
                }
                if (ownTransaction) tx.Commit();
                else new NpgsqlCommand("release savepoint lms_statement", pg).ExecuteNonQuery();
                return tables;
            }
            catch (PostgresException ex)
            {
                if (ownTransaction && !tx.IsCompleted) tx.Rollback();
                if (!ownTransaction) new NpgsqlCommand("rollback to savepoint lms_statement", pg).ExecuteNonQuery();
                throw new OracleException(ex.MessageText, ex);
            }
            catch
            {
                if (ownTransaction && !tx.IsCompleted) tx.Rollback();
                throw;
            }
        }

        List<DataTable> CallFunction(NpgsqlConnection pg, int round)
        {
            var passed = Parameters.List.Where(p => p.IsPassed).ToList();
            var sql = new StringBuilder("select * from ").Append(CommandText.Trim()).Append("(");
            var cmd = new NpgsqlCommand { Connection = pg };
            for (int i = 0; i < passed.Count; i++)
            {
                if (i > 0) sql.Append(", ");
                if (BindByName) sql.Append(passed[i].PgName).Append(" => ");
                sql.Append("@p").Append(i);
                cmd.Parameters.Add(ToPg("p" + i, passed[i], round));
            }
            cmd.CommandText = sql.Append(")").ToString();
            var tables = new List<DataTable>();
            var outputs = Parameters.List.Where(p => p.Direction != ParameterDirection.Input).ToList();
            var names = new List<string>();
            var rows = new List<object[]>();
            var cursorColumns = new List<int>();
            using (var reader = cmd.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    names.Add(reader.GetName(i).ToLowerInvariant());
                    if (reader.GetDataTypeName(i) == "refcursor") cursorColumns.Add(i);
                }
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }
            var used = new HashSet<int>();
            // Each output takes the function's result column of its own name, else the one at its place.
            for (int i = 0; i < outputs.Count; i++)
            {
                int at = names.IndexOf(outputs[i].PgName);
                if (at < 0) at = i;
                used.Add(at);
                object value = rows.Count > 0 && at < names.Count ? rows[0][at] : DBNull.Value;
                if (outputs[i].IsCursor)
                {
                    tables.Add(value is string ? Fetch(pg, (string)value) : new DataTable());
                    outputs[i].Value = DBNull.Value;
                }
                else
                {
                    outputs[i].Value = value;
                }
            }
            // Cursors that the function returns beyond the declared outputs are implicit results.
            for (int r = 0; r < rows.Count; r++)
                foreach (int c in cursorColumns)
                    if ((r > 0 || !used.Contains(c)) && rows[r][c] is string)
                        tables.Add(Fetch(pg, (string)rows[r][c]));
            return tables;
        }

        static DataTable Fetch(NpgsqlConnection pg, string portal)
        {
            using (var fetch = new NpgsqlCommand("fetch all from \"" + portal.Replace("\"", "\"\"") + "\"", pg))
            using (var reader = fetch.ExecuteReader())
                return Load(reader);
        }

        static DataTable Load(NpgsqlDataReader reader)
        {
            var table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                var name = reader.GetName(i);
                while (table.Columns.Contains(name) && table.Columns[name].ColumnName == name) name += "1";
                table.Columns.Add(name, reader.GetFieldType(i));
            }
            while (reader.Read())
            {
                var row = table.NewRow();
                for (int i = 0; i < reader.FieldCount; i++) row[i] = reader.GetValue(i);
                table.Rows.Add(row);
            }
            return table;
        }

        static readonly Regex Placeholder = new Regex(@"'(?:[^']|'')*'|""[^""]*""|::|:(\w+)", RegexOptions.Compiled);
        static readonly Regex Sysdate = new Regex(@"\bsysdate\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        static readonly Regex NextVal = new Regex(@"\b(\w+)\.nextval\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        static readonly Regex RowNum = new Regex(@"\browNum\b(?!\s*[<>=])", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        int RunText(NpgsqlConnection pg, int round, List<DataTable> tables)
        {
            // Oracle's own dialect, as the Oracle server would read it: :name placeholders,
            // SYSDATE, sequence.NEXTVAL and ROWNUM in a select list. Everything else is passed on as written.
            var cmd = new NpgsqlCommand { Connection = pg };
            int position = 0;
            string text = Placeholder.Replace(CommandText, m =>
            {
                if (!m.Groups[1].Success) return m.Value;
                OracleParameter p = BindByName
                    ? Parameters.List.First(x => x.PgName == m.Groups[1].Value.ToLowerInvariant())
                    : Parameters.List[position];
                string name = "p" + (BindByName ? Parameters.List.IndexOf(p) : position);
                position++;
                if (!cmd.Parameters.Contains(name)) cmd.Parameters.Add(ToPg(name, p, round));
                return "@" + name;
            });
            text = NextVal.Replace(Sysdate.Replace(text, "localtimestamp"), "nextval('$1')");
            text = RowNum.Replace(text, "row_number() over ()");
            cmd.CommandText = text;
            using (var reader = cmd.ExecuteReader())
            {
                if (reader.FieldCount > 0)
                {
                    tables.Add(Load(reader));
                    return -1;
                }
                return reader.RecordsAffected;
            }
        }

        static NpgsqlParameter ToPg(string name, OracleParameter p, int round)
        {
            object value = p.Value;
            if (value is Array && !(value is byte[])) value = ((Array)value).GetValue(round);
            if (p.IsCursor && p.Direction == ParameterDirection.Output) value = null;
            var np = new NpgsqlParameter(name, NpgsqlDbType.Unknown);
            if (value == null || value == DBNull.Value || (value is string && (string)value == ""))
            {
                // Oracle reads an empty string as NULL.
                np.Value = DBNull.Value;
            }
            else if (value is byte[])
            {
                np.NpgsqlDbType = NpgsqlDbType.Bytea;
                np.Value = value;
            }
            else if (value is DateTime)
            {
                np.Value = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
            }
            else if (value is bool)
            {
                np.Value = (bool)value ? "1" : "0";
            }
            else
            {
                np.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return np;
        }
    }

    public class OracleDataAdapter : IDisposable
    {
        public OracleDataAdapter() { }
        public OracleDataAdapter(OracleCommand selectCommand) { SelectCommand = selectCommand; }
        public OracleDataAdapter(string selectCommandText, OracleConnection connection) { SelectCommand = new OracleCommand(selectCommandText, connection); }

        public OracleCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet)
        {
            var tables = RunSelect();
            for (int i = 0; i < tables.Count; i++)
            {
                tables[i].TableName = i == 0 ? "Table" : "Table" + i;
                dataSet.Tables.Add(tables[i]);
            }
            return tables.Sum(t => t.Rows.Count);
        }

        public int Fill(DataTable dataTable)
        {
            var tables = RunSelect();
            if (tables.Count == 0) return 0;
            dataTable.Merge(tables[0], false, MissingSchemaAction.Add);
            return tables[0].Rows.Count;
        }

        List<DataTable> RunSelect()
        {
            var connection = SelectCommand.Connection;
            bool opened = connection.State != ConnectionState.Open;
            if (opened) connection.Open();
            try
            {
                int affected;
                return SelectCommand.Run(out affected);
            }
            finally
            {
                if (opened) connection.Close();
            }
        }

        public void Dispose() { }
    }
}
