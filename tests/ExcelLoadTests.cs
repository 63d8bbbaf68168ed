/*
 * Checks that item rows in Excel workbooks are loaded through the form: a mapping built by
 * ItemMapping and a data workbook whose first two columns receive each row's error and result.
 * Each test submits through the form's controls, then checks the Create or Update lines the
 * servlet printed, the cells written back into the data file, the status label and the summary
 * grid. Other tests build Form1 with six string arguments and expect the load to run without
 * Submit being clicked. One test replaces the servlet with one expecting another password.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SystemLink_Offline_Load.Tests.FormDriver;

namespace SystemLink_Offline_Load.Tests
{
    public class ExcelLoadTests : LoadTest
    {
        /// <summary>
        /// One sheet whose Item and Description sit in columns C and D, the columns ItemMapping
        /// names.
        /// </summary>
        string Data(string strFile, params string[] arrRows)
        {
            return Workbook(InFolder(strFile), new[] { "#SHEET Data", "Error|Result|Item|Description" }.Concat(arrRows).ToArray());
        }
        //--A100 loaded, then loaded again with another description
        string LoadTwice(Form1 form, string strMapping)
        {
            // The first load creates A100, so the second finds it existing; separate files keep
            // the first file's written results off the second.
            Submit(form, strMapping, Data("First.xlsx", "||A100|Widget"));
            string strData = Data("Second.xlsx", "||A100|Gadget");
            Submit(form, strMapping, strData);
            return strData;
        }

        /// <summary>
        /// Runs for both formats, since Workbook writes HSSF for ".xls" and XSSF otherwise.
        /// </summary>
        [Theory]
        [InlineData(".xlsx")]
        [InlineData(".xls")]
        public void SubmitLoadsEachRowOfEachSheetAndSkipsSucceededRowsNextTime(string strExtension)
        {
            string strMapping = Workbook(InFolder("Items" + strExtension), ItemMapping("Create"));
            // Two sheets, to show every sheet is loaded; "Gädget" checks that a non-ASCII value is
            // sent as written.
            string strData = Workbook(InFolder("Data" + strExtension), "#SHEET Data", "Error|Result|Item|Description", "||A100|Widget", "||A200|Gädget",
                "#SHEET More", "Error|Result|Item|Description", "||A300|Bracket", "||A400|Hinge", "||A500|Plate");
            using (Form1 form = Login())
            {
                Submit(form, strMapping, strData);
                Assert.Equal(new[] {
                    "Create com.mapics.epdm.Item [itemNumber=A100] {description=Widget} Succeeded",
                    "Create com.mapics.epdm.Item [itemNumber=A200] {description=Gädget} Succeeded",
                    "Create com.mapics.epdm.Item [itemNumber=A300] {description=Bracket} Succeeded",
                    "Create com.mapics.epdm.Item [itemNumber=A400] {description=Hinge} Succeeded",
                    "Create com.mapics.epdm.Item [itemNumber=A500] {description=Plate} Succeeded" }, Creates());
                // ReadSheet reads sheet 0 by default; Skip(1) drops the header and x[1] is the
                // Result column.
                Assert.Equal(new[] { "Succeeded", "Succeeded" }, ReadSheet(strData).Skip(1).Select(x => x[1]));
                Assert.Equal(new[] { "Succeeded", "Succeeded", "Succeeded" }, ReadSheet(strData, 1).Skip(1).Select(x => x[1]));
                Assert.Equal("-I- Upload Complete", Message(form));
                // Each debug file is named by today's date in dd_MM_yyyy form, the mapping file's
                // name "Items" and one of these four suffixes, in the program's folder.
                foreach (string strDebug in new[] { "XMLFull", "XMLErrors", "InternalDetail", "SuccessFailure" })
                    Assert.True(File.Exists(Path.Combine(PROGRAM_FOLDER, DateTime.Today.ToString("dd_MM_yyyy") + "_Items_" + strDebug + ".txt")));
                //--
                server.LINES.Clear();
                // The boxes still hold the same files, whose rows all read Succeeded now, so a
                // second submit sends no Create or Update.
                Click(form, "btnSubmit");
                Assert.Empty(Creates());
            }
        }

        [Fact]
        public void CommandLineRunLoadsAtOnceAndRemainsOpen()
        {
            string strMapping = Workbook(InFolder("Items.xlsx"), ItemMapping("Create"));
            string strData = Data("Data.xlsx", "||A100|Widget");
            // Only the constructor runs here, with no Show, Login or Submit, yet one Create is
            // expected and the row is marked.
            using (Form1 form = new Form1(USER, PASSWORD, strMapping, strData, "", "true"))
            {
                Assert.Single(Creates());
                Assert.Equal("Succeeded", ReadSheet(strData)[1][1]);
            }
        }

        [Fact]
        public void CommandLineAuthLogsInFirstAndFindsAStandardMapping()
        {
            // The mapping is given as "STD_Items", not a path; the test expects it to find
            // Items.xlsx in this folder under the program folder.
            Directory.CreateDirectory(Path.Combine(PROGRAM_FOLDER, "Standard Mappings"));
            Workbook(Path.Combine(PROGRAM_FOLDER, "Standard Mappings", "Items.xlsx"), ItemMapping("Create"));
            string strData = Data("Data.xlsx", "||A100|Widget");
            // With "AUTH" and an empty password the form opens on the login screen and loads
            // nothing until a real login on the same form.
            using (Form1 form = new Form1("AUTH", "", "STD_Items", strData, "", "true"))
            {
                form.Show();
                Assert.True(Get<Panel>(form, "pnlLoginScreen").Visible);
                Assert.Empty(Creates());
                Login(USER, PASSWORD, form);
                Assert.Single(Creates());
            }
        }

        [Fact]
        public void CreateOfAnExistingObjectIsFollowedByAnUpdate()
        {
            string strMapping = Workbook(InFolder("Items.xlsx"), ItemMapping("Create"));
            using (Form1 form = Login())
            {
                string strData = LoadTwice(form, strMapping);
                // The second Create of A100 finds it existing and is followed by an Update
                // carrying the new description, and the row reads Succeeded.
                Assert.Equal("Update com.mapics.epdm.Item [itemNumber=A100] {description=Gadget} Succeeded", Creates().Last());
                Assert.Equal("Succeeded", ReadSheet(strData)[1][1]);
            }
        }

        [Fact]
        public void CreateOfAnExistingObjectFailsWithoutCreateFailUpdate()
        {
            // The "false" cell after the action stops the Update that otherwise follows a failed
            // Create of an existing item.
            string strMapping = Workbook(InFolder("Items.xlsx"), ItemMapping("Create|false"));
            using (Form1 form = Login())
            {
                string strData = LoadTwice(form, strMapping);
                Assert.StartsWith("Create com.mapics.epdm.Item [itemNumber=A100] {description=Gadget} Failed", Creates().Last());
                Assert.DoesNotContain(Creates(), x => x.StartsWith("Update"));
                Assert.Equal("Failed", ReadSheet(strData)[1][1]);
                // Column 0 is the Error column, which holds the servlet's failure text.
                Assert.Contains("already exists", ReadSheet(strData)[1][0]);
                Assert.Equal("-I- Upload Completed with Errors", Message(form));
                // The data row is the sheet's second row, under the header, and the summary names
                // it row 2.
                Assert.Contains(Get<DataGridView>(form, "gvSummary").Rows.Cast<DataGridViewRow>(),
                    x => x.Cells[1].Value.ToString().StartsWith("-W- Encountered error during create on row 2"));
            }
        }

        [Fact]
        public void SiblingMappingRunsAfterTheFirst()
        {
            string strMapping = Workbook(InFolder("Items.xlsx"), ItemMapping("Create|false"));
            // Items_2.xlsx is never submitted; the test expects it to run after Items.xlsx, so its
            // Update follows the failed Create.
            Workbook(InFolder("Items_2.xlsx"), ItemMapping("Update"));
            using (Form1 form = Login())
            {
                string strData = LoadTwice(form, strMapping);
                Assert.Equal("Update com.mapics.epdm.Item [itemNumber=A100] {description=Gadget} Succeeded", Creates().Last());
                Assert.Equal("Succeeded", ReadSheet(strData)[1][1]);
            }
        }

        [Fact]
        public void ValueLongerThanItsSizeIsLeftOut()
        {
            string strMapping = Workbook(InFolder("Items.xlsx"), ItemMapping("Create"));
            // The description has 29 characters against a size of 20, and "A200-TOO-LONG" has 13
            // against a key size of 10.
            string strData = Data("Data.xlsx", "||A100|A description far over twenty", "||A200-TOO-LONG|Gadget");
            using (Form1 form = Login())
            {
                Submit(form, strMapping, strData);
                // The long description is dropped from the Create rather than cut short.
                Assert.Equal("Create com.mapics.epdm.Item [itemNumber=A100] {} Succeeded", Creates()[0]);
                // Row 2 is A200-TOO-LONG's row, whose Error cell names the item column.
                Assert.Equal("Size Limit Exceeded: Item, ", ReadSheet(strData)[2][0]);
            }
        }

        [Fact]
        public void ServletRefusingTheLoginFailsTheUpload()
        {
            server.Stop();
            // The new servlet expects the password "another", so the login to XA passes but the
            // servlet refuses the form's credentials; assigning server lets Dispose stop this one.
            server = StartServlet("another");
            using (Form1 form = Login())
            {
                Submit(form, Workbook(InFolder("Items.xlsx"), ItemMapping("Create")), Data("Data.xlsx", "||A100|Widget"));
                Assert.Empty(Creates());
                Assert.Equal("-I- Upload Failed", Message(form));
            }
        }
    }
}
