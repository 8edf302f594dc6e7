/*
 * Entry point that enables visual styles and runs MainForm with the command-line arguments,
 * showing any escaping exception's message in a message box.
 */
using System;
using System.Windows.Forms;

namespace IXVEVO.DocViewer
{
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                Application.EnableVisualStyles();
                Application.Run(new MainForm(args));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
