/*
 * Gives static access to a single recent-items window. The static constructor creates and shows it
 * the first time any member is used, so the first message or display call opens it.
 */
using System.Collections.Generic;
using RSSTray.Parser;

namespace RSSTray
{
    public class WindowManager
    {
        public static frmRecent RecentTorrentWindow;
        static WindowManager()
        {            
            RecentTorrentWindow = new frmRecent();
          
            RecentTorrentWindow.ShowForm();
        }

        public static void displayNewTorrent(List<FeedEntity> entityList)
        {
           RecentTorrentWindow.addEntities(entityList);
        }

        public static void setMessage(string message, string line2, frmRecent.color color)
        {
            RecentTorrentWindow.setMessage(message, line2, color);
        }

    }
}
