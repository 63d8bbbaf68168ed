using System.IO;
using System.Linq;
using Xunit;
using static SystemLink_Offline_Load.Tests.FormDriver;

namespace SystemLink_Offline_Load.Tests
{
    public class CsvLoadTests : LoadTest
    {
        [Fact]
        public void SubmitLoadsACsvFileAndWritesTheResultsBackIntoIt()
        {
            string strMapping = Workbook(InFolder("Items.xlsx"), ItemMapping("Create|false"));
            string strData = InFolder("Data.csv");
            using (Form1 form = Login())
            {
                File.WriteAllText(strData, "Error,Result,Item,Description\n,,A100,Widget\n");
                Submit(form, strMapping, strData);
                File.WriteAllText(strData, "Error,Result,Item,Description\n,,A100,Again\n,,A200,Gadget\n");
                Submit(form, strMapping, strData);
                Assert.Equal(new[] { "Create com.mapics.epdm.Item [itemNumber=A100] {description=Widget} Succeeded",
                    "Create com.mapics.epdm.Item [itemNumber=A100] {description=Again} Failed: com.mapics.epdm.Item [itemNumber=A100] already exists",
                    "Create com.mapics.epdm.Item [itemNumber=A200] {description=Gadget} Succeeded" }, Creates());
                // The error cell holds the server's message after a leading space, with the
                // brackets and '=' gone, and the Result column says Failed.
                Assert.Equal(new[] { "Error,Result,Item,Description", " com.mapics.epdm.Item itemNumberA100 already exists,Failed,A100,Again",
                    ",Succeeded,A200,Gadget" }, File.ReadAllLines(strData));
                // Writing the results back leaves a Schema.ini next to the file that turns the
                // header line into a record.
                Assert.Contains("ColNameHeader=False", File.ReadAllText(InFolder("Schema.ini")));
                //--
                server.LINES.Clear();
                // Only the row whose Result is not Succeeded is expected to be sent again.
                Submit(form, strMapping, strData);
                Assert.Equal(new[] { "Create com.mapics.epdm.Item [itemNumber=A100] {description=Again} Failed: com.mapics.epdm.Item [itemNumber=A100] already exists" }, Creates());
                //--a mapping that fails its checks leaves another CSV file as it was
                string strOther = InFolder("Other.csv");
                File.WriteAllText(strOther, "Error,Result,Item,Description\n,,A300,Kept\n");
                Submit(form, Workbook(InFolder("Bad.xlsx"), ItemMapping("Frobnicate")), strOther);
                Assert.Equal("Error,Result,Item,Description\n,,A300,Kept\n", File.ReadAllText(strOther));
                Assert.Equal("-I- Upload Failed", Message(form));
            }
        }

        [Fact]
        public void SchemaIniNamesTheColumnsAndQuotedFieldsHoldCommasQuotesAndLineBreaks()
        {
            string strMapping = Workbook(InFolder("Items.xlsx"), ItemMapping("Create"));
            //--a Schema.ini from an earlier run: the first line is a record, and is not loaded
            File.WriteAllText(InFolder("Schema.ini"), "[Data.csv]\nColNameHeader=False\ncol1=\"Error\" Text\ncol2=\"Result\" Text\ncol3=\"Item\" Text\ncol4=\"Description\" Text\n");
            // Each quoted field covers one RFC 4180 case, and the blank line at the end must give
            // no record, so exactly three items are expected.
            File.WriteAllText(InFolder("Data.csv"), "Error,Result,Item,Description\r\n,,A100,\"Bracket, steel\"\r\n,,A200,\"Plate \"\"A\"\"\"\r\n,,A300,\"Hinge\nleft\"\r\n\r\n");
            using (Form1 form = Login())
            {
                Submit(form, strMapping, InFolder("Data.csv"));
                Assert.Equal(new[] { "Create com.mapics.epdm.Item [itemNumber=A100] {description=Bracket, steel} Succeeded",
                    "Create com.mapics.epdm.Item [itemNumber=A200] {description=Plate \"A\"} Succeeded",
                    "Create com.mapics.epdm.Item [itemNumber=A300] {description=Hinge\nleft} Succeeded" }, Creates());
            }
        }
    }
}
