using System;
using System.Windows.Forms;

namespace SystemLink_Offline_Load
{
    static class Program
    {
        //--USER PASSWORD [MAPPING] [DATA] [TABLES] [REMAINOPEN] loads at once, no arguments show the login
        [STAThread]
        static void Main(string[] args)
        {
            Form1 form;
            if (args.Length < 2) form = new Form1();
            else form = new Form1(args[0], args[1], args.Length > 2 ? args[2] : "", args.Length > 3 ? args[3] : "",
                args.Length > 4 ? args[4] : "", args.Length > 5 ? args[5] : "");
            Application.Run(form);
        }
    }
}
