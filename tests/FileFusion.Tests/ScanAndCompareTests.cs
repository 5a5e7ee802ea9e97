using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AbCommons.Models;
using AbLog.Commons;
using AbMft.FileSystemScanner;
using FusionComparison;
using FusionComparison.Services;
using FusionGlobal.Enums;
using FusionGlobal.Filter;
using FusionGlobal.Helper;
using FusionGlobal.Interfaces;
using FusionGlobal.Models;
using FusionScanner;
using Xunit;

namespace FileFusion.Tests
{
    public class ScanAndCompareTests
    {
        private static readonly FileLogger Log = new FileLogger(Path.Combine(Directory.CreateTempSubdirectory().FullName, "scan.log"));
        /// <summary>
        /// A rooted company folder puts the scanner's application data under a temporary folder.
        /// This folder and the log are shared by every test in the class.
        /// </summary>
        private static readonly AppInformation AppInfo = new AppInformation { CompanyName = Directory.CreateTempSubdirectory().FullName, ApplicationName = "ScanAndCompare" };

        /// <summary>
        /// Raises the workers' events inline on the worker thread: a handler can cancel before the
        /// worker's next step, and no test thread is needed to deliver the events.
        /// </summary>
        private class InlineContext : SynchronizationContext
        {
            /// <summary>
            /// Runs the callback at once on the posting thread instead of queuing it.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }

        private class NeverCancelled : ICancellationStatusProvider
        {
            public bool CancellationPending => false;
        }

        /// <summary>
        /// Starts a run and waits for its finished (true) or cancelled (false) event.
        /// </summary>
        private static bool Run(Action<TaskCompletionSource<bool>> start)
        {
            var done = new TaskCompletionSource<bool>();
            var previous = SynchronizationContext.Current;
            // Set only around the call that starts the run and restored even if that call throws,
            // so the test thread keeps its own context afterwards.
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            try
            {
                start(done);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            // A run that raises neither event fails after 30 seconds instead of hanging the test.
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(30)), "neither finished nor cancelled in time");
            return done.Task.Result;
        }

        private static Dictionary<DriveInfo, List<FileEntry>> Scan(FusionConfiguration config)
        {
            Dictionary<DriveInfo, List<FileEntry>> result = null;
            var scanner = new ScanController(Log, AppInfo);
            // Subscribed before the completion handler, so the candidates are stored by the time
            // the wait ends.
            scanner.Finished += (candidates, analytics) => result = candidates;
            Assert.True(Run(done =>
            {
                scanner.Finished += (candidates, analytics) => done.TrySetResult(true);
                scanner.Cancelled += analytics => done.TrySetResult(false);
                scanner.Scan(config, new ScanAnalytics(Log));
            }), "scan cancelled");
            return result;
        }

        private static string Write(string root, string relativePath, string content)
        {
            var path = Path.Combine(root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        private static ExpertConfiguration Settings()
        {
            return new ExpertConfiguration
            {
                MinSizeThreshold = 100,
                IncludeHiddenFiles = true,
                Algorithm = ComparisonAlgorithm.Hash,
                Blacklist = new List<string>(),
                Filters = FilterHelper.GetAllFilters(null, true),
            };
        }

        [Fact]
        public void ScanThenCompare_GroupsEqualFilesIntoBlocks()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            var pair = new[] { Write(root, "a.txt", new string('a', 500)), Write(root, "sub/a copy.txt", new string('a', 500)) };
            var triple = new[] { Write(root, "x.bin", new string('x', 1000)), Write(root, "sub/x.bin", new string('x', 1000)), Write(root, "sub/deep/x.bin", new string('x', 1000)) };
            // b.txt matches the pair's size but not its content, and c.txt matches its content but
            // not its size, so neither may join a block.
            Write(root, "b.txt", new string('b', 500));
            Write(root, "c.txt", new string('a', 700));
            var config = new FusionConfiguration(ScanLocation.Folder, new[] { root }, Settings());

            var scanned = Scan(config);
            HashSet<DuplicateBlock> blocks = null;
            var analytics = new ScanAnalytics(Log);
            var comparer = new ComparisonController(Log);
            comparer.ComparisonFinished += (result, _) => blocks = result;
            Assert.True(Run(done =>
            {
                comparer.ComparisonFinished += (result, _) => done.TrySetResult(true);
                comparer.Cancelled += _ => done.TrySetResult(false);
                comparer.Compare(config, scanned, analytics);
            }));

            Assert.Equal(2, blocks.Count);
            // Allocated space is the block's total: 2 × 500 and 3 × 1000 bytes.
            var small = blocks.Single(x => x.AllocatedSpace == 1000);
            var large = blocks.Single(x => x.AllocatedSpace == 3000);
            Assert.Equal(pair.OrderBy(x => x), small.Duplicates.Select(x => x.FilePath).OrderBy(x => x));
            Assert.Equal(triple.OrderBy(x => x), large.Duplicates.Select(x => x.FilePath).OrderBy(x => x));
            Assert.Equal(new[] { 2, 3 }, new[] { small.DuplicateCount, large.DuplicateCount });
            Assert.Equal(new[] { SavingPotential.Lowest, SavingPotential.Highest }, new[] { small.SavingPotential, large.SavingPotential });
            // Savings count every copy but one per block: 500 for the pair plus 2 × 1000 for the
            // triple.
            Assert.Equal(500 + 2000, analytics.PossibleSavings);
            Assert.Equal(blocks.OrderBy(x => x.AllocatedSpace), analytics.ScannedDuplicates.OrderBy(x => x.AllocatedSpace));
        }

        [Fact]
        public void Scan_LeavesOutSmallBlacklistedHiddenAndUnfilteredFiles()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            var kept = Write(root, "keep.c", new string('k', 200));
            // Exactly 100 bytes, the threshold, so a file must be larger than it to be kept.
            Write(root, "small.c", new string('s', 100));
            Write(root, "skip/x.c", new string('b', 200));
            // Hidden on Unix by its leading dot, and left out because hidden files are turned off
            // below.
            Write(root, ".hidden.c", new string('h', 200));
            Write(root, "x.doc", new string('d', 200));
            Write(root, "y.txt", new string('t', 200));
            Write(root, "z.png", new string('p', 200));
            // A file whose path is too long for its attributes to be read (over 4096 characters
            // on Linux): its folders are made short and renamed long from the bottom up.
            var dir = Path.GetDirectoryName(Write(root, string.Join("/", Enumerable.Repeat("d", 16)) + "/" + new string('l', 250) + ".doc", new string('l', 200)));
            for (; dir != root; dir = Path.GetDirectoryName(dir))
            {
                // Deepest folder first, because its path is still short while its parents keep
                // their one-letter names. Each of the 16 folders becomes 250 characters, so 16 ×
                // 251 plus the 254-character file name exceed 4096.
                Directory.Move(dir, dir + new string('d', 249));
            }

            var settings = Settings();
            settings.IncludeHiddenFiles = false;
            // Everything under this folder, here skip/x.c, is left out.
            settings.Blacklist = new List<string> { Path.Combine(root, "skip") };
            settings.IsFileTypeFiltered = true;
            settings.Filters = new List<FileFilter>
            {
                // "c" must not match "x.doc"; "txt" is unchecked and the image filter unselected.
                new FileFilter { FilterType = FilterType.Custom, IsSelected = true, FileExtensions = new ObservableCollection<FileExtension> { new FileExtension("c"), new FileExtension("txt", false) } },
                FilterHelper.GetFilter(FilterType.Image, null, false),
            };

            var scanned = Scan(new FusionConfiguration(ScanLocation.Folder, new[] { root }, settings));

            Assert.Equal(new[] { kept }, scanned.Values.SelectMany(x => x).Select(x => x.FullPath));
        }

