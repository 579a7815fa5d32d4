/*
 * Sets up Windows Forms, checks the command line and opens the main form only when the data file
 * named by the file parameter exists.
 */
namespace ProdListMaker
{
    using System;

    using System.Windows.Forms;
    using CommandLine.Utility;
    using System.IO;

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Arguments CommandLine = new Arguments(args);
            if (args.Length == 0)
            {
                MessageBox.Show("Invalid program command line parameter. Missing data file parameter.");
                return;
            }
            // A missing file parameter gives null from the lookup, and File.Exists returns false
            // for null, so that case also stops here.
            if (!File.Exists(CommandLine["file"]))
            {
                MessageBox.Show("No data file found. Product list generation not completed. " + CommandLine["file"]);
                return;
            }

            Application.Run(new Form1());
        }
    }
}
