/*
 * Builds the settings window and the tray icon in code, and moves values between the window and an
 * RSSTrayConfig. loadConfiguration fills the controls and keeps that object; Save writes the
 * edited values back into the same object, saves it, hands it to frmMainManager.resetFeedWorker
 * and hides the window. The tray menu and double-click reach the window only through
 * frmMainManager. Scans switch the tray icon and tooltip through changeNotifyIconSettings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RSSTray.Configuration;
using RSSTray.Properties;

namespace RSSTray
{
    /// <summary>
    /// The settings window; it also owns the tray icon and its menu.
    /// </summary>
    public class frmMain : Form
    {
        /// <summary>
        /// Set by loadConfiguration and changed in place by Save; the Scan now item reads it, so it
        /// must be loaded before that item is used.
        /// </summary>
        RSSTrayConfig _configuration;
        TextBox _txtFeeds = new TextBox();
        ComboBox _cboInterval = new ComboBox();
        CheckBox _chkPlaySounds = new CheckBox();
        Button _btnSave = new Button();
        NotifyIcon _notifyIcon = new NotifyIcon();

        public frmMain()
        {
            Text = "RSSTray - settings";
            ClientSize = new Size(420, 260);
            Label lblFeeds = new Label();
            lblFeeds.Text = "Feed URLs, one a line:";
            lblFeeds.Dock = DockStyle.Top;
            _txtFeeds.Name = "txtFeeds";
            _txtFeeds.Multiline = true;
            _txtFeeds.ScrollBars = ScrollBars.Vertical;
            _txtFeeds.Dock = DockStyle.Fill;
            _cboInterval.Name = "cboInterval";
            _cboInterval.DropDownStyle = ComboBoxStyle.DropDownList;
            // The order of these six items is the Interval scale, index 0 for 5 minutes up to
            // index 5 for 120, so Interval and SelectedIndex map one to one.
            _cboInterval.Items.AddRange(new object[] { "Scan every 5 minutes", "Scan every 10 minutes", "Scan every 15 minutes", "Scan every 30 minutes", "Scan every 60 minutes", "Scan every 120 minutes" });
            _cboInterval.Dock = DockStyle.Bottom;
            _chkPlaySounds.Name = "chkPlaySounds";
            _chkPlaySounds.Text = "Play a sound when a scan starts";
            _chkPlaySounds.Dock = DockStyle.Bottom;
            _btnSave.Name = "btnSave";
            _btnSave.Text = "Save";
            _btnSave.Dock = DockStyle.Bottom;
            _btnSave.Click += new EventHandler(_btnSave_Click);
            // Docking runs from the last control added: the label on top, Save at the bottom.
            Controls.Add(_txtFeeds);
            Controls.Add(_cboInterval);
            Controls.Add(_chkPlaySounds);
            Controls.Add(_btnSave);
            Controls.Add(lblFeeds);

            _notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            _notifyIcon.ContextMenuStrip.Items.Add("Settings", null, (sender, e) => frmMainManager.showMainForm());
            // A one-off FeedWorker on the current settings, a separate object from the one
            // resetFeedWorker sets up.
            _notifyIcon.ContextMenuStrip.Items.Add("Scan now", null, (sender, e) => new FeedWorker(_configuration, false).beginWork());
            _notifyIcon.ContextMenuStrip.Items.Add("Exit", null, (sender, e) =>
            {
                // The icon is taken off the tray before Application.Exit ends the message loop
                // that Main started.
                _notifyIcon.Visible = false;
                Application.Exit();
            });
            _notifyIcon.DoubleClick += (sender, e) => frmMainManager.showMainForm();
            changeNotifyIconSettings(frmMainManager.notificationStatus.idle, "RSSTray");
            _notifyIcon.Visible = true;
        }

        public void loadConfiguration(RSSTrayConfig configuration)
        {
            _configuration = configuration;
            _txtFeeds.Lines = configuration.FeedList.ToArray();
            // Interval must lie in 0..5, since a SelectedIndex outside the six items throws; a new
            // RSSTrayConfig gives 0, the 5 minute entry.
            _cboInterval.SelectedIndex = configuration.Interval;
            _chkPlaySounds.Checked = configuration.PlaySounds;
        }

        void _btnSave_Click(object sender, EventArgs e)
        {
            // A new list, so that a scan still running goes on over the old one.
            List<string> feedList = new List<string>();
            // Blank and space-only lines are dropped and the rest trimmed, so the lines "  a ",
            // "", " " save as the single feed "a".
            foreach (string line in _txtFeeds.Lines)
            {
                if (line.Trim().Length > 0)
                    feedList.Add(line.Trim());
            }
            _configuration.FeedList = feedList;
            _configuration.Interval = _cboInterval.SelectedIndex;
            _configuration.PlaySounds = _chkPlaySounds.Checked;
            // The file is written before the worker is reset, so it already holds the settings the
            // new worker runs on.
            _configuration.save();
            frmMainManager.resetFeedWorker(_configuration);
            frmMainManager.hideMainForm();
        }

        internal void changeNotifyIconSettings(frmMainManager.notificationStatus status, string message)
        {
            switch (status)
            {
                case frmMainManager.notificationStatus.idle:
                    _notifyIcon.Icon = Resources.Rss1;
                    break;
                case frmMainManager.notificationStatus.parsingRss:
                    _notifyIcon.Icon = Resources.Recharger;
                    break;
                case frmMainManager.notificationStatus.newFiles:
                    _notifyIcon.Icon = Resources.download;
                    break;
                // The error status and any other value land here and show the warning icon.
                default:
                    _notifyIcon.Icon = Resources.warning_icon;
                    break;
            }
            _notifyIcon.Text = message;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The program lives in the tray, so closing the settings window hides it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                frmMainManager.hideMainForm();
            }
            // Other close reasons, such as Application.Exit, are not cancelled, so the program can
            // still end.
            base.OnFormClosing(e);
        }
    }
}
