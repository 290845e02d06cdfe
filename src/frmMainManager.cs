/*
 * Holds the application's single main form and the current scheduled feed worker, and forwards
 * form and tray-icon calls to that form.
 */
using RSSTray.Configuration;
using RSSTray.Logging;
using RSSTray.Core;
using RSSTray.Parser;
using RSSTray.ExceptionHandling;

namespace RSSTray
{
    class frmMainManager
    {
        internal enum notificationStatus
        {
            idle,
            parsingRss,
            newFiles,
            error
        }

        static frmMain _mainForm = new frmMain();
        static FeedWorker _worker;

        public static void showMainForm()
        {
            // hideMainForm leaves the form minimized, so the state is set back to Normal before
            // showing.
            _mainForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
            _mainForm.Show();
        }

        public static void hideMainForm()
        {
            _mainForm.Hide();
            _mainForm.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        public static frmMain getMainForm()
        {
            return _mainForm;
        }

        public static void resetFeedWorker(RSSTrayConfig config)
        {
            changeNotifyIconSettings(notificationStatus.parsingRss, "Working...");
            Logger.writeLog("Restarting the worker");
            // The old worker's timer is stopped before the worker is replaced, so only the new
            // worker keeps scheduling scans; the new one scans at once and then on its own timer.
            if (_worker != null)
            {
                _worker.stop();
            }

            _worker = new FeedWorker(config,true );
            _worker.beginWork();
        }

        public static void loadConfiguration(RSSTrayConfig configuration)
        {
            _mainForm.loadConfiguration(configuration);
        }


        public static void changeNotifyIconSettings(notificationStatus status, string message)
        {
            _mainForm.changeNotifyIconSettings(status, message);
        }
    }
}
