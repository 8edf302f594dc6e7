// Stand-in for the Jet 4.0 OLE DB provider's Excel 8.0 driver, which exists on Windows alone.
// Compiled into IXVEVODoc off Windows only: BuildInfo's OleDbConnection and OleDbDataAdapter then
// read the named range of the .xls file with the NPOI package instead. The range's first row names
// the columns, and every further row becomes a DataRow of the cells' text, as the Jet provider
// gives it by default (HDR=Yes).
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly string DataSource;

        public OleDbConnection(string connectionString)
        {
            foreach (string setting in connectionString.Split(';'))
            {
                string[] pair = setting.Split(new char[] { '=' }, 2);
                if (pair.Length == 2 && pair[0].Trim().Equals("data source", StringComparison.OrdinalIgnoreCase))
                {
                    DataSource = pair[1].Trim();
                }
            }
        }
    }

    public class OleDbDataAdapter
    {
        private readonly string rangeName;
        private readonly OleDbConnection connection;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            rangeName = Regex.Match(selectCommandText, @"FROM\s+\[?([^\s\]]+)", RegexOptions.IgnoreCase).Groups[1].Value;
            connection = selectConnection;
        }

        /// <summary>
        /// Adds the named range's rows to the table and returns how many it added.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            IWorkbook workbook;
            using (FileStream file = new FileStream(connection.DataSource, FileMode.Open, FileAccess.Read))
            {
                workbook = new HSSFWorkbook(file);
            }
            IName name = workbook.GetName(rangeName);
            if (name == null)
            {
                throw new DataException("The named range " + rangeName + " is not in " + connection.DataSource);
            }
            AreaReference area = new AreaReference(name.RefersToFormula, SpreadsheetVersion.EXCEL97);
            ISheet sheet = workbook.GetSheet(area.FirstCell.SheetName);
            DataFormatter formatter = new DataFormatter();
            int before = dataTable.Rows.Count;
            int firstColumn = area.FirstCell.Col;
            int columns = area.LastCell.Col - firstColumn + 1;

            for (int r = area.FirstCell.Row; r <= area.LastCell.Row; r++)
            {
                IRow row = sheet.GetRow(r);
                object[] values = new object[columns];
                for (int c = 0; c < columns; c++)
                {
                    ICell cell = row == null ? null : row.GetCell(firstColumn + c);
                    values[c] = cell == null ? null : formatter.FormatCellValue(cell);
                }
                if (r == area.FirstCell.Row)
                {
                    foreach (object header in values)
                    {
                        dataTable.Columns.Add((string)header);
                    }
                }
                else
                {
                    dataTable.Rows.Add(values);
                }
            }
            return dataTable.Rows.Count - before;
        }
    }
}
