/*
 * Checks how a mapping's Field cells shape the values sent for an item: prefixed literals and
 * action-only fields, types N and D, trimming, a "Blank" column and an empty key. Each mapping
 * keys on itemNumber in column C.
 */
using System.Linq;
using Xunit;
using static SystemLink_Offline_Load.Tests.FormDriver;

namespace SystemLink_Offline_Load.Tests
{
    //--the rules of a mapping's fields (GetDataFromMapField) on which every load rests
    public class MappingRuleTests : LoadTest
    {
        string Mapping(string strFile, string strAction, params string[] arrFields)
        {
            return Workbook(InFolder(strFile), new[] { "#SHEET Items", "Domain Class|com.mapics.epdm.Item", "Action|" + strAction, "Template|none",
                "Column|Attribute|Type|Key|Size|Field", "C|itemNumber|A|Y|10" }.Concat(arrFields).ToArray());
        }
        string Data(string strFile, string strRow)
        {
            // The data columns C to H are Item, Description, Price, Date, Padded and Variant, with
            // one data row.
            return Workbook(InFolder(strFile), "#SHEET Data", "Error|Result|Item|Description|Price|Date|Padded|Variant", strRow);
        }

        [Fact]
        public void LiteralsAndActionOnlyFieldsGoOutWithTheirAction()
        {
            // [value] goes out with every action, [valuec] and [valueu] only with Create or
            // Update, and the [...only] prefixes send column Description only with that action;
            // literals arrive lowercased, "Fixed" as "fixed".
            string[] arrFields = { "[value]Fixed|literal|A|N", "[valuec]OnCreate|createLiteral|A|N", "[valueu]OnUpdate|updateLiteral|A|N",
                "[createonly]Description|createDescription|A|N", "[updateonly]Description|updateDescription|A|N", "[deleteonly]Description|deleteDescription|A|N" };
            string strCreate = Mapping("Items.xlsx", "Create", arrFields), strDelete = Mapping("Remove.xlsx", "Delete", arrFields);
            using (Form1 form = Login())
            {
                Submit(form, strCreate, Data("First.xlsx", "||A100|Widget"));
                Submit(form, strCreate, Data("Second.xlsx", "||A100|Gadget"));
                Submit(form, strDelete, Data("Third.xlsx", "||A100|Gone"));
                // The second Create fails because A100 exists; the Update that follows carries the
                // update-only fields instead of the create-only ones.
                Assert.Equal(new[] {
                    "Create com.mapics.epdm.Item [itemNumber=A100] {literal=fixed, createLiteral=oncreate, createDescription=Widget} Succeeded",
                    "Create com.mapics.epdm.Item [itemNumber=A100] {literal=fixed, createLiteral=oncreate, createDescription=Gadget} Failed: com.mapics.epdm.Item [itemNumber=A100] already exists",
                    "Update com.mapics.epdm.Item [itemNumber=A100] {literal=fixed, updateLiteral=onupdate, updateDescription=Gadget} Succeeded",
                    "Delete com.mapics.epdm.Item [itemNumber=A100] {literal=fixed, deleteDescription=Gone} Succeeded" },
                    server.LINES.Where(x => x.StartsWith("Create") || x.StartsWith("Update") || x.StartsWith("Delete")));
            }
        }

        [Fact]
        public void TypesTrimmingBlankAndAnEmptyKeyShapeTheValues()
        {
            string strMapping = Mapping("Items.xlsx", "Create", "E|price|N|N|9,2", "F|date|D|N", "D|noDate|D|N", "G|padded|A|N", "Blank|blank|A|N",
                "H|variant|A|Y", "I|quantity|N|N");
            using (Form1 form = Login())
            {
                Submit(form, strMapping, Data("Data.xlsx", "||A100||123456.786|1240315|  padded  |"));
                Assert.Equal("Create com.mapics.epdm.Item [itemNumber=A100, variant= ] {price=123456.79, date=20240315, noDate=00000000, padded=padded, blank=, quantity=0} Succeeded",
                    Creates().Single());
            }
        }
    }
}
