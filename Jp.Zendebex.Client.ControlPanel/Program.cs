using System;
using System.IO;
using System.Windows.Forms;
using Jp.Zendebex.Client.ControlPanel.Properties;
using Jp.Zendebex.Client.Core;

namespace Jp.Zendebex.Client.ControlPanel
{
    public class Program : AbstractProgram
    {
        private static Program _instance;

        [STAThread]
        public static void Main()
        {
            using (var program = new Program())
            {
                // A second launch raises the window of the first and exits.
                program.Start(MultipleLaunchedReaction.Popup);
            }
        }

        public Program()
        {
            _instance = this;
            // The views ship in the html folder beside the program; an empty setting points there.
            if (string.IsNullOrEmpty(Settings.Default.Application_OfflineDocumentRoot))
            {
                Settings.Default.Application_OfflineDocumentRoot = Path.Combine(BinaryPath, "html") + Path.DirectorySeparatorChar;
            }
        }

        public static Program Instance
        {
            get { return _instance; }
        }

        protected override void Run()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
