/*
 * Keeps an in-memory copy of the history files and keeps it in step with them. The copy is keyed
 * by day file path, and each day holds a table from entry URL to entry. A day is loaded from disk
 * lazily, the first time an add or a lookup touches it. addEntity appends a new URL, or rewrites
 * the day's file when it replaces a known one. checkInHash reports whether a feed item's link is
 * already recorded for its publication day.
 */
using System;
using System.Collections;
using RSSTray.Parser;
using System.IO;

namespace RSSTray
{
    class FeedHistoryCache
    {
        public static Hashtable mainTable = new Hashtable();

        public static void addEntity(FeedHistoryEntity entityToAdd)
        {
            string file = FeedFileParser.getFilePathFromDate(entityToAdd.postdate);
            Hashtable table = new Hashtable();
            // If the day is neither cached nor on disk, table stays a fresh table that is never
            // put into mainTable. The entry still reaches disk, and the next call loads it back
            // from that file.
            if (mainTable[file] == null && File.Exists(file))
                FeedHistoryCache.loadFile(entityToAdd.postdate);
            if (mainTable.Contains(file))
                table = (Hashtable)mainTable[file];
            if (table[entityToAdd.url] == null)
            {
                table.Add(entityToAdd.url, entityToAdd);
                FeedFileParser.writeFile(entityToAdd);
            }
            else
            {
                // A known URL is replaced by deleting the day file, writing every other entry
                // back, and then writing the new one, because writeFile can only append.
                FeedFileParser.flushFile(entityToAdd);
                Hashtable localTable = (Hashtable)table.Clone();
                localTable.Remove(entityToAdd.url);
                foreach (FeedHistoryEntity entityL in localTable.Values)
                {
                    FeedFileParser.writeFile(entityL);
                }
                localTable.Add(entityToAdd.url, entityToAdd);
                FeedFileParser.writeFile(entityToAdd);
                mainTable[file] = localTable;
               
            }
        }

        public static bool checkInHash(FeedEntity entityTocheck, out FeedHistoryEntity foundEntity)
        {
            foundEntity = null;
            string file = FeedFileParser.getFilePathFromDate(entityTocheck.pubDate);
            if (mainTable[file ] == null && File.Exists(file))
                FeedHistoryCache.loadFile(entityTocheck.pubDate);
            if (mainTable[file] != null)
                return checkInInternalHash(entityTocheck, out foundEntity);
            return false;
        }

        public static bool checkInInternalHash(FeedEntity entityToCheck, out FeedHistoryEntity foundEntity)
        {
            foundEntity = null;
            string file = FeedFileParser.getFilePathFromDate(entityToCheck.pubDate);
            if (mainTable[file] != null)
            {
                Hashtable table = (Hashtable)mainTable[file];
                // Matches only when the link's string form equals a stored url exactly.
                if (table[entityToCheck.link.ToString()] != null)
                {
                    foundEntity = (FeedHistoryEntity)table[entityToCheck.link.ToString()];
                    return true;
                }
            }
            return false;              
        }

        private static void loadFile(DateTime date)
        {
            Hashtable localHash = new Hashtable();
            foreach (FeedHistoryEntity localEntity in FeedFileParser.readFile(date))
            {
                // Hashtable.Add throws on a URL that appears twice in one file, and the Add below
                // throws if the path is already cached; neither exception is caught here.
                localHash.Add(localEntity.url, localEntity);
            }
            mainTable.Add(FeedFileParser.getFilePathFromDate(date), localHash);
        }
    }
}
