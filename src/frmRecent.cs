using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using RSSTray.Logging;
using RSSTray.Parser;

namespace RSSTray
{
    /// <summary>
    /// The small "recent" window: lists a scan's new items, each to be downloaded or declined.
    /// </summary>
    public class frmRecent : Form
    {
        /// <summary>
        /// Background colours of the message banner.
        /// </summary>
        public enum color
        {
            yellow,
            green,
            white
        }

        Label _lblMessage = new Label();
        Label _lblLine2 = new Label();
        ListView _lstItems = new ListView();
        Button _btnDownload = new Button();
        Button _btnDecline = new Button();

        public frmRecent()
        {
            Text = "RSSTray - recent items";
            ClientSize = new Size(420, 260);
            _lblMessage.Dock = DockStyle.Top;
            _lblMessage.Font = new Font(Font, FontStyle.Bold);
            _lblLine2.Dock = DockStyle.Top;
            _lstItems.Name = "lstItems";
            _lstItems.Dock = DockStyle.Fill;
            _lstItems.View = View.Details;
            _lstItems.FullRowSelect = true;
            _lstItems.Columns.Add("Title", 280);
            _lstItems.Columns.Add("Date", 120);
            _btnDownload.Name = "btnDownload";
            _btnDownload.Text = "Download";
            _btnDownload.Click += (sender, e) => handleSelected(true);
            _btnDecline.Name = "btnDecline";
            _btnDecline.Text = "Decline";
            _btnDecline.Click += (sender, e) => handleSelected(false);
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.Controls.Add(_btnDownload);
            buttons.Controls.Add(_btnDecline);
            // Docking runs from the last control added, so the banner is added last to sit on top.
            Controls.Add(_lstItems);
            Controls.Add(buttons);
            Controls.Add(_lblLine2);
            Controls.Add(_lblMessage);
        }

        public void ShowForm()
        {
            Show();
        }

        public void setMessage(string message, string line2, color color)
        {
            _lblMessage.Text = message;
            _lblLine2.Text = line2;
            _lblMessage.BackColor = _lblLine2.BackColor = Color.FromName(color.ToString());
        }

        /// <summary>
        /// Replaces the list with the items that the history does not hold yet.
        /// </summary>
        public void addEntities(List<FeedEntity> entityList)
        {
            _lstItems.Items.Clear();
            FeedHistoryEntity foundEntity;
            foreach (FeedEntity entity in entityList)
            {
                if (!FeedHistoryCache.checkInHash(entity, out foundEntity))
                    _lstItems.Items.Add(new ListViewItem(new string[] { entity.title, entity.pubDate.ToString() }) { Tag = entity });
            }
            ShowForm();
            if (_lstItems.Items.Count > 0)
            {
                setMessage(_lstItems.Items.Count + " new items", "Download or decline each", color.green);
                frmMainManager.changeNotifyIconSettings(frmMainManager.notificationStatus.newFiles, _lstItems.Items.Count + " new items");
            }
            else
            {
                setMessage("No new items", "Your feeds hold nothing new", color.white);
                frmMainManager.changeNotifyIconSettings(frmMainManager.notificationStatus.idle, "No new items");
            }
        }

        /// <summary>
        /// Downloads (opens the link) or declines each selected item, records it in the history
        /// under its pubDate, and takes it off the list.
        /// </summary>
        void handleSelected(bool download)
        {
            while (_lstItems.SelectedItems.Count > 0)
            {
                ListViewItem item = _lstItems.SelectedItems[0];
                FeedEntity entity = (FeedEntity)item.Tag;
                if (download)
                {
                    try
                    {
                        // Mono's shell opens no link, so there xdg-open is the system's handler.
                        if (Environment.OSVersion.Platform == PlatformID.Unix)
                            Process.Start("xdg-open", entity.link.ToString());
                        else
                            Process.Start(entity.link.ToString());
                    }
                    catch (Win32Exception ex)
                    {
                        // No handler for the link: the item stays listed and the tray shows the error.
                        Logger.writeLog(ex);
                        frmMainManager.changeNotifyIconSettings(frmMainManager.notificationStatus.error, "Could not open the link");
                        return;
                    }
                }
                FeedHistoryCache.addEntity(new FeedHistoryEntity(entity.title, !download, entity.link.ToString(), entity.pubDate, download));
                item.Remove();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // WindowManager keeps this one window for the program's life, so closing hides it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
