// Stand-in for the package ExcelDataReader.DataSet (not served): AsDataSet and its
// configuration classes over the served ExcelDataReader, with the members the code calls.
using System;
using System.Data;

namespace ExcelDataReader
{
    /// <summary>
    /// Options for AsDataSet. UseColumnDataType (default true) gives each column the type its
    /// values share; ConfigureDataTable is called once per sheet.
    /// </summary>
    public class ExcelDataSetConfiguration
    {
        public bool UseColumnDataType { get; set; } = true;
        public Func<IExcelDataReader, ExcelDataTableConfiguration> ConfigureDataTable { get; set; }
    }

    /// <summary>
    /// Per-sheet options. With UseHeaderRow the first row gives the column names.
    /// </summary>
    public class ExcelDataTableConfiguration
    {
        public bool UseHeaderRow { get; set; }
    }

    /// <summary>
    /// Reads every sheet of an IExcelDataReader into one DataTable each, named after the sheet.
    /// Empty or repeated header names become "Column{index}" or get a "_{n}" suffix, and trailing
    /// empty rows are dropped.
    /// </summary>
    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader self, ExcelDataSetConfiguration configuration = null)
        {
            if (configuration == null)
            {
                configuration = new ExcelDataSetConfiguration();
            }
            self.Reset();
            DataSet result = new DataSet();
            do
            {
                ExcelDataTableConfiguration tableConfiguration = configuration.ConfigureDataTable != null ? configuration.ConfigureDataTable(self) : null;
                if (tableConfiguration == null)
                {
                    tableConfiguration = new ExcelDataTableConfiguration();
                }
                DataTable table = ReadTable(self, tableConfiguration);
                if (configuration.UseColumnDataType)
                {
                    table = AdaptColumnDataTypes(table);
                }
                result.Tables.Add(table);
            }
            while (self.NextResult());
            result.AcceptChanges();
            return result;
        }

        private static DataTable ReadTable(IExcelDataReader self, ExcelDataTableConfiguration tableConfiguration)
        {
            DataTable table = new DataTable(self.Name);
            bool headerPending = tableConfiguration.UseHeaderRow;
            int lastNonEmptyRow = -1;
            while (self.Read())
            {
                if (headerPending)
                {
                    headerPending = false;
                    for (int i = 0; i < self.FieldCount; i++)
                    {
                        AddColumn(table, Convert.ToString(self.GetValue(i)), i);
                    }
                    continue;
                }
                while (table.Columns.Count < self.FieldCount)
                {
                    AddColumn(table, null, table.Columns.Count);
                }
                DataRow row = table.NewRow();
                bool isEmpty = true;
                for (int i = 0; i < self.FieldCount; i++)
                {
                    object value = self.GetValue(i);
                    if (value != null)
                    {
                        row[i] = value;
                        isEmpty = false;
                    }
                }
                table.Rows.Add(row);
                if (!isEmpty)
                {
                    lastNonEmptyRow = table.Rows.Count - 1;
                }
            }
            for (int i = table.Rows.Count - 1; i > lastNonEmptyRow; i--)
            {
                table.Rows.RemoveAt(i);
            }
            return table;
        }

        private static void AddColumn(DataTable table, string name, int index)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "Column" + index;
            }
            string uniqueName = name;
            int suffix = 1;
            while (table.Columns.Contains(uniqueName))
            {
                uniqueName = name + "_" + suffix;
                suffix++;
            }
            table.Columns.Add(uniqueName, typeof(object));
        }

        private static DataTable AdaptColumnDataTypes(DataTable table)
        {
            DataTable typedTable = table.Clone();
            bool changed = false;
            foreach (DataColumn column in table.Columns)
            {
                Type columnType = null;
                foreach (DataRow row in table.Rows)
                {
                    object value = row[column];
                    if (value == DBNull.Value)
                    {
                        continue;
                    }
                    if (columnType == null)
                    {
                        columnType = value.GetType();
                    }
                    else if (columnType != value.GetType())
                    {
                        columnType = null;
                        break;
                    }
                }
                if (columnType != null)
                {
                    typedTable.Columns[column.Ordinal].DataType = columnType;
                    changed = true;
                }
            }
            if (!changed)
            {
                return table;
            }
            foreach (DataRow row in table.Rows)
            {
                typedTable.ImportRow(row);
            }
            return typedTable;
        }
    }
}
