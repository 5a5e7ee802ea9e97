/*
 * Runs duplicate detection on a BackgroundWorker. Compare gives the config to the comparison
 * service, builds a new worker and starts FindDuplicates on it. FindDuplicates sorts the
 * candidates into sets of equal size and asks the service which files in each set have equal
 * content. It turns each such group into a block and rates how much the block would save. The
 * completion handler either raises Cancelled, or fills the shared ScanAnalytics with the blocks
 * and their summed saving and then raises ComparisonFinished. Cancel only signals the worker of
 * the latest Compare call.
 */
using AbLog.Commons.Interfaces;
using AbMft.FileSystemScanner;
using FusionComparison.Interfaces;
using FusionComparison.Services;
using FusionGlobal.Enums;
using FusionGlobal.Helper;
using FusionGlobal.Models;
using FusionGlobal.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace FusionComparison
{
    /// <summary>
    /// Turns the scan result into duplicate blocks on a BackgroundWorker: files of one size on one
    /// drive are compared by content, and every content found more than once becomes a block.
    /// </summary>
    public class ComparisonController
    {
        private readonly IAbLog log;
        private readonly IFileComparisonService comparisonService;
        /// <summary>
        /// Replaced on every Compare call, so Cancel and the cancellation checks in FindDuplicates
        /// refer to the most recent run.
        /// </summary>
        private BackgroundWorker worker;

        public delegate void ComparisonFinishedEvent(HashSet<DuplicateBlock> duplicateBlocks, ScanAnalytics analytics);

        public event CommonEvents.ScanProgressEvent ProgressUpdated;
        public event ComparisonFinishedEvent ComparisonFinished;
        public event CommonEvents.ScanCancelledEvent Cancelled;

        public ComparisonController(IAbLog log)
        {
            this.log = log;
            comparisonService = new FileComparisonService();
            comparisonService.SetLogger(log);
        }

        public void Compare(FusionConfiguration config, Dictionary<DriveInfo, List<FileEntry>> driveCandidates, ScanAnalytics analytics)
        {
            comparisonService.Config = config;
            // A new worker per call keeps handlers from earlier runs from piling up on one
            // instance.
            worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += (sender, e) => e.Result = FindDuplicates(config, driveCandidates, analytics, e);
            worker.ProgressChanged += (sender, e) => ProgressUpdated?.Invoke(e.ProgressPercentage, analytics);
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // A failed run ends like a cancelled one; reading e.Result would throw.
                if (e.Cancelled || e.Error != null)
                {
                    if (e.Error != null)
                    {
                        log?.Error("Comparison failed", e.Error);
                    }

                    analytics.ProcessCanceled = true;
                    Cancelled?.Invoke(analytics);
                    return;
                }

                var blocks = (HashSet<DuplicateBlock>)e.Result;
                analytics.ScannedDuplicates = new ObservableCollection<DuplicateBlock>(blocks);
                // The total is the sum of Saving over all blocks. For example, blocks saving 20 MB
                // and 5 MB give 25 MB.
                analytics.PossibleSavings = blocks.Sum(Saving);
                ComparisonFinished?.Invoke(blocks, analytics);
            };
            worker.RunWorkerAsync();
        }

        public void Cancel()
        {
            if (worker != null && worker.IsBusy)
            {
                worker.CancelAsync();
            }
        }

        private HashSet<DuplicateBlock> FindDuplicates(FusionConfiguration config, Dictionary<DriveInfo, List<FileEntry>> driveCandidates, ScanAnalytics analytics, DoWorkEventArgs e)
        {
            // Hard links cannot cross drives, so sizes are grouped per drive. A file listed twice
            // (overlapping folders) is compared once.
            var sizeGroups = driveCandidates.Values
                .SelectMany(entries => entries.DistinctBy(x => x.FullPath).GroupBy(x => x.RealSize).Where(x => x.Count() > 1))
                .ToList();
            var blocks = new HashSet<DuplicateBlock>();
            // Cancellation is checked before each size group; the service also checks between
            // files through the status provider.
            for (var i = 0; i < sizeGroups.Count && !worker.CancellationPending; i++)
            {
                analytics.CurrentComparisonSize = sizeGroups[i].Key;
                analytics.CurrentComparisonCount = sizeGroups[i].Count();
                var bulk = sizeGroups[i].Select(x => new FileInfo(x.FullPath)).ToArray();
                // A key with an empty list is a content found only once, so it forms no block.
                foreach (var copies in comparisonService.CompareBulkFiles(bulk, config.UserConfig.Algorithm, worker.AsCancellationStatusProvider()).Where(x => x.Value.Count > 0))
                {
                    var duplicates = copies.Value.Prepend(copies.Key)
                        .Select(x => new Duplicate { FilePath = x.FullName, Size = x.Length.ToString(), CreatedDate = x.CreationTime, IsSelected = true })
                        .ToArray();
                    // AllocatedSpace is the group's file size times the file count. Three 10 MB
                    // copies give 30 MB.
                    blocks.Add(new DuplicateBlock { BlockName = copies.Key.Name, Duplicates = duplicates, DuplicateCount = duplicates.Length, AllocatedSpace = sizeGroups[i].Key * duplicates.Length, IsSelected = true });
                }

                // Percent of size groups done. With 4 groups it reports 25, 50, 75 and 100.
                worker.ReportProgress((i + 1) * 100 / sizeGroups.Count);
            }

            // Blocks whose saving is above two thirds of the largest saving have the highest
            // potential, those above one third a medium one.
            var largest = blocks.Select(Saving).DefaultIfEmpty().Max();
            foreach (var block in blocks)
            {
                // With a largest saving of 30, a saving of 25 is Highest (75 > 60), 15 is Medium
                // (45 > 30) and 9 is Lowest (27 ≤ 30). With no blocks the largest is 0 and the
                // loop body never runs.
                block.SavingPotential = Saving(block) * 3 > largest * 2 ? SavingPotential.Highest : Saving(block) * 3 > largest ? SavingPotential.Medium : SavingPotential.Lowest;
            }

            // Setting e.Cancel after a cancelled loop makes the completion handler take the cancel
            // path, even though some blocks were found.
            e.Cancel = worker.CancellationPending;
            return blocks;
        }

        /// <summary>
        /// Linking frees the space of every copy but one.
        /// </summary>
        private static long Saving(DuplicateBlock block)
        {
            // With 30 MB across 3 copies, 30 − 10 = 20 MB is freed. Blocks built here hold at
            // least two files, so the division is never by zero.
            return block.AllocatedSpace - block.AllocatedSpace / block.DuplicateCount;
        }
    }
}
