/*
 * Keeps a bounded, timestamped in-memory log through one shared static instance. AddLog stamps
 * each entry with local time and drops the oldest once more than 500 are held.
 */
using System;
using System.Collections.Generic;

namespace EvdaVex.TorleLixBase
{
    /// <summary>
    /// Protokoll des Web-Verkehrs: keeps the latest entries with their time.
    /// </summary>
    public class LogStore
    {
        private const int MaxEntries = 500;

        private static readonly LogStore instance = new LogStore();

        private readonly Queue<string> entries = new Queue<string>();

        public static LogStore Instance
        {
            get
            {
                return instance;
            }
        }

        public void AddLog(string entry)
        {
            // The lock keeps an enqueue and its trim together across threads. For example, the
            // 501st entry pushes out the first one.
            lock (entries)
            {
                entries.Enqueue(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, entry));
                if (entries.Count > MaxEntries)
                {
                    entries.Dequeue();
                }
            }
        }
    }
}
