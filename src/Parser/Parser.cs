using System;
using System.Collections.Generic;
using System.Xml;
using RSSTray.Core;
using RSSTray.Logging;

namespace RSSTray.Parser
{
    /// <summary>
    /// Reads an RSS document from an http, https or file URL.
    /// </summary>
    class Parser
    {
        /// <summary>
        /// One FeedEntity per item; any failure is logged and thrown as ExceptionBase.
        /// </summary>
        internal List<FeedEntity> parseRssFeed(string feed)
        {
            try
            {
                List<FeedEntity> list = new List<FeedEntity>();
                XmlDocument doc = new XmlDocument();
                doc.Load(feed);
                foreach (XmlNode item in doc.SelectNodes("//item"))
                {
                    FeedEntity entity = new FeedEntity();
                    entity.title = item["title"].InnerText;
                    entity.link = new Uri(item["link"].InnerText.Trim());
                    entity.pubDate = DateTime.Parse(item["pubDate"].InnerText);
                    list.Add(entity);
                }
                return list;
            }
            catch (Exception ex)
            {
                Logger.writeLog(ex);
                throw new ExceptionBase("An error occured when reading the feed " + feed, ex);
            }
        }
    }
}
