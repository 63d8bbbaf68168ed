using System;
using System.Linq;
using System.Windows.Forms;
using SystemLink_Offline_Load;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SystemLink_Offline_Load.Tests
{
    //--Drives Form1 through its own controls, as a user does
    public static class FormDriver
    {
        public const string USER = "xauser", PASSWORD = "xapass";

        public static T Get<T>(Form form, string strName) where T : Control
        {
            return (T)form.Controls.Find(strName, true).Single();
        }
        public static void Click(Form form, string strName)
        {
            Get<Button>(form, strName).PerformClick();
        }
        public static Form1 Login(string strUser = USER, string strPassword = PASSWORD)
        {
            Form1 form = new Form1();
            form.Show();
            Get<TextBox>(form, "txtUserName").Text = strUser;
            Get<TextBox>(form, "txtPassword").Text = strPassword;
            Click(form, "btnLogin");
            return form;
        }
    }
}
