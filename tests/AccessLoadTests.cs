using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Data.Sqlite;
using Xunit;
using static SystemLink_Offline_Load.Tests.FormDriver;

namespace SystemLink_Offline_Load.Tests
{
    public class AccessLoadTests : LoadTest
    {
        //--an .mdb as the OLE DB stand-in reads it: a SQLite file
        string Database(params string[] arrSQL)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + InFolder("items.mdb")))
            {
                connection.Open();
                foreach (string strSQL in arrSQL) using (SqliteCommand command = new SqliteCommand(strSQL, connection)) command.ExecuteNonQuery();
            }
            return InFolder("items.mdb");
        }
        string Mapping()
        {
            // Judging by the expected lines, the rows map NewPartNo to the key itemNumber and
            // Description to description, so other table columns such as Class are not sent.
            return Workbook(InFolder("Items.xlsx"), "#SHEET Items", "Domain Class|com.mapics.epdm.Item", "Action|Create", "Template|none",
                "Column|Attribute|Type|Key|Size|Field", "NewPartNo|itemNumber|A|Y|10", "Description|description|A|N|20");
        }
        void SubmitTables(Form1 form, string strData, string strTables)
        {
            Get<TextBox>(form, "txtData").Text = strData;
            Get<TextBox>(form, "txtTableName").Text = strTables;
            Get<TextBox>(form, "txtMapping").Text = Mapping();
            Click(form, "btnSubmit");
        }

        [Fact]
        public void ApprovedRecordsOfTblImasAreLoadedOnceAndMarkedSubmitted()
        {
            // Only M100 and M300 have ResultSM 'Approve'. The test expects just those two to be
            // created and to get today's date as dd/MM/yyyy in DateSubmitted_DM, while M200 stays
            // NULL and reads back as an empty string.
            string strData = Database("CREATE TABLE tbl_IMAS (NewPartNo TEXT, ResultSM TEXT, DateSubmitted_DM TEXT, Description TEXT, Class TEXT)",
                "INSERT INTO tbl_IMAS VALUES ('M100', 'Approve', NULL, 'Motor', 'M1'), ('M200', 'Reject', NULL, 'Pump', 'P1'), ('M300', 'Approve', NULL, 'Valve', 'V1')");
            using (Form1 form = Login())
            {
                SubmitTables(form, strData, "tbl_IMAS");
                Assert.Equal(new[] { "Create com.mapics.epdm.Item [itemNumber=M100] {description=Motor} Succeeded",
                    "Create com.mapics.epdm.Item [itemNumber=M300] {description=Valve} Succeeded" }, Creates());
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + strData))
                {
                    connection.Open();
                    SqliteCommand command = new SqliteCommand("SELECT NewPartNo || '=' || IFNULL(DateSubmitted_DM, '') FROM tbl_IMAS", connection);
                    SqliteDataReader reader = command.ExecuteReader();
                    string strToday = DateTime.Now.ToString("dd/MM/yyyy");
                    Assert.Equal(new[] { "M100=" + strToday, "M200=", "M300=" + strToday }, Enumerable.Range(0, 3).Select(x => reader.Read() ? reader.GetString(0) : "").ToArray());
                }
                //--
                server.LINES.Clear();
                // With the log cleared, a second Submit on the same form must create nothing,
                // since both approved rows are now marked submitted.
                Click(form, "btnSubmit");
                Assert.Empty(Creates());
            }
        }

        [Fact]
        public void EveryRecordOfATableLoadsWithItsColumnsFoundByName()
        {
            // Unlike tbl_IMAS, this table has no ResultSM column and lists Description before
            // NewPartNo, yet both rows are expected to load with each value matched by column
            // name.
            string strData = Database("CREATE TABLE parts (Description TEXT, NewPartNo TEXT)", "INSERT INTO parts VALUES ('Motor', 'M100'), ('Pump', 'M200')");
            using (Form1 form = Login())
            {
                SubmitTables(form, strData, "parts");
                Assert.Equal(new[] { "Create com.mapics.epdm.Item [itemNumber=M100] {description=Motor} Succeeded",
                    "Create com.mapics.epdm.Item [itemNumber=M200] {description=Pump} Succeeded" }, Creates());
            }
        }
    }
}
