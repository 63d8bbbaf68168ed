// STAND-IN for the Jet/ACE OLE DB providers (Windows parts; Mono's System.Data.OleDb throws
// NotImplementedException). Compiled into the program, so these types win over System.Data's.
// Only the members that Form1 calls are here. A connection whose Extended Properties name Excel
// reads and writes the workbook in Data Source through NPOI, as the Excel driver does.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
        private bool bHeader;
        private IWorkbook wbWorkbook;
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
            State = ConnectionState.Closed;
        }
        public void Open()
        {
            using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(DataSource)))
                wbWorkbook = WorkbookFactory.Create(ms);
            State = ConnectionState.Open;
        }
        public void Close()
        {
            wbWorkbook = null;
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
                    foreach (DataColumn dc in ReadSheet(strTable).Columns) dt.Rows.Add(strTable, dc.ColumnName);
                }
                else dt.Rows.Add(strTable);
            }
            return dt;
        }
        //--SELECT * FROM [Sheet$] or [Sheet$A2:F101], SELECT COUNT(*) FROM [Sheet$]
        internal DataTable Select(string strSQL)
        {
            Match m = Regex.Match(strSQL, @"^\s*SELECT\s+(?<what>\*|COUNT\(\*\))\s+FROM\s+\[(?<table>[^\]]+)\]\s*;?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success) throw new InvalidOperationException("Not supported by the OLE DB stand-in: " + strSQL);
            DataTable dt = ReadSheet(m.Groups["table"].Value);
            if (m.Groups["what"].Value == "*") return dt;
            DataTable dtCount = new DataTable();
            dtCount.Columns.Add("Expr1000", typeof(int));
            dtCount.Rows.Add(dt.Rows.Count);
            return dtCount;
        }
        //--UPDATE [Sheet$A5:B5] SET F1=?, F2=? : the values by position, the workbook saved at once
        internal int Execute(string strSQL, List<object> lstValues)
        {
            Match m = Regex.Match(strSQL, @"^\s*UPDATE\s+\[(?<table>[^\]]+)\]\s+SET\s+(?<set>.+?)\s*;?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success) throw new InvalidOperationException("Not supported by the OLE DB stand-in: " + strSQL);
            int[] arrRange; ISheet sheet = GetSheet(m.Groups["table"].Value, out arrRange);
            string[] arrSet = m.Groups["set"].Value.Split(',');
            for (int r = arrRange[1]; r <= arrRange[3]; r++)
            {
                IRow row = sheet.GetRow(r) ?? sheet.CreateRow(r);
                for (int i = 0; i < arrSet.Length; i++)
                {
                    int iColumn = arrRange[0] + int.Parse(arrSet[i].Split('=')[0].Trim().Substring(1)) - 1;
                    (row.GetCell(iColumn) ?? row.CreateCell(iColumn)).SetCellValue(Convert.ToString(lstValues[i]));
                }
            }
            using (FileStream fs = new FileStream(DataSource, FileMode.Create, FileAccess.Write)) wbWorkbook.Write(fs, false);
            return arrRange[3] - arrRange[1] + 1;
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
        //--HDR=YES names the columns from the range's first row, HDR=NO names them F1...Fn
        private DataTable ReadSheet(string strTable)
        {
            int[] arrRange; ISheet sheet = GetSheet(strTable, out arrRange);
            DataFormatter formatter = new DataFormatter();
            IFormulaEvaluator evaluator = wbWorkbook.GetCreationHelper().CreateFormulaEvaluator();
            List<string[]> lstRows = new List<string[]>();
            for (int r = arrRange[1]; r <= Math.Min(arrRange[3], sheet.LastRowNum); r++)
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
            DataTable dt = new DataTable(strTable);
            string[] arrHeader = (bHeader && lstRows.Count > 0) ? lstRows[0] : new string[arrRange[2] - arrRange[0] + 1];
            for (int c = 0; c < arrHeader.Length; c++)
                dt.Columns.Add(String.IsNullOrWhiteSpace(arrHeader[c]) ? "F" + (c + 1).ToString() : arrHeader[c].Trim().Replace('.', '#'));
            foreach (string[] arrValues in lstRows.Skip(bHeader ? 1 : 0)) dt.Rows.Add(arrValues);
            return dt;
        }
    }
    //---------------------------------
    public class OleDbParameterCollection : List<object>
    {
        public void AddWithValue(string strName, object value) { Add(value); }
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
