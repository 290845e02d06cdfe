using System;

namespace RSSTray.Parser
{
    /// <summary>
    /// One item of a feed; link keys its history record and pubDate picks the day's history file.
    /// </summary>
    public class FeedEntity
    {
        public String title;
        public Uri link;
        public DateTime pubDate;
    }
}
