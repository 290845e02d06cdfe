/*
 * Holds one history record: the item's title and URL, its post date, and the posted and declined
 * flags that get saved as XML attributes.
 */
using System;

namespace RSSTray
{
    class FeedHistoryEntity
    {
        public String title;
        public bool declined;
        public String url;
        public DateTime postdate;
        public bool posted;

        public FeedHistoryEntity()
        {
        }

        public FeedHistoryEntity(string title, bool declined, string url, DateTime postdate, bool posted)
        {
            this.title = title;
            this.declined = declined;
            this.url = url;
            this.posted = posted;
            this.postdate = postdate;
        }

    }
}
