/*
 * Checks that ReversionManager persists backup runs in a backup.json index under a per-test
 * temporary folder, and that restoring a run through AsyncReversionWorker behaves correctly.
 * Saving, updating and removing runs are checked against fresh reloads of the index. A damaged
 * index must be reported and never rewritten. The restore tests start RestoreBackup on a pool
 * thread. They then wait, with timeouts, on primitives signalled by ForwardFinishedEvent or the
 * worker's Failed event, because the worker reports its end asynchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using AbCommons.Models;
using FusionGlobal.Models;
using FusionHardlink;
using FusionReversion;
using FusionReversion.AsyncWorker;
using FusionReversion.Models;
using Xunit;

namespace FileFusion.Tests
{
    public class ReversionTests
    {
        /// <summary>
        /// Hard links cannot be counted here (no Win32); every existing file counts as a link.
        /// </summary>
        private class AnyFileIsLink : IHardlinkDetector
        {
            public bool IsHardlink(string filePath) => File.Exists(filePath);
        }

        /// <summary>
        /// The POSIX link call creates a hard link and returns 0 on success. It is only called on
        /// Linux.
        /// </summary>
        [DllImport("libc", SetLastError = true)]
        private static extern int link(string oldpath, string newpath);

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty folder.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        // The stand-in's LocalAppData path is LocalAppData/Company/Application: a rooted company
        // name puts it under the temporary folder.
        private AppInformation AppInfo => new AppInformation { CompanyName = folder, ApplicationName = "FileFusion" };

        /// <summary>
        /// The distinctive ActualSavings value lets the reload check confirm that the analytics
        /// were written and read back.
        /// </summary>
        private static FusionAnalytics NewAnalytics() => new FusionAnalytics { ScanAnalytics = new ScanAnalytics(), ActualSavings = 42 };

        private string Write(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ManagerSavesLoadsUpdatesAndRemovesRuns()
        {
            var manager = new ReversionManager(AppInfo, null);
            var entries = new List<ReversionEntry>
            {
                new ReversionEntry { SourceFile = "a", References = new List<string> { "b", "c" } }
            };

            var container = manager.SaveBackup(entries, NewAnalytics());

            Assert.True(File.Exists(Path.Combine(folder, "FileFusion", "backup.json")));
            // A second manager reads the index from disk, so this proves persistence rather than
            // in-memory state.
            var loaded = Assert.Single(new ReversionManager(AppInfo, null).LoadBackups());
            Assert.Equal(container.ID, loaded.ID);
            Assert.Equal(42, loaded.Analytics.ActualSavings);
            // Entries are not part of the container; they come back only through LoadEntries for a
            // loaded run.
            Assert.Equal(new[] { "b", "c" }, manager.LoadEntries(loaded).Single().References);

            container.IsRestored = true;
            entries[0].References.Remove("c");
            // One UpdateBackup call must persist both the container's IsRestored flag and the
            // shortened reference list.
            manager.UpdateBackup(container, entries);
            loaded = Assert.Single(manager.LoadBackups());
            Assert.True(loaded.IsRestored);
            Assert.Equal(new[] { "b" }, manager.LoadEntries(loaded).Single().References);

            manager.RemoveBackup(container);
            Assert.Empty(manager.LoadBackups());
            // A run that is no longer listed is not an error.
            manager.RemoveBackup(container);
            Assert.Empty(manager.LoadBackups());
        }

        [Fact]
        public void UnreadableIndexIsNotOverwritten()
        {
            var manager = new ReversionManager(AppInfo, null);
            var index = Path.Combine(folder, "FileFusion", "backup.json");
            // Writing here relies on the manager's constructor having created the FileFusion
            // folder.
            File.WriteAllText(index, "[ { broken");
            var entries = new List<ReversionEntry>
            {
                new ReversionEntry { SourceFile = "a", References = new List<string> { "b" } }
            };

            // A malformed index yields null instead of an empty list. Saving throws, while
            // updating and removing return quietly; all of them leave the bytes checked below as
            // they were.
            Assert.Null(manager.LoadBackups());
            Assert.Throws<InvalidDataException>(() => manager.SaveBackup(entries, NewAnalytics()));
            manager.UpdateBackup(new ReversionContainer { ID = Guid.NewGuid(), BackupPath = Path.Combine(folder, "x") }, entries);
            manager.RemoveBackup(new ReversionContainer { ID = Guid.NewGuid() });

            Assert.Equal("[ { broken", File.ReadAllText(index));
        }

        [Fact]
        public void RestoringARunGivesEachLinkItsOwnCopyAndKeepsReferencesOfAMissingSource()
        {
            // Every existing file counts as a link, so the result does not depend on whether the
            // system could make a real hard link.
            var worker = new AsyncReversionWorker(null, new AnyFileIsLink());
            var manager = new ReversionManager(AppInfo, null, worker);

            // A real hard link where the system can make one, else a copy.
            var source = Write("source.txt", "kept");
            var linked = Path.Combine(folder, "linked.txt");
            // If link returns non-zero, or the system is not Linux, a plain copy stands in for the
            // link.
            if (!OperatingSystem.IsLinux() || link(source, linked) != 0)
                File.Copy(source, linked);

            // The recorded source and its first reference are gone: the next reference is kept
            // as the source and must not be deleted.
            var r1 = Write("r1.txt", "other");
            var r2 = Write("r2.txt", "other");
            var entries = new List<ReversionEntry>
            {
                new ReversionEntry { SourceFile = source, References = new List<string> { linked } },
                new ReversionEntry
                {
                    SourceFile = Path.Combine(folder, "gone.txt"),
                    References = new List<string> { Path.Combine(folder, "gone-too.txt"), r1, r2 }
                }
            };
            var container = manager.SaveBackup(entries, NewAnalytics());

            // A counting semaphore records every finished report, so an extra report after a
            // restore can be detected.
            using var finished = new SemaphoreSlim(0);
            manager.ForwardFinishedEvent = () => finished.Release();
            // Started off the test's synchronization context, so the worker reports on the pool.
            Task.Run(() => manager.RestoreBackup(container)).Wait();

            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            // Changing the source after the restore must not reach linked. That only holds if the
            // restore broke the link and gave linked its own content.
            File.WriteAllText(source, "changed");
            Assert.Equal("kept", File.ReadAllText(linked));
            Assert.Equal("other", File.ReadAllText(r1));
            Assert.Equal("other", File.ReadAllText(r2));

            // Restoring again reports the end once, not once for each earlier restore.
            Task.Run(() => manager.RestoreBackup(container)).Wait();
            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            Assert.False(finished.Wait(TimeSpan.FromMilliseconds(200)));
        }

        [Fact]
        public void UndoOfARunWithoutEntriesFileReportsFailure()
        {
            var worker = new AsyncReversionWorker(null, new AnyFileIsLink());
            var manager = new ReversionManager(AppInfo, null, worker);
            using var failed = new ManualResetEventSlim();
            using var finished = new ManualResetEventSlim();
            worker.Failed += (error, message) => failed.Set();
            manager.ForwardFinishedEvent = finished.Set;

            // The BackupPath points to a folder that does not exist, so no entries file can be
            // read. The worker must raise Failed and never report finished.
            var container = new ReversionContainer { ID = Guid.NewGuid(), BackupPath = Path.Combine(folder, "missing") };
            Task.Run(() => manager.RestoreBackup(container)).Wait();

            Assert.True(failed.Wait(TimeSpan.FromSeconds(30)));
            Assert.False(finished.Wait(TimeSpan.FromMilliseconds(200)));
        }
    }
}
