// STAND-IN for the Jet/ACE OLE DB providers (Windows parts; Mono's System.Data.OleDb throws
// NotImplementedException). Compiled into the program, so these types win over System.Data's.
// Only the members that Form1 calls are here. A connection whose Extended Properties name Excel
// reads and writes the workbook in Data Source through NPOI, as the Excel driver does; one whose
// Extended Properties name text reads the files of the folder in Data Source, as the text driver
// does (a Schema.ini section for the file rules over HDR). Any other Data Source (an Access .mdb
// file for the ACE provider) is taken to be a SQLite database, and runs the SQL as it is written.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using NPOI.SS.UserModel;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables_Info = new Guid("c8b522e0-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
    }
    //---------------------------------
    public class OleDbConnection : IDisposable
    {
        private string strProperties;
        private bool bHeader, bText, bDatabase;
        private IWorkbook wbWorkbook;
        private SqliteConnection sqlDatabase;
        //--
        public string DataSource { get; private set; }
        public ConnectionState State { get; private set; }
        //--
        public OleDbConnection(string strConnectionString)
        {
            DbConnectionStringBuilder csb = new DbConnectionStringBuilder();
            csb.ConnectionString = strConnectionString;
            DataSource = csb["Data Source"].ToString();
            strProperties = csb.ContainsKey("Extended Properties") ? csb["Extended Properties"].ToString().ToLower() : "";
            bHeader = !Regex.IsMatch(strProperties, @"hdr\s*=\s*no");
            bText = strProperties.StartsWith("text");
            bDatabase = !bText && !strProperties.Contains("excel");
            State = ConnectionState.Closed;
        }
        public void Open()
        {
            if (bDatabase) (sqlDatabase = new SqliteConnection("Data Source=" + DataSource + ";Mode=ReadWrite")).Open();
            else if (!bText)
            {
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(DataSource))) wbWorkbook = WorkbookFactory.Create(ms);
            }
            State = ConnectionState.Open;
        }
        public void Close()
        {
            wbWorkbook = null;
            if (sqlDatabase != null) sqlDatabase.Dispose();
            State = ConnectionState.Closed;
        }
        public void Dispose() { Close(); }
        //--
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("TABLE_NAME");
            if (schema == OleDbSchemaGuid.Columns) dt.Columns.Add("COLUMN_NAME");
            for (int i = 0; i < wbWorkbook.NumberOfSheets; i++)
            {
                string strTable = wbWorkbook.GetSheetName(i) + "$";
                if (schema == OleDbSchemaGuid.Columns)
                {
                    foreach (DataColumn dc in ReadSheet(strTable, true).Columns) dt.Rows.Add(strTable, dc.ColumnName);
                }
                else dt.Rows.Add(strTable);
            }
            return dt;
        }
        //--SELECT * FROM [Sheet$] or [Sheet$A2:F101] or [File.csv], SELECT COUNT(*) FROM the same
        internal DataTable Select(string strSQL)
        {
            if (bDatabase)
                using (SqliteDataReader reader = DatabaseCommand(strSQL, new OleDbParameterCollection()).ExecuteReader())
                {
                    DataTable dtDatabase = new DataTable();
                    for (int c = 0; c < reader.FieldCount; c++) dtDatabase.Columns.Add(reader.GetName(c), typeof(object));
                    while (reader.Read()) dtDatabase.Rows.Add(Enumerable.Range(0, reader.FieldCount).Select(c => reader.GetValue(c)).ToArray());
                    return dtDatabase;
                }
            Match m = Regex.Match(strSQL, @"^\s*SELECT\s+(?<what>\*|COUNT\(\*\))\s+FROM\s+\[(?<table>[^\]]+)\]\s*;?\s*$", RegexOptions.IgnoreCase);
            // On a workbook or text folder, only SELECT * or SELECT COUNT(*) from one bracketed
            // table passes, and anything else throws. The Jet and ACE drivers accept full SQL.
            if (!m.Success) throw new InvalidOperationException("Not supported by the OLE DB stand-in: " + strSQL);
            DataTable dt = bText ? ReadText(m.Groups["table"].Value) : ReadSheet(m.Groups["table"].Value);
            if (m.Groups["what"].Value == "*") return dt;
            DataTable dtCount = new DataTable();
            dtCount.Columns.Add("Expr1000", typeof(int));
            dtCount.Rows.Add(dt.Rows.Count);
            return dtCount;
        }
        //--UPDATE [Sheet$A5:B5] SET F1=?, F2=? : the values by position, the workbook saved at once
        internal int Execute(string strSQL, OleDbParameterCollection lstValues)
        {
            if (bDatabase) return DatabaseCommand(strSQL, lstValues).ExecuteNonQuery();
            Match m = Regex.Match(strSQL, @"^\s*UPDATE\s+\[(?<table>[^\]]+)\]\s+SET\s+(?<set>.+?)\s*;?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success) throw new InvalidOperationException("Not supported by the OLE DB stand-in: " + strSQL);
            int[] arrRange; ISheet sheet = GetSheet(m.Groups["table"].Value, out arrRange);
            string[] arrSet = m.Groups["set"].Value.Split(',');
            for (int r = arrRange[1]; r <= arrRange[3]; r++)
            {
                IRow row = sheet.GetRow(r) ?? sheet.CreateRow(r);
                for (int i = 0; i < arrSet.Length; i++)
                {
                    // Each SET target is read as F plus a 1-based number counted from the range's
                    // first column. For example, F2 on [Sheet$C5:D5] gives 2 + 2 - 1 = 3, which is
                    // column D. A header name such as Item makes int.Parse throw, whereas the
                    // Excel driver accepts HDR=YES names.
                    int iColumn = arrRange[0] + int.Parse(arrSet[i].Split('=')[0].Trim().Substring(1)) - 1;
                    (row.GetCell(iColumn) ?? row.CreateCell(iColumn)).SetCellValue(Convert.ToString(lstValues[i].Value));
                }
            }
            using (FileStream fs = new FileStream(DataSource, FileMode.Create, FileAccess.Write)) wbWorkbook.Write(fs, false);
            return arrRange[3] - arrRange[1] + 1;
        }
        //--the parameters by name
        private SqliteCommand DatabaseCommand(string strSQL, OleDbParameterCollection lstValues)
        {
            SqliteCommand command = sqlDatabase.CreateCommand();
            command.CommandText = strSQL;
            // SQLite binds each parameter by its name, whereas the OLE DB provider binds ?
            // placeholders by position and ignores names.
            foreach (KeyValuePair<string, object> parameter in lstValues) command.Parameters.AddWithValue(parameter.Key, parameter.Value);
            return command;
        }
        //--
        private ISheet GetSheet(string strTable, out int[] arrRange)
        {
            strTable = strTable.Trim('\'');
            int iDollar = strTable.LastIndexOf('$');
            ISheet sheet = wbWorkbook.GetSheet(strTable.Substring(0, iDollar));
            if (sheet == null) throw new InvalidOperationException("No sheet named " + strTable);
            //--the used range, or the range given after the '$' (columns first, 0-based)
            int iLastColumn = 0;
            for (int r = 0; r <= sheet.LastRowNum; r++)
                if (sheet.GetRow(r) != null) iLastColumn = Math.Max(iLastColumn, sheet.GetRow(r).LastCellNum);
            arrRange = new int[] { 0, 0, iLastColumn - 1, sheet.PhysicalNumberOfRows == 0 ? -1 : sheet.LastRowNum };
            Match m = Regex.Match(strTable.Substring(iDollar + 1), @"^([A-Z]+)(\d+):([A-Z]+)(\d+)$", RegexOptions.IgnoreCase);
            if (m.Success)
                arrRange = new int[] { ColumnIndex(m.Groups[1].Value), int.Parse(m.Groups[2].Value) - 1,
                    ColumnIndex(m.Groups[3].Value), int.Parse(m.Groups[4].Value) - 1 };
            return sheet;
        }
        private static int ColumnIndex(string strLetters)
        {
            int iColumn = 0;
            foreach (char c in strLetters.ToUpper()) iColumn = iColumn * 26 + (c - 'A' + 1);
            return iColumn - 1;
        }
        //--HDR=YES names the columns from the range's first row, HDR=NO names them F1...Fn; for the
        //--columns alone, only that first row is read
        private DataTable ReadSheet(string strTable, bool bColumnsOnly = false)
        {
            int[] arrRange; ISheet sheet = GetSheet(strTable, out arrRange);
            DataFormatter formatter = new DataFormatter();
            IFormulaEvaluator evaluator = wbWorkbook.GetCreationHelper().CreateFormulaEvaluator();
            List<string[]> lstRows = new List<string[]>();
            for (int r = arrRange[1]; r <= Math.Min(bColumnsOnly ? arrRange[1] : arrRange[3], sheet.LastRowNum); r++)
            {
                IRow row = sheet.GetRow(r);
                string[] arrValues = new string[arrRange[2] - arrRange[0] + 1];
                for (int c = arrRange[0]; c <= arrRange[2]; c++)
                {
                    ICell cell = row == null ? null : row.GetCell(c);
                    arrValues[c - arrRange[0]] = cell == null ? "" : formatter.FormatCellValue(cell, evaluator);
                }
                lstRows.Add(arrValues);
            }
            return BuildTable(strTable, (bHeader && lstRows.Count > 0) ? lstRows[0] : new string[0], lstRows.Skip(bHeader ? 1 : 0));
        }
        //--a blank or missing name is F<n>, n the 1-based column
        private static DataTable BuildTable(string strTable, string[] arrNames, IEnumerable<string[]> lstRows)
        {
            DataTable dt = new DataTable(strTable);
            int iColumns = Math.Max(arrNames.Length, lstRows.Select(x => x.Length).DefaultIfEmpty(0).Max());
            for (int c = 0; c < iColumns; c++)
                dt.Columns.Add(c >= arrNames.Length || String.IsNullOrWhiteSpace(arrNames[c]) ? "F" + (c + 1).ToString() : arrNames[c].Trim().Replace('.', '#'));
            foreach (string[] arrValues in lstRows) dt.Rows.Add(arrValues);
            return dt;
        }
        //--the text driver: ColNameHeader and colN="Name" of the file's Schema.ini section, else HDR
        private DataTable ReadText(string strFile)
        {
            List<string[]> lstRecords = ReadRecords(File.ReadAllText(Path.Combine(DataSource, strFile)));
            bool bNames = bHeader; List<string> lstNames = new List<string>();
            string strSection = "", strSchema = Path.Combine(DataSource, "Schema.ini");
            foreach (string strLine in File.Exists(strSchema) ? File.ReadAllLines(strSchema) : new string[0])
            {
                if (strLine.Trim().StartsWith("[")) strSection = strLine.Trim().Trim('[', ']');
                if (!String.Equals(strSection, strFile, StringComparison.OrdinalIgnoreCase)) continue;
                Match m = Regex.Match(strLine, @"^\s*ColNameHeader\s*=\s*(\w+)", RegexOptions.IgnoreCase);
                if (m.Success) bNames = m.Groups[1].Value.ToLower() == "true";
                m = Regex.Match(strLine, @"^\s*Col\d+\s*=\s*(""(?<name>[^""]*)""|(?<name>\S+))", RegexOptions.IgnoreCase);
                if (m.Success) lstNames.Add(m.Groups["name"].Value);
            }
            //--the columns that Schema.ini names are all the columns
            if (lstNames.Count > 0) lstRecords = lstRecords.Select(x => x.Take(lstNames.Count).ToArray()).ToList();
            string[] arrNames = lstNames.Count > 0 ? lstNames.ToArray() : (bNames && lstRecords.Count > 0) ? lstRecords[0] : new string[0];
            return BuildTable(strFile, arrNames, lstRecords.Skip(bNames ? 1 : 0));
        }
        //--records as RFC 4180 writes them: fields between commas, quoted from their start where they
        //--hold commas, quotes ("") or line breaks; empty lines are no records
        private static List<string[]> ReadRecords(string strText)
        {
            List<string[]> lstRecords = new List<string[]>(); List<string> lstFields = new List<string>();
            StringBuilder sbField = new StringBuilder(); bool bQuoted = false;
            for (int i = 0; i <= strText.Length; i++)
            {
                char c = i < strText.Length ? strText[i] : '\n';
                if (bQuoted && c == '"' && i + 1 < strText.Length && strText[i + 1] == '"') { sbField.Append(c); i++; }
                else if (c == '"' && (bQuoted || sbField.Length == 0)) bQuoted = !bQuoted;
                else if (bQuoted || (c != ',' && c != '\r' && c != '\n')) sbField.Append(c);
                else
                {
                    lstFields.Add(sbField.ToString()); sbField.Clear();
                    if (c == ',') continue;
                    if (c == '\r' && i + 1 < strText.Length && strText[i + 1] == '\n') i++;
                    if (lstFields.Count > 1 || lstFields[0] != "") lstRecords.Add(lstFields.ToArray());
                    lstFields.Clear();
                }
            }
            return lstRecords;
        }
    }
    //---------------------------------
    public class OleDbParameterCollection : List<KeyValuePair<string, object>>
    {
        public void AddWithValue(string strName, object value) { Add(new KeyValuePair<string, object>(strName, value)); }
    }
    public class OleDbCommand : IDisposable
    {
        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }
        public OleDbParameterCollection Parameters { get; private set; }
        //--
        public OleDbCommand() { Parameters = new OleDbParameterCollection(); }
        public OleDbCommand(string strCommandText, OleDbConnection Connection) : this()
        {
            CommandText = strCommandText; this.Connection = Connection;
        }
        /// <summary>
        /// There is no open-connection check here, whereas OleDbCommand throws
        /// InvalidOperationException on a closed connection.
        /// </summary>
        public int ExecuteNonQuery() { return Connection.Execute(CommandText, Parameters); }
        public void Dispose() { }
    }
    public class OleDbDataAdapter : IDisposable
    {
        public OleDbCommand SelectCommand { get; set; }
        //--
        public OleDbDataAdapter() { }
        public OleDbDataAdapter(OleDbCommand SelectCommand) { this.SelectCommand = SelectCommand; }
        public int Fill(DataTable dataTable) { return Fill(0, int.MaxValue, dataTable); }
        //--skips startRecord records and takes at most maxRecords, opening a closed connection
        public int Fill(int startRecord, int maxRecords, DataTable dataTable)
        {
            OleDbConnection connection = SelectCommand.Connection;
            bool bClosed = connection.State == ConnectionState.Closed;
            if (bClosed) connection.Open();
            try
            {
                DataTable dt = connection.Select(SelectCommand.CommandText);
                // Columns are added unconditionally, so a second Fill into a table that already
                // has them throws DuplicateNameException. DbDataAdapter instead reuses matching
                // columns.
                foreach (DataColumn dc in dt.Columns) dataTable.Columns.Add(dc.ColumnName, dc.DataType);
                foreach (DataRow dr in dt.Rows.Cast<DataRow>().Skip(startRecord).Take(maxRecords)) dataTable.Rows.Add(dr.ItemArray);
                return Math.Max(0, Math.Min(dt.Rows.Count - startRecord, maxRecords));
            }
            finally
            {
                if (bClosed) connection.Close();
            }
        }
        public void Dispose() { }
    }
}
