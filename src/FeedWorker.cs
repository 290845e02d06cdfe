/*
 * Runs feed scans on a BackgroundWorker and, for a scheduled worker, repeats them on a Windows
 * Forms timer. beginWork starts the first scan at once and arms the timer. Each tick stops the
 * timer, starts a scan only if the last one has finished, then re-arms it. A scan parses every
 * configured feed on a worker thread and passes a feedScanResult to the completion handler. That
 * handler logs the empty feeds and hands the found items to the recent-items window.
 */
using System;
using System.Collections.Generic;
using RSSTray.Configuration;
using System.ComponentModel;
using System.Windows.Forms;
using RSSTray.Parser;
using RSSTray.Core;
using RSSTray.Logging;
using RSSTray.Sounds;
using System.Threading;

namespace RSSTray
{
    class FeedWorker
    {
        #region Member Variables
        bool _isScheduledWorker;
        System.Windows.Forms.Timer _waitTimer = new System.Windows.Forms.Timer();
        RSSTrayConfig _configuration;
        RSSTray.Parser.Parser _parser = new RSSTray.Parser.Parser();
        /// <summary>
        /// Carries both lists from DoWork, through e.Result, to RunWorkerCompleted.
        /// </summary>
        struct feedScanResult
        {
            public List<string> emptyFeeds;
            public List<FeedEntity> entityList;
        }
        BackgroundWorker _backgroundWorker = new BackgroundWorker();
        #endregion

        #region Constructors
        public FeedWorker(RSSTrayConfig configuration, bool isScheduledWorker)
        {
            _isScheduledWorker = isScheduledWorker;
            _configuration = configuration;
            // Handlers are attached once here, so beginWork and the timer only have to start the
            // worker.
            _backgroundWorker.DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
            _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_backgroundWorker_RunWorkerCompleted);
            _waitTimer.Tick += new EventHandler(_waitTimer_Tick);
        }
        #endregion

        #region Methods

        internal void beginWork()
        {
            WindowManager.setMessage("Loading...", "Scanning your subscribed RSS feeds", frmRecent.color.yellow );
            // Called without an IsBusy check, so beginWork expects a worker with no scan running,
            // as a newly built one is.
            _backgroundWorker.RunWorkerAsync();
            if (_configuration.PlaySounds)
                SoundResources.playFeedSearchStartSound();
            if (_isScheduledWorker)
            {
                int interval = 0;
                // Maps the configured code to minutes. Code 3, for example, gives 30, so Interval
                // becomes 30 * 1000 * 60 = 1,800,000 ms; any code not listed falls back to 5
                // minutes.
                switch (_configuration.Interval)
                {
                    case 1:
                        interval = 10;//10 minutes
                        break;
                    case 2:
                        interval = 15;//15 minutes
                        break;
                    case 3:
                        interval = 30;//30 minutes
                        break;
                    case 4:
                        interval = 60;//60 minutes
                        break;
                    case 5:
                        interval = 120;//120 minutes
                        break;
                    default:
                        interval = 5;
                        break;
                }
                _waitTimer.Interval = interval * 1000 * 60;
                Logger.writeLog("Setting timer interval to " + _waitTimer.Interval + "ms, going to sleep");
                _waitTimer.Start();
            }
        }


        void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When DoWork threw something other than ExceptionBase, Error holds it and reading Result
            // would rethrow it; such a scan is silently dropped.
            if (e.Error == null)
            {
                feedScanResult result = (feedScanResult)e.Result;

                Logger.writeLog("Scan for new files conplete, found " + result.entityList.Count + " in feeds");
                if (result.emptyFeeds.Count > 0)
                {
                    foreach (String feed in result.emptyFeeds)
                    {
                        Logger.writeLog("Feed returned zero results: " + feed);
                    }
                }
                // Only the found items are handed on; the names of empty feeds are just logged.
                WindowManager.displayNewTorrent(result.entityList);
            }
        }

        void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Both lists are locals filled on the worker thread and read only after completion.
            List<FeedEntity> feedList = new List<FeedEntity>();
            List<String> emptyFeeds = new List<string>();
            // An ExceptionBase from a feed is logged and skips only that feed.
            foreach (String feed in _configuration.FeedList)
            {
                try
                {
                    List<FeedEntity> feeds = _parser.parseRssFeed(feed);
                    // A feed that yields no items is recorded by name and adds nothing to
                    // feedList.
                    if(feeds.Count < 1 ){
                        emptyFeeds.Add(feed);
                    }
                    foreach (FeedEntity entity in feeds)
                    {
                        feedList.Add(entity);
                    }
                }
                catch (ExceptionBase ex)
                {
                    Logger.writeLog(ex);
                }
            }
            feedScanResult result = new feedScanResult();
            result.emptyFeeds = emptyFeeds;
            result.entityList = feedList;
            e.Result = result;
        }

        void _waitTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps ticks from piling up while this handler runs; the timer
            // restarts at the end whether or not a scan began.
            _waitTimer.Stop();
            // A tick that comes while the last scan is still running skips this round instead of
            // starting a second scan.
            if (!_backgroundWorker.IsBusy)
            {
                if (_configuration.PlaySounds)
                {
                    SoundResources.playFeedSearchStartSound();
                }
                frmMainManager.changeNotifyIconSettings(frmMainManager.notificationStatus.parsingRss, "Working...");
                _backgroundWorker.RunWorkerAsync();
               
            }
            Logger.writeLog("Sleeping for " + _waitTimer.Interval + " miliseconds before next scan for new torrents");
            _waitTimer.Start();
        }

        internal void stop()
        {
            // Only the timer stops; a scan already running still completes and shows its results.
            _waitTimer.Stop();
        }

        #endregion
    }
}
