using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Npgsql;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SystemLink_Offline_Load.Tests
{
    //--Drives Form1 through its own controls, as a user does, on files the tests make
    public static class FormDriver
    {
        public const string USER = "xauser", PASSWORD = "xapass";
        public const int PORT = 18765; // the PortNo setting
        public static readonly string PROGRAM_FOLDER = Path.GetDirectoryName(Application.ExecutablePath);

        public static T Get<T>(Form form, string strName) where T : Control
        {
            return (T)form.Controls.Find(strName, true).Single();
        }
        public static void Click(Form form, string strName)
        {
            Get<Button>(form, strName).PerformClick();
        }
        public static Form1 Login(string strUser = USER, string strPassword = PASSWORD, Form1 form = null)
        {
            form = form ?? new Form1();
            form.Show();
            Get<TextBox>(form, "txtUserName").Text = strUser;
            Get<TextBox>(form, "txtPassword").Text = strPassword;
            Click(form, "btnLogin");
            return form;
        }
        //--as Browse then Submit do
        public static void Submit(Form form, string strMapping, string strData)
        {
            Get<TextBox>(form, "txtMapping").Text = strMapping;
            Get<TextBox>(form, "txtData").Text = strData;
            Click(form, "btnSubmit");
        }
        public static string Message(Form form)
        {
            return Get<Label>(form, "lblError").Text;
        }
        public static SystemLinkServer.SystemLinkServer StartServlet(string strPassword = PASSWORD)
        {
            return new SystemLinkServer.SystemLinkServer(PORT, USER, strPassword);
        }
        public static string NewFolder()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "offline-load-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            return strFolder;
        }
        //--one cell a '|', "#SHEET Name" starts a sheet
        public static string Workbook(string strFile, params string[] arrLines)
        {
            IWorkbook workbook = strFile.EndsWith(".xls") ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            ISheet sheet = null;
            foreach (string strLine in arrLines)
            {
                if (strLine.StartsWith("#SHEET ")) { sheet = workbook.CreateSheet(strLine.Substring(7)); continue; }
                IRow row = sheet.CreateRow(sheet.PhysicalNumberOfRows);
                string[] arrCells = strLine.Split('|');
                for (int c = 0; c < arrCells.Length; c++)
                    if (arrCells[c] != "") row.CreateCell(c).SetCellValue(arrCells[c]);
            }
            using (FileStream fs = File.Create(strFile)) workbook.Write(fs);
            return strFile;
        }
        //--a sheet, the first by default, a row of cell texts a row
        public static List<string[]> ReadSheet(string strFile, int iSheet = 0)
        {
            using (FileStream fs = File.OpenRead(strFile))
            {
                ISheet sheet = WorkbookFactory.Create(fs).GetSheetAt(iSheet);
                return Enumerable.Range(0, sheet.LastRowNum + 1).Select(r => sheet.GetRow(r))
                    .Select(row => row == null ? new string[0] : Enumerable.Range(0, Math.Max(0, (int)row.LastCellNum))
                    .Select(c => row.GetCell(c) == null ? "" : row.GetCell(c).ToString()).ToArray()).ToList();
            }
        }
        //--runs SQL on XA's database (the IBM i stand-in) as the XA user, a row of values a '|' joins a row
        public static List<string> Xa(params string[] arrSQL)
        {
            List<string> lstRows = new List<string>();
            using (NpgsqlConnection connection = new NpgsqlConnection("Host=localhost;Username=" + USER + ";Password=" + PASSWORD))
            {
                connection.Open();
                foreach (string strSQL in arrSQL)
                    using (NpgsqlDataReader reader = new NpgsqlCommand(strSQL, connection).ExecuteReader())
                        while (reader.Read()) lstRows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(x => reader[x])));
            }
            return lstRows;
        }
        //--an Item mapping: C the item number (key, size 10), D the description (size 20)
        public static string[] ItemMapping(string strAction)
        {
            return new[] { "#SHEET Items", "Domain Class|com.mapics.epdm.Item", "Action|" + strAction, "Template|none",
                "Column|Attribute|Type|Key|Size|Field", "C|itemNumber|A|Y|10", "D|description|A|N|20" };
        }
    }
    //--a test with a folder of its own and the servlet stand-in running
    public abstract class LoadTest : IDisposable
    {
        protected string strFolder = FormDriver.NewFolder();
        protected SystemLinkServer.SystemLinkServer server = FormDriver.StartServlet();
        public virtual void Dispose() { server.Stop(); }

        protected string InFolder(string strFile) { return Path.Combine(strFolder, strFile); }
        //--the Create and Update lines that the servlet stand-in printed
        protected string[] Creates() { return server.LINES.Where(x => x.StartsWith("Create") || x.StartsWith("Update")).ToArray(); }
    }
}
