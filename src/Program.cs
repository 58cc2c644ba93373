/*
 * Chooses the word list and output file, loads the word list, prepares the savers and runs the
 * main form. A single argument such as list.txt becomes the input, and output goes to
 * list.txt.bin; any other argument count keeps word.txt and output.bin. Application.Run is skipped
 * when the form is already disposed after construction.
 */
using System;
using System.Windows.Forms;

namespace SuperBlade
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            string inputFile = "word.txt";
            string outputFile = "output.bin";
            if (args.Length == 1)
            {
                inputFile = args[0];
                outputFile = string.Format("{0}.bin", inputFile);
            }

            WordList.Instance.Init(inputFile);
            MainForm.Init(outputFile);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm form = new MainForm();
            if (!form.IsDisposed)
                Application.Run(form);
        }
    }
}
