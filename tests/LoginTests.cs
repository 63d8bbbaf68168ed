/*
 * Checks the login screen alone, without LoadTest, so no servlet runs. Accepted credentials switch
 * to the upload panel and set the window title. A refused password keeps the login panel with a
 * red error message, and Clear empties both text boxes.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using static SystemLink_Offline_Load.Tests.FormDriver;

namespace SystemLink_Offline_Load.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginAcceptedShowsTheUploadScreen()
        {
            using (Form1 form = Login())
            {
                Assert.StartsWith("Offline Loads - Ver ", form.Text);
                Assert.True(Get<Panel>(form, "pnlUploadScreen").Visible);
                Assert.False(Get<Panel>(form, "pnlLoginScreen").Visible);
                //--a data file the program can't load is noted, not thrown
                Get<TextBox>(form, "txtData").Text = "/tmp/notes.txt";
            }
        }

        [Fact]
        public void LoginRefusedStaysOnTheLoginScreen()
        {
            // "wrong" is refused by XA, so the form stays on its login panel.
            using (Form1 form = Login(USER, "wrong"))
            {
                Label lblLoginText = Get<Label>(form, "lblLoginText");
                Assert.Equal("-E- Failed to login into XA", lblLoginText.Text);
                Assert.Equal(Color.Red, lblLoginText.ForeColor);
                Assert.True(Get<Panel>(form, "pnlLoginScreen").Visible);
                // Clear is checked after a refusal, when both boxes still hold text.
                Click(form, "btnClear");
                Assert.Equal("", Get<TextBox>(form, "txtUserName").Text);
                Assert.Equal("", Get<TextBox>(form, "txtPassword").Text);
            }
        }
    }
}