        [Fact]
        public void CompareBulkFiles_BitwiseTellsApartFilesDifferingInTheLastByte()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            // 100000 bytes each, and the second differs from the others only in its last byte.
            var files = new[] { new string('a', 100000), new string('a', 99999) + "b", new string('a', 100000) }
                .Select((content, i) => new FileInfo(Write(root, i + ".bin", content))).ToArray();

            var result = new FileComparisonService().CompareBulkFiles(files, ComparisonAlgorithm.Bit, new NeverCancelled());

            // Keys are the first file of each distinct content, in input order. A file with no
            // copy still gets a key with an empty list.
            Assert.Equal(new[] { files[0], files[1] }, result.Keys);
            Assert.Equal(new[] { files[2] }, result[files[0]]);
            Assert.Empty(result[files[1]]);
        }

        [Fact]
        public void CompareBulkFiles_LeavesOutOnlyTheFileThatCannotBeRead()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            var files = Enumerable.Range(0, 3).Select(i => new FileInfo(Write(root, i + ".bin", new string('a', 500)))).ToArray();
            // The FileInfo stays in the input though its file is gone.
            files[0].Delete();

            var result = new FileComparisonService().CompareBulkFiles(files, ComparisonAlgorithm.Hash, new NeverCancelled());

            // The unreadable file is neither a key nor a copy, and the other two still match.
            Assert.Equal(new[] { files[1] }, result.Keys);
            Assert.Equal(new[] { files[2] }, result[files[1]]);
        }

        [Fact]
        public void CancelAndFailure_EndInCancelled()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            Write(root, "a.txt", new string('a', 500));
            Write(root, "b.txt", new string('a', 500));
            var config = new FusionConfiguration(ScanLocation.Folder, new[] { root }, Settings());

            // The same controller cancels on its first progress report, twice.
            var scanner = new ScanController(Log, AppInfo);
            // Cancels on every progress report, in both runs.
            scanner.ProgressUpdated += (progress, analytics) => scanner.Cancel();
            // The second run shows the same controller can scan again after a cancel.
            for (var i = 0; i < 2; i++)
            {
                var analytics = new ScanAnalytics(Log);
                Assert.False(Run(done =>
                {
                    // Handlers pile up across runs on the same controller. TrySetResult lets the
                    // first run's handlers reach its already completed source without throwing.
                    scanner.Finished += (candidates, _) => done.TrySetResult(true);
                    scanner.Cancelled += _ => done.TrySetResult(false);
                    scanner.Scan(config, analytics);
                }));
                Assert.True(analytics.ProcessCanceled);
            }

            // A scan without sources fails inside the worker.
            var failing = new ScanController(Log, AppInfo);
            Assert.False(Run(done =>
            {
                failing.Finished += (candidates, _) => done.TrySetResult(true);
                failing.Cancelled += _ => done.TrySetResult(false);
                // No source folders, and the failure ends in the Cancelled event rather than
                // Finished.
                failing.Scan(new FusionConfiguration(ScanLocation.Folder, new string[0], Settings()), new ScanAnalytics(Log));
            }));

            var scanned = Scan(config);
            var comparer = new ComparisonController(Log);
            comparer.ProgressUpdated += (progress, analytics) => comparer.Cancel();
            var comparison = new ScanAnalytics(Log);
            Assert.False(Run(done =>
            {
                comparer.ComparisonFinished += (blocks, _) => done.TrySetResult(true);
                comparer.Cancelled += _ => done.TrySetResult(false);
                comparer.Compare(config, scanned, comparison);
            }));
            Assert.True(comparison.ProcessCanceled);
            // A cancelled comparison leaves no duplicate list in its analytics.
            Assert.Null(comparison.ScannedDuplicates);
        }
    }
}
