using System;
using System.IO;
using System.Windows.Forms;
using RSSTray.Configuration;

namespace RSSTray
{
    static class Program
    {
        /// <summary>
        /// Loads the settings, asks for feeds on a first start and runs the scheduled scans from
        /// the tray until Exit.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "feedHistory");
            RSSTrayConfig config = RSSTrayConfig.load();
            frmMainManager.loadConfiguration(config);
            if (config.FeedList.Count == 0)
                frmMainManager.showMainForm();
            frmMainManager.resetFeedWorker(config);
            Application.Run();
        }
    }
}
