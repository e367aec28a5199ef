using System;
using System.Windows.Forms;

namespace GenericEFTInterface
{
    static class Program
    {
        /// <summary>
        /// The till starts the program with its own window handle, where receipts are sent, and its
        /// version number.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Form1.nFromHWnd = new IntPtr(long.Parse(args[0]));
            Application.Run(new Form1 { nTillVersion = int.Parse(args[1]) });
        }
    }
}
