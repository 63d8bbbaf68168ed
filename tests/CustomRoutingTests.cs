/*
 * Checks the Custom action, which compares routing and routing-operation rows against what the
 * AMFLIB1 tables hold and sends a Create, an Update, a Delete or nothing. Each test first submits
 * the same rows with the Create action so the servlet holds what the constructor put in RTGHDR or
 * RTGOPR. It then clears the logged lines, so only the Custom load's requests are compared. The
 * ClientId setting is set per test and cleared on Dispose, since the settings are shared by every
 * test class.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SystemLink_Offline_Load.Tests.FormDriver;

namespace SystemLink_Offline_Load.Tests
{
    //--Custom mappings of routings and routing operations under the ClientId FENNONO
    public class CustomRoutingTests : LoadTest
    {
        /// <summary>
        /// The Error and Result columns come first and are left blank in every data row, which is
        /// why each row starts with "||"; Site onward sit in columns C onward, the letters the
        /// mapping fields name.
        /// </summary>
        const string HEADER = "Error|Result|Site|Routing|Version|Seq|WC|MC|LB|Desc|SH|SS|ST";
        /// <summary>
        /// Each entry follows the mapping header Column|Attribute|Type|Key|Size|Field; only
        /// operationSequence is a key, so with Mapping's C to E keys an operation is known by site,
        /// routing, version and sequence.
        /// </summary>
        static readonly string[] OPERATION_FIELDS = { "F|operationSequence|A|Y||OPSEQ", "G|workCenter|A|N||WKCTR", "H|machineRunTime|A|N||RUNMC",
            "I|labourRunTime|A|N||RUNLB", "J|description|A|N||OPDSC", "K|setupHours|A|N||SULHR", "L|setupSize|A|N||SUCSZ", "M|status|A|N||OPSTC" };

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from these rows: RT2 and
        /// RT3 headers, and RT1 operations 10, 20 and 30, the same rows the tests seed into the
        /// servlet.
        /// </summary>
        public CustomRoutingTests()
        {
            SystemLink.Default["ClientId"] = "FENNONO";
            // The DELETEs run first, in the order given, so rows left by an earlier test are not
            // doubled by the INSERTs.
            Xa("DELETE FROM AMFLIB1.RTGHDR", "DELETE FROM AMFLIB1.RTGOPR",
                "INSERT INTO AMFLIB1.RTGHDR VALUES ('S1', 'RT2', '1', 'Old'), ('S1', 'RT3', '1', 'Same')",
                "INSERT INTO AMFLIB1.RTGOPR VALUES ('S1', 'RT1', '1', '10', 'WC1', '1', '1', 'Cut', '0', '1', '10'), " +
                "('S1', 'RT1', '1', '20', 'WC2', '1', '1', 'Drill', '0', '1', '10'), ('S1', 'RT1', '1', '30', 'WC3', '1', '1', 'Paint', '0', '1', '10')");
        }
        public override void Dispose()
        {
            // Cleared before base.Dispose stops the server, so tests in other classes run without
            // this ClientId.
            SystemLink.Default["ClientId"] = "";
            base.Dispose();
        }
        /// <summary>
        /// Every routing mapping keys on site, routingIdentifier and routingVersion in columns C to
        /// E; strDomain picks the com.mapics.epdm class and arrFields adds the rest.
        /// </summary>
        string Mapping(string strFile, string strDomain, string strAction, params string[] arrFields)
        {
            return Workbook(InFolder(strFile), new[] { "#SHEET Routing", "Domain Class|com.mapics.epdm." + strDomain, "Action|" + strAction, "Template|none",
                "Column|Attribute|Type|Key|Size|Field", "C|site|A|Y||STID", "D|routingIdentifier|A|Y||RTID", "E|routingVersion|A|Y||RTVR" }.Concat(arrFields).ToArray());
        }
        string Data(string strFile, params string[] arrRows)
        {
            return Workbook(InFolder(strFile), new[] { "#SHEET Data", HEADER }.Concat(arrRows).ToArray());
        }
        /// <summary>
        /// Keeps the servlet's Create, Update and Delete lines in the order they were sent, leaving
        /// out any line beginning "Log".
        /// </summary>
        string[] Requests() { return server.LINES.Where(x => !x.StartsWith("Log")).ToArray(); }

        [Fact]
        public void RoutingGetsACreateAnUpdateWhereItsHeaderDiffersOrNothing()
        {
            using (Form1 form = Login())
            {
                //--the servlet holds what RTGHDR holds
                Submit(form, Mapping("Seed.xlsx", "Routing", "Create", "F|description|A|N||RTHD"), Data("SeedData.xlsx", "||S1|RT2|1|Old", "||S1|RT3|1|Same"));
                // Without this the seeding Creates would head the compared list.
                server.LINES.Clear();
                // RT1 is in neither RTGHDR nor the servlet, so it gets a Create; RT2's "Changed"
                // differs from "Old", so it gets an Update; RT3 matches "Same", so nothing is sent
                // and the list holds two lines.
                Submit(form, Mapping("Routing.xlsx", "Routing", "Custom", "F|description|A|N||RTHD"),
                    Data("Data.xlsx", "||S1|RT1|1|New", "||S1|RT2|1|Changed", "||S1|RT3|1|Same"));
                Assert.Equal(new[] {
                    "Create com.mapics.epdm.Routing [site=S1, routingIdentifier=RT1, routingVersion=1] {description=New} Succeeded",
                    "Update com.mapics.epdm.Routing [site=S1, routingIdentifier=RT2, routingVersion=1] {description=Changed} Succeeded" }, Requests());
            }
        }

        [Fact]
        public void RoutingOperationGetsACreateAnUpdateOrNothingAndOneTheDataDoesNotListADelete()
        {
            string strSeed = Mapping("Seed.xlsx", "RoutingOperation", "Create", OPERATION_FIELDS);
            string strCustom = Mapping("Operation.xlsx", "RoutingOperation", "Custom", OPERATION_FIELDS);
            using (Form1 form = Login())
            {
                Submit(form, strSeed, Data("SeedData.xlsx", "||S1|RT1|1|10|WC1|1|1|Cut|0|1|10", "||S1|RT1|1|20|WC2|1|1|Drill|0|1|10", "||S1|RT1|1|30|WC3|1|1|Paint|0|1|10"));
                server.LINES.Clear();
                // Sequence 10 moves from WC1 to WC9, so it gets an Update; 30 is unchanged, so
                // nothing; 40 is new, so a Create; 20 is in RTGOPR but not in these rows, so a
                // Delete with no attributes follows the row requests.
                string strData = Data("Data.xlsx", "||S1|RT1|1|10|WC9|1|1|Cut|0|1|10", "||S1|RT1|1|30|WC3|1|1|Paint|0|1|10", "||S1|RT1|1|40|WC4|1|1|Polish|0|1|10");
                Submit(form, strCustom, strData);
                Assert.Equal(new[] {
                    "Update com.mapics.epdm.RoutingOperation [site=S1, routingIdentifier=RT1, routingVersion=1, operationSequence=10] {workCenter=WC9, machineRunTime=1, labourRunTime=1, description=Cut, setupHours=0, setupSize=1, status=10} Succeeded",
                    "Create com.mapics.epdm.RoutingOperation [site=S1, routingIdentifier=RT1, routingVersion=1, operationSequence=40] {workCenter=WC4, machineRunTime=1, labourRunTime=1, description=Polish, setupHours=0, setupSize=1, status=10} Succeeded",
                    "Delete com.mapics.epdm.RoutingOperation [site=S1, routingIdentifier=RT1, routingVersion=1, operationSequence=20] {} Succeeded" }, Requests());
                // Each of the three rows is marked Succeeded, including sequence 30, which sent
                // nothing.
                Assert.Equal(new[] { "Succeeded", "Succeeded", "Succeeded" }, ReadSheet(strData).Skip(1).Select(x => x[1]));
                //--the servlet no longer holds them: a failed Delete is reported as a row's failure is
                Submit(form, strCustom, Data("Again.xlsx", "||S1|RT1|1|10|WC9|1|1|Cut|0|1|10"));
                // Again.xlsx lists only sequence 10, so Deletes are sent again; the failure shows
                // in the status label and in a summary row beginning with the deleting warning.
                Assert.Equal("-I- Upload Completed with Errors", Message(form));
                Assert.Contains(Get<DataGridView>(form, "gvSummary").Rows.Cast<DataGridViewRow>(),
                    x => x.Cells[1].Value.ToString().StartsWith("-W- Encountered error during deleting"));
            }
        }

        [Fact]
        public void CustomMappingSendsNothingWithoutTheClientId()
        {
            // Cleared after the constructor set it, so no request at all is expected, not even
            // RT1's Create.
            SystemLink.Default["ClientId"] = "";
            using (Form1 form = Login())
            {
                Submit(form, Mapping("Routing.xlsx", "Routing", "Custom", "F|description|A|N||RTHD"), Data("Data.xlsx", "||S1|RT1|1|New"));
                Assert.Empty(Requests());
            }
        }
    }
}
