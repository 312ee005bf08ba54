/*
 * Exercises AceSimpleFileMonitor through its callback. Every notification is turned into "change
 * filename" text in a BlockingCollection, and the test thread waits on that queue with timeouts. A
 * registered file must report an append and then a delete. A file whose folder does not exist yet
 * is refused, and is accepted once the folder exists.
 */
using System.Collections.Concurrent;
using System.IO;
using AceMonitor;
using Xunit;

namespace Electrical.Tests
{
    public class AceMonitorTests
    {
        [Fact]
        public void WatchedFileReportsChangeAndDelete()
        {
            string file = Path.Combine(HostSession.NewFolder(), "watched.txt");
            File.WriteAllText(file, "first");
            var events = new BlockingCollection<string>();
            var monitor = new AceSimpleFileMonitor();
            // The callback runs on the monitor's thread, so events go through a thread-safe queue
            // that the test can wait on.
            monitor.setFileChangedCallback((name, change) => events.Add(change + " " + Path.GetFileName(name)));
            Assert.True(monitor.addFile(file));
            // The monitor refuses this bare name, while the full path above is accepted.
            Assert.False(monitor.addFile("noextension"));
            monitor.startMonitoring();

            File.AppendAllText(file, " second");
            Assert.True(events.TryTake(out string changed, 10000));
            Assert.Equal("Changed watched.txt", changed);

            // One append may raise more than one change notification, so the queue is emptied
            // until it stays quiet for 500 ms before the delete.
            while (events.TryTake(out _, 500)) { }
            File.Delete(file);
            string deleted = null;
            // Other notifications are skipped until the delete arrives, and the loop ends when 10
            // s pass with nothing reported.
            while (deleted != "Deleted watched.txt" && events.TryTake(out deleted, 10000)) { }
            Assert.Equal("Deleted watched.txt", deleted);
            monitor.stopMonitoring();
        }

        [Fact]
        public void AFileWhoseFolderIsMissingIsWatchedOnceAddedAgainAfterTheFolderIsMade()
        {
            string folder = Path.Combine(HostSession.NewFolder(), "later");
            string file = Path.Combine(folder, "watched.txt");
            var events = new BlockingCollection<string>();
            var monitor = new AceSimpleFileMonitor();
            monitor.setFileChangedCallback((name, change) => events.Add(change + " " + Path.GetFileName(name)));
            // The "later" folder does not exist yet, so registering the file fails.
            Assert.False(monitor.addFile(file));
            Directory.CreateDirectory(folder);
            Assert.True(monitor.addFile(file));
            monitor.startMonitoring();

            File.WriteAllText(file, "first");
            Assert.True(events.TryTake(out string reported, 10000));
            // Only the file name is checked here, not which kind of change was reported.
            Assert.EndsWith(" watched.txt", reported);
            monitor.stopMonitoring();
        }
    }
}
