/*
 * Stores feed history as one XML file per day, with one feed element per entry whose attributes
 * hold the entry's fields. getFilePathFromDate maps a date to its day file, and the other three
 * methods find their file through it, so each entry is filed by its postdate's day. writeFile
 * appends one entry by loading, extending and re-saving the whole file. readFile turns the feed
 * elements back into entities, and flushFile deletes a day's file so callers can rebuild it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RSSTray.ExceptionHandling;
using System.Xml;
using System.Xml.XPath;
using RSSTray.Core;
using System.IO;
namespace RSSTray
{
    internal class FeedFileParser
    {
        /// <summary>
        /// Missing declined or posted attributes come back as empty strings, which
        /// Convert.ToBoolean rejects, so one malformed entry fails the whole read instead of being
        /// skipped.
        /// </summary>
        internal static List<FeedHistoryEntity> readFile(DateTime date)
        {
            try
            {
                List<FeedHistoryEntity> list = new List<FeedHistoryEntity>();
                XmlDocument doc = new XmlDocument();
                doc.Load(getFilePathFromDate(date));
                XPathNavigator navi = doc.CreateNavigator();
                navi.MoveToFirstChild();
                // Collects feed elements below the top element the navigator was just moved onto;
                // passing false leaves that top element itself out of the match.
                XPathNodeIterator iterator = navi.SelectDescendants("feed", "", false);
                foreach (XPathNavigator subNav in iterator)
                {

                    FeedHistoryEntity entity = new FeedHistoryEntity();
                    entity.declined = Convert.ToBoolean(subNav.GetAttribute("declined", ""));
                    entity.postdate = new DateTime();
                    // postdate is written as a short date string, so no time of day is restored;
                    // if parsing fails, TryParse leaves the field at DateTime's default value.
                    DateTime.TryParse(subNav.GetAttribute("postdate", ""), out entity.postdate);
                    entity.posted = Convert.ToBoolean(subNav.GetAttribute("posted", ""));
                    entity.title = subNav.GetAttribute("title", "");
                    entity.url = subNav.GetAttribute("url", "");
                    list.Add(entity);
                }
                return list;
            }
            catch (Exception ex)
            {
                RSSTray.Logging.Logger.writeLog(ex);
                throw new FeedFileParseException("An error occured when reading the feed file" + date, ex);
            }
        }

        public static string getFilePathFromDate(DateTime date)
        {
            // Month and day are zero-padded, so month 3 and day 7 give a name ending in
            // -03-07.xml. The time part is ignored, so all entries of one day share a file.
            return AppDomain.CurrentDomain.BaseDirectory + "feedHistory\\" + date.Year + "-" + date.Month.ToString().PadLeft(2, '0') + "-" + date.Day.ToString().PadLeft(2, '0') + ".xml";
        }

        internal static void writeFile(FeedHistoryEntity feedHistoryEntity)
        {
            try
            {
                string filePath = FeedFileParser.getFilePathFromDate(feedHistoryEntity.postdate );
                XmlDocument doc = new XmlDocument();
                // A new file gets only an XML declaration and an empty feeds root; closing the
                // writer ends the open element, so the load below succeeds. The feedHistory folder
                // is not created here.
                if (!File.Exists(filePath))
                {
                    XmlTextWriter tw = new XmlTextWriter(filePath, Encoding.UTF8);
                    tw.Formatting = Formatting.Indented;
                    tw.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                    tw.WriteStartElement("feeds");
                    tw.Close();
                    doc.Load(filePath);
                }
                else
                    doc.Load(filePath);
                XmlNode root = doc.DocumentElement;
                XmlElement node = doc.CreateElement("feed");
                node.SetAttribute("declined", feedHistoryEntity.declined.ToString());
                node.SetAttribute("postdate", feedHistoryEntity.postdate.ToShortDateString());
                node.SetAttribute("posted", feedHistoryEntity.posted.ToString());
                node.SetAttribute("title", feedHistoryEntity.title);
                node.SetAttribute("url", feedHistoryEntity.url);
                // The entry is appended under the root and the whole document is saved again, so
                // every call rewrites the file.
                root.AppendChild(node);
                doc.Save(filePath);
            }
            catch (Exception ex)
            {
                RSSTray.Logging.Logger.writeLog(ex);
                throw new FeedFileParseException("An error occured when writing the feed entry " + feedHistoryEntity.title + " to file" + feedHistoryEntity.postdate, ex);
            }
        }
        internal static void flushFile(FeedHistoryEntity feedHistoryEntity)
        {
            try
            {
                string filePath = FeedFileParser.getFilePathFromDate(feedHistoryEntity.postdate);
                if (File.Exists(filePath))
                    File.Delete(filePath);
            }
            catch (Exception ex)
            {
                // Unlike the read and write methods, this one wraps a failure without logging it.
                throw new ExceptionBase("An error occured when flushing the file " + feedHistoryEntity.postdate, ex);

            }
        }
    }
}
