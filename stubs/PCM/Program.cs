// Host program stand-in: the start. Makes the kernel and the example project and shows the main
// window. "--product ID" sets the kernel's ProductID (PCM600 by default).
using System;
using System.IO;
using System.Windows.Forms;

namespace PCM
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string product = "PCM600";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--product")
                {
                    product = args[i + 1];
                }
            }
            string bin = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            string data = Path.GetFullPath(Path.Combine(bin, "..", "..", "..", "..", "PCMData"));
            Application.EnableVisualStyles();
            Application.Run(new MainForm(new ExampleProject(product, data)));
        }
    }
}
