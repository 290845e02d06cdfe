/*
 * Runs the program's jobs end to end on a two-item RSS file written to a temp path and read
 * through its file URL: a scan filling the recent window, the window filtering known items and
 * recording a decline, history lookup and replacement, the settings round trip, and the exceptions
 * for bad input. xunit builds a new instance for each test, so the constructor writes the feed and
 * makes the history folder, and Dispose removes the feed, settings file and history folder and
 * clears the cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RSSTray.Configuration;
using RSSTray.Core;
using RSSTray.ExceptionHandling;
using RSSTray.Parser;
using Xunit;

// The tests share FeedHistoryCache, WindowManager's window and the files beside the program.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RSSTray.Tests
{
    /// <summary>
    /// One test a job, through the classes as the program joins them, on a two-item feed file.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Only its day matters for picking a history file; the third and fifth tests write and
        /// read under this value alone.
        /// </summary>
        static readonly DateTime _day = new DateTime(2001, 2, 3, 10, 0, 0);
        static readonly string _historyFolder = AppDomain.CurrentDomain.BaseDirectory + "feedHistory";
        string _feedFile = Path.GetTempFileName();
        string _feedUrl;

        public JobTests()
        {
            Directory.CreateDirectory(_historyFolder);
            File.WriteAllText(_feedFile, "<rss version='2.0'><channel><title>Test</title>"
                + "<item><title>One</title><link>http://example.invalid/1</link><pubDate>Sat, 03 Feb 2001 10:00:00 +0000</pubDate></item>"
                + "<item><title>Two</title><link>http://example.invalid/2</link><pubDate>Sat, 03 Feb 2001 11:00:00 +0000</pubDate></item>"
                + "</channel></rss>");
            // A file URL, which the Parser loads the same way as an http one.
            _feedUrl = new Uri(_feedFile).ToString();
        }

        public void Dispose()
        {
            File.Delete(_feedFile);
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "RSSTray.config.xml");
            Directory.Delete(_historyFolder, true);
            // The cache is static, so clearing it keeps one test's records from hiding items in
            // the next.
            FeedHistoryCache.mainTable.Clear();
        }

        static T find<T>(Control parent, string name) where T : Control
        {
            // Single fails the test when the name matches no control or more than one.
            return (T)parent.Controls.Find(name, true).Single();
        }

        static string[] titles(ListView list)
        {
            return list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
        }

        /// <summary>
        /// A scan reports back through the message loop of the thread that started it, as in the
        /// program; xunit's own context is put back for what follows the test.
        /// </summary>
        static void startsScan(Action action)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            action();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        [Fact]
        public void scanListsTheFeedsItemsInTheRecentWindow()
        {
            RSSTrayConfig config = new RSSTrayConfig();
            string missingUrl = new Uri(_feedFile + ".missing").ToString();
            config.FeedList.Add(missingUrl);
            config.FeedList.Add(_feedUrl);
            // The missing feed comes first, so seeing both items listed also shows that its
            // failure did not stop the scan before the good feed.
            startsScan(() => new FeedWorker(config, false).beginWork());
            ListView list = find<ListView>(WindowManager.RecentTorrentWindow, "lstItems");
            Stopwatch watch = Stopwatch.StartNew();
            // The items arrive as posted messages on this thread, so DoEvents pumps them, giving
            // up after 20 seconds so the assert reports whatever came.
            while (list.Items.Count < 2 && watch.Elapsed.TotalSeconds < 20)
                Application.DoEvents();
            Assert.Equal(new[] { "One", "Two" }, titles(list));
            // The Parser logs only the inner exception, so a line with this text comes from
            // logging the ExceptionBase it threw.
            Assert.Contains("reading the feed " + missingUrl, File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "RSSTray.log"));
        }

        [Fact]
        public void recentWindowLeavesOutKnownItemsAndRecordsADecline()
        {
            List<FeedEntity> entities = new RSSTray.Parser.Parser().parseRssFeed(_feedUrl);
            // The second argument is declined and the last posted, as frmRecent passes !download
            // and download there.
            FeedHistoryCache.addEntity(new FeedHistoryEntity("One", false, entities[0].link.ToString(), entities[0].pubDate, true));
            frmRecent window = WindowManager.RecentTorrentWindow;
            window.addEntities(entities);
            ListView list = find<ListView>(window, "lstItems");
            Assert.Equal(new[] { "Two" }, titles(list));

            list.Items[0].Selected = true;
            // Decline runs handleSelected(false), which records the item as declined and not
            // posted, then removes it from the list.
            find<Button>(window, "btnDecline").PerformClick();
            Assert.Empty(list.Items);
            // The record is read back from the day file under its pubDate, not from the cache.
            FeedHistoryEntity record = FeedFileParser.readFile(entities[1].pubDate).Single(entity => entity.title == "Two");
            Assert.True(record.declined);
            Assert.False(record.posted);
        }

        [Fact]
        public void historyFindsARecordInItsFileAndReplacesARecordedUrl()
        {
            FeedEntity entity = new FeedEntity { title = "One", link = new Uri("http://example.invalid/1"), pubDate = _day };
            FeedHistoryCache.addEntity(new FeedHistoryEntity("One", true, entity.link.ToString(), _day, false));
            // With the cache emptied, the lookup below can only succeed through the day's history
            // file.
            FeedHistoryCache.mainTable.Clear();
            FeedHistoryEntity found;
            Assert.True(FeedHistoryCache.checkInHash(entity, out found));

            // Same URL and day with new flags: the file must end up with one record, the new one,
            // which Single checks.
            FeedHistoryCache.addEntity(new FeedHistoryEntity("One", false, entity.link.ToString(), _day, true));
            FeedHistoryEntity record = FeedFileParser.readFile(_day).Single();
            Assert.False(record.declined);
            Assert.True(record.posted);
        }

        [Fact]
        public void settingsSavedThroughTheWindowLoadBack()
        {
            frmMainManager.loadConfiguration(new RSSTrayConfig());
            frmMainManager.showMainForm();
            frmMain window = frmMainManager.getMainForm();
            // The blank and space-only lines must not reach the saved list.
            find<TextBox>(window, "txtFeeds").Lines = new[] { "file:///missing/a.xml", "", "  ", "file:///missing/b.xml" };
            // Index 3 is the 30 minute entry.
            find<ComboBox>(window, "cboInterval").SelectedIndex = 3;
            find<CheckBox>(window, "chkPlaySounds").Checked = true;
            // Save resets the feed worker, so it runs under a WinForms context as it does in the
            // program.
            startsScan(() => find<Button>(window, "btnSave").PerformClick());

            RSSTrayConfig loaded = RSSTrayConfig.load();
            Assert.Equal(new[] { "file:///missing/a.xml", "file:///missing/b.xml" }, loaded.FeedList);
            Assert.Equal(3, loaded.Interval);
            Assert.True(loaded.PlaySounds);
            Assert.False(window.Visible);
        }

        [Fact]
        public void unreadableFeedsAndMissingHistoryDaysThrowTheProgramsExceptions()
        {
            RSSTray.Parser.Parser parser = new RSSTray.Parser.Parser();
            // Assert.Throws wants the exact type, so this shows the Parser's wrapper is
            // ExceptionBase itself.
            Assert.Throws<ExceptionBase>(() => parser.parseRssFeed(new Uri(_feedFile + ".missing").ToString()));
            File.WriteAllText(_feedFile, "not xml");
            Assert.Throws<ExceptionBase>(() => parser.parseRssFeed(_feedUrl));
            // The constructor left the history folder empty, so no file exists for this day.
            Assert.Throws<FeedFileParseException>(() => FeedFileParser.readFile(_day));
        }
    }
}
