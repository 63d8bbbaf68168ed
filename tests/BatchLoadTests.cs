/*
 * Each test sets the static BatchSize setting to 2 and restores it to 100 on Dispose. It then
 * loads four or five items from an xlsx sheet or a CSV file. The test expects one successful
 * Create for each item, the Succeeded result written back into each data row, and exactly one
 * SYSLNKFB audit row per item.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static SystemLink_Offline_Load.Tests.FormDriver;

namespace SystemLink_Offline_Load.Tests
{
    //--loads of more rows than BatchSize, in batches of two rows
    public class BatchLoadTests : LoadTest
    {
        public BatchLoadTests()
        {
            // SystemLink.Default outlives this test class, so Dispose must set it back, or later
            // tests would run in batches of two.
            SystemLink.Default["BatchSize"] = "2";
        }
        public override void Dispose()
        {
            SystemLink.Default["BatchSize"] = "100";
            base.Dispose();
        }

        /// <summary>
        /// Five rows give batches of 2, 2 and 1, and four rows give two full batches, so both a
        /// short and an exact final batch are checked.
        /// </summary>
        [Theory]
        [InlineData(".xlsx", 5)]
        [InlineData(".xlsx", 4)]
        [InlineData(".csv", 5)]
        [InlineData(".csv", 4)]
        public void EachRowIsSentOnceAndKeepsItsOwnResult(string strExtension, int iRows)
        {
            string strMapping = Workbook(InFolder("Items.xlsx"), ItemMapping("Create"));
            string[] arrItems = Enumerable.Range(1, iRows).Select(x => "A" + x).ToArray();
            string strData = InFolder("Data" + strExtension);
            if (strExtension == ".csv") File.WriteAllText(strData, "Error,Result,Item,Description\n" + string.Concat(arrItems.Select(x => ",," + x + ",Widget\n")));
            else Workbook(strData, new[] { "#SHEET Data", "Error|Result|Item|Description" }.Concat(arrItems.Select(x => "||" + x + "|Widget")).ToArray());
            Xa("DELETE FROM AMFLIB1.SYSLNKFB WHERE LOGPRC = 'Items'");
            using (Form1 form = Login())
            {
                Submit(form, strMapping, strData);
                Assert.Equal(arrItems.Select(x => "Create com.mapics.epdm.Item [itemNumber=" + x + "] {description=Widget} Succeeded"), Creates());
                List<string[]> lstRows = strExtension == ".csv" ? File.ReadAllLines(strData).Select(x => x.Split(',')).ToList() : ReadSheet(strData);
                Assert.Equal(arrItems.Select(x => "Succeeded " + x), lstRows.Skip(1).Select(x => x[1] + " " + x[2]));
                //--one audit row a row: each batch inserts only its own
                Assert.Equal(iRows.ToString(), Xa("SELECT COUNT(*) FROM AMFLIB1.SYSLNKFB WHERE LOGPRC = 'Items'").Single());
            }
        }
    }
}
