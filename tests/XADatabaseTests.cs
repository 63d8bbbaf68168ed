/*
 * Checks loads that read or write the AMFLIB1 tables through Xa: a query sheet as the data source,
 * [XALookup] fields, a sheet condition on the action, an UPDATE sheet, config-file fields and the
 * audit rows in SYSLNKFB. The constructor rebuilds ITMAST with three items before each test, and
 * ItemData supplies two rows: N100, which ITMAST lacks, and X200, which it holds. Tests check the
 * servlet's Create lines, the result cells and the table contents.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SystemLink_Offline_Load.Tests.FormDriver;

namespace SystemLink_Offline_Load.Tests
{
    //--loads that read or write XA's database: the IBM i stand-in, with a table ITMAST of the tests'
    public class XADatabaseTests : LoadTest
    {
        public XADatabaseTests()
        {
            // X300 has a different ITENV from the other two, which lets the EnvironmentId filter
            // show in the expected lines.
            Xa("CREATE TABLE IF NOT EXISTS AMFLIB1.ITMAST (ITNO VARCHAR(15), ITDSC VARCHAR(30), ITCLS VARCHAR(3), ITENV VARCHAR(10))",
                "DELETE FROM AMFLIB1.ITMAST",
                "INSERT INTO AMFLIB1.ITMAST VALUES ('X100', 'Axle', 'AX', 'XAENV1'), ('X200', 'Bearing', 'BR', 'XAENV1'), ('X300', 'Cog', 'CG', 'OTHER')");
        }
        string Mapping(string strFile, params string[] arrLines)
        {
            return Workbook(InFolder(strFile), arrLines);
        }
        string ItemData()
        {
            // Column D, headed Template, carries X100 and NOPE, the values the lookup and
            // UPDATE-sheet tests query with.
            return Workbook(InFolder("Data.xlsx"), "#SHEET Data", "Error|Result|Item|Template|Description", "||N100|X100|New one", "||X200|NOPE|Second");
        }
        string[] DataSourceMapping(string strQuery)
        {
            // The cell under "Query" holds the SQL, and the Column cells name result columns as
            // ITMAST.ITDSC and ITMAST.ITNO instead of letters.
            return new[] { "#SHEET Query", "Query", strQuery, "#SHEET Items", "Domain Class|com.mapics.epdm.Item", "Action|Create", "Template|none",
                "Column|Attribute|Type|Key|Size|Field", "ITMAST.ITDSC|description|A|N", "ITMAST.ITNO|itemNumber|A|Y|15" };
        }

        [Fact]
        public void DataSourceQuerySendsARequestForEachRowItReturns()
        {
            // The expected lines include only X100 and X200, the XAENV1 rows, so
            // [config_file]EnvironmentId is replaced by the setting's value in the query.
            string strMapping = Mapping("Query.xlsx", DataSourceMapping("SELECT ITNO, ITDSC FROM AMFLIB1.ITMAST WHERE ITENV = [config_file]EnvironmentId"));
            string[] arrExpected = { "Create com.mapics.epdm.Item [itemNumber=X100] {description=Axle} Succeeded",
                "Create com.mapics.epdm.Item [itemNumber=X200] {description=Bearing} Succeeded" };
            using (Form1 form = Login())
            {
                Get<RadioButton>(form, "rbDataSource").Checked = true;
                // With the data-source option checked the data path is left empty; the rows come
                // from the query.
                Submit(form, strMapping, "");
                Assert.Equal(arrExpected, Creates());
            }
            server.Stop();
            // A fresh servlet starts with no logged lines, so the command-line run below is
            // checked alone.
            server = StartServlet();
            using (Form1 form = new Form1(USER, PASSWORD, strMapping, "", "", "true"))
                Assert.Equal(arrExpected, Creates());
        }

        [Fact]
        public void XALookupSendsTheValueItFindsAndNothingWhenItFindsNone()
        {
            // Take(6) keeps ItemMapping up to the itemNumber field; the lookup field runs its SQL
            // with @X taken from column D.
            string strMapping = Mapping("Items.xlsx", ItemMapping("Create").Take(6).Concat(new[] {
                "D [XALookup] SELECT ITCLS FROM AMFLIB1.ITMAST WHERE ITNO = @X|itemClass|A|N" }).ToArray());
            using (Form1 form = Login())
            {
                Submit(form, strMapping, ItemData());
                // N100's D value X100 finds class AX; X200's D value NOPE finds no row, so
                // itemClass is left out and the Create carries no attributes.
                Assert.Equal(new[] { "Create com.mapics.epdm.Item [itemNumber=N100] {itemClass=AX} Succeeded",
                    "Create com.mapics.epdm.Item [itemNumber=X200] {} Succeeded" }, Creates());
            }
        }

        [Fact]
        public void SheetConditionSendsTheRowOnlyWhenItHolds()
        {
            // The cells after the action give a count query, a test "=0" and the column C it
            // reads: N100 counts 0 and is sent, while X200 counts 1 and is not.
            string[] arrMapping = ItemMapping("Create|SELECT COUNT(*) FROM AMFLIB1.ITMAST WHERE ITNO = [C]|=0|C");
            string strData = ItemData();
            using (Form1 form = Login())
            {
                Submit(form, Mapping("Items.xlsx", arrMapping), strData);
                Assert.Equal(new[] { "Create com.mapics.epdm.Item [itemNumber=N100] {description=X100} Succeeded" }, Creates());
                // Row 2 is X200's row, whose Error and Result cells record the unmet condition.
                Assert.Equal("Sheet Process Condition Not Met|Failed", string.Join("|", ReadSheet(strData)[2].Take(2)));
            }
        }

        [Fact]
        public void UpdateSheetRunsAfterEachRowOfItsOwnMappingOnly()
        {
            // For each row, [E] and [D] take that row's values: X100 gets "New one", while NOPE
            // matches no item, so X200 keeps Bearing.
            string strMapping = Mapping("Items.xlsx", ItemMapping("Create").Concat(new[] { "#SHEET UPDATE", "SQL|Fields",
                "UPDATE AMFLIB1.ITMAST SET ITDSC = [E] WHERE ITNO = [D]|E|D" }).ToArray());
            using (Form1 form = Login())
            {
                Submit(form, strMapping, ItemData());
                Assert.Equal(new[] { "X100|New one", "X200|Bearing" }, Xa("SELECT ITNO, ITDSC FROM AMFLIB1.ITMAST WHERE ITNO IN ('X100', 'X200') ORDER BY ITNO"));
                //--a next load with a mapping that has no UPDATE sheet runs none
                Xa("UPDATE AMFLIB1.ITMAST SET ITDSC = 'Axle' WHERE ITNO = 'X100'");
                // The description is reset first, so an unchanged Axle shows this mapping ran no
                // UPDATE.
                Submit(form, Mapping("Other.xlsx", ItemMapping("Create")), ItemData());
                Assert.Equal(new[] { "X100|Axle" }, Xa("SELECT ITNO, ITDSC FROM AMFLIB1.ITMAST WHERE ITNO = 'X100'"));
            }
        }

        [Fact]
        public void ConfigFileFieldsSendTheSettingInBothSpellings()
        {
            // Both the underscore and the space spelling of the config-file prefix are read, and
            // PortNo comes back as PORT.
            string strMapping = Mapping("Items.xlsx", ItemMapping("Create").Take(6).Concat(new[] {
                "[config_file]SystemName|system|A|N", "[config file]PortNo|port|A|N" }).ToArray());
            using (Form1 form = Login())
            {
                Submit(form, strMapping, ItemData());
                Assert.Equal("Create com.mapics.epdm.Item [itemNumber=N100] {system=localhost, port=" + PORT + "} Succeeded", Creates()[0]);
            }
        }

        [Fact]
        public void AuditRowsAreWrittenIntoSyslnkfbKeepingTheLatestForAKey()
        {
            // All three items now share ITENV XAENV1, and every item but X300 reads Axle; earlier
            // audit rows are removed so only this load's rows are counted.
            Xa("UPDATE AMFLIB1.ITMAST SET ITDSC = 'Axle', ITENV = 'XAENV1' WHERE ITNO <> 'X300'", "UPDATE AMFLIB1.ITMAST SET ITENV = 'XAENV1'",
                "DELETE FROM AMFLIB1.SYSLNKFB WHERE LOGPRC = 'Audit'");
            string strMapping = Mapping("Audit.xlsx", DataSourceMapping("SELECT ITNO, ITDSC FROM AMFLIB1.ITMAST WHERE ITENV = [config_file]EnvironmentId"));
            using (Form1 form = new Form1(USER, PASSWORD, strMapping, "", "", "true"))
            {
                // The three items give three Creates, but the two Axle rows share one audit key
                // because description is the field before the key, so only two audit rows remain.
                Assert.Equal(3, Creates().Length);
                //--the audit key is the mapping's leading fields before its key: the two Axle rows keep one
                Assert.Equal(new[] { "Axle|xauser|Succeeded|Axle com.mapics.epdm.Item Create ", "Cog|xauser|Succeeded|Cog com.mapics.epdm.Item Create " },
                    Xa("SELECT LOGPID, LOGUSR, LOGRES, LOGTXT FROM AMFLIB1.SYSLNKFB WHERE LOGPRC = 'Audit' ORDER BY LOGPID"));
            }
        }
    }
}
