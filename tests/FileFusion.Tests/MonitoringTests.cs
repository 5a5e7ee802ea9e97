/*
 * Runs MonitorController scans over a temp data folder and checks the duplicate blocks it reports.
 * Content duplicates are found across subfolders, and a file written after the baseline is raised
 * through DuplicatesDetected. Blacklisted files and files already hard-linked are left out, and
 * allow and deny rules give different ACL hashes. Each test waits on a TaskCompletionSource that a
 * controller event completes, with a time limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using FusionGlobal.Enums;
using FusionGlobal.Models;
using FusionHardlink;
using FusionMonitoring;
using FusionMonitoring.Model;
using FusionMonitoring.Services;
using Xunit;

namespace FileFusion.Tests
{
    public class MonitoringTests
    {
        /// <summary>
        /// The duplicate key includes the file's ACL hash, which only Windows can read.
        /// </summary>
        public sealed class WindowsFactAttribute : FactAttribute
        {
            public WindowsFactAttribute()
            {
                // Setting Skip in the constructor makes xUnit report the test as skipped instead
                // of running it.
                if (!OperatingSystem.IsWindows()) Skip = "File ACLs can only be read on Windows";
            }
        }

        /// <summary>
        /// Each wait on a controller event ends after this limit, so a scan that never raises its
        /// event fails the test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly string _dataFolder;
        private readonly StorageService.Factory _storageFactory;
        private readonly FusionConfiguration _config = new(ScanLocation.Folder, null,
            new ExpertConfiguration { Algorithm = ComparisonAlgorithm.SHA256 });

        public MonitoringTests()
        {
            _dataFolder = Directory.CreateDirectory(Path.Combine(_folder, "data")).FullName;
            // The factory ignores its second argument and keeps every store in _folder, outside
            // the watched data folder. Controllers and the blacklist service built on it all read
            // the same files.
            _storageFactory = (name, _) => new StorageService(null, null, name, _folder);
        }

        /// <summary>
        /// Each call gives a fresh controller, but all of them share the storage factory, and with
        /// it the stored blacklist.
        /// </summary>
        private MonitorController NewController() => new(_storageFactory, new HardlinkWrapper(null));

        private List<DuplicateResults> RunBaseline(MonitorController controller)
        {
            var finished = new TaskCompletionSource<List<DuplicateResults>>();
            // The handler is attached before StartScan so the event cannot be missed, and
            // TrySetResult ignores any later raise.
            controller.BaselineScanFinished += results => finished.TrySetResult(results.ToList());
            // There is one job for the data folder with subfolders included, so files under sub
            // are scanned too.
            controller.StartScan(null, [new FileMonitorJob(_dataFolder) { IncludeSubDirectory = true }], _config);
            // Result is read only after Wait has returned true, so it never blocks.
            Assert.True(finished.Task.Wait(Timeout), "baseline scan did not finish");
            return finished.Task.Result;
        }

        [WindowsFact]
        public void BaselineScanFindsTheDuplicatesInTheJobFolder()
        {
            File.WriteAllText(Path.Combine(_dataFolder, "a.txt"), "same content");
            Directory.CreateDirectory(Path.Combine(_dataFolder, "sub"));
            File.WriteAllText(Path.Combine(_dataFolder, "sub", "b.txt"), "same content");
            File.WriteAllText(Path.Combine(_dataFolder, "c.txt"), "other content");

            // RunBaseline passes one job, and exactly one result is expected for it.
            var result = Assert.Single(RunBaseline(NewController()));

            var block = Assert.Single(result.DuplicateBlocks);
            // a.txt and b.txt match although they sit in different folders; c.txt has other
            // content and appears in no block.
            Assert.Equal(new[] { "a.txt", "b.txt" }, result.DuplicateList.Select(d => d.Name).OrderBy(n => n));
            Assert.Equal(2, block.Duplicates.Length);
        }

        [WindowsFact]
        public void FileWrittenAfterTheBaselineIsReportedAsDuplicate()
        {
            File.WriteAllText(Path.Combine(_dataFolder, "a.txt"), "same content");
            var controller = NewController();
            var detected = new TaskCompletionSource<DuplicateResults>();
            // The handler is attached before the baseline runs, so a report that comes right after
            // the scan is still caught.
            controller.DuplicatesDetected += results => detected.TrySetResult(results);
            // Only a.txt exists at this point, so the baseline has nothing to pair.
            Assert.Empty(RunBaseline(controller)[0].DuplicateBlocks);

            // Monitoring, not the finished baseline, must report this file.
            File.WriteAllText(Path.Combine(_dataFolder, "b.txt"), "same content");

            Assert.True(detected.Task.Wait(Timeout), "the new file was not reported");
            controller.Stop();
            Assert.Equal("b.txt", detected.Task.Result.ChangeDetectedFileName);
            // The single block holds the new file together with the existing a.txt.
            Assert.Equal(2, Assert.Single(detected.Task.Result.DuplicateBlocks).Duplicates.Length);
        }

        [WindowsFact]
        public void BlacklistedFileIsNotReported()
        {
            var blacklisted = Path.Combine(_dataFolder, "a.txt");
            File.WriteAllText(blacklisted, "same content");
            File.WriteAllText(Path.Combine(_dataFolder, "b.txt"), "same content");
            var blacklist = new MonitoringBlacklistManagerService(_storageFactory);
            // The entry is built with SHA256, the algorithm of _config, and stored through the
            // shared factory that the controllers read.
            blacklist.AddFileToBlacklist(new FileMetaData(blacklisted, _dataFolder, ComparisonAlgorithm.SHA256));

            // With a.txt blacklisted, b.txt has no partner left.
            Assert.Empty(RunBaseline(NewController())[0].DuplicateBlocks);

            blacklist.ResetBlacklist();
            // After the reset a new controller finds the pair again, which shows that the empty
            // result came from the blacklist.
            Assert.Single(RunBaseline(NewController())[0].DuplicateBlocks);
        }

        [WindowsFact]
        public void FilesAlreadyHardLinkedAreNotReportedAgain()
        {
            var original = Path.Combine(_dataFolder, "a.txt");
            File.WriteAllText(original, "same content");
            // b.txt is made as a new link to the existing a.txt, so both names point to one file.
            Assert.True(new HardlinkWrapper(null).CreateHardlink(Path.Combine(_dataFolder, "b.txt"), original));

            // Both names share one file, so they are not reported as a duplicate.
            Assert.Empty(RunBaseline(NewController())[0].DuplicateBlocks);
        }

        [WindowsFact]
        public void AllowAndDenyOfTheSameRightsHashDifferently()
        {
            // Writes the file, adds a WriteAttributes rule of the given type for the world SID,
            // and returns the hash FileMetaData computes.
            string AccessRightsHash(string name, AccessControlType type)
            {
                var path = Path.Combine(_dataFolder, name);
                File.WriteAllText(path, "same content");
                var security = new FileInfo(path).GetAccessControl();
                security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.WriteAttributes, type));
                new FileInfo(path).SetAccessControl(security);
                return new FileMetaData(path, _dataFolder, ComparisonAlgorithm.SHA256).AccessRightsHash;
            }

            var deny = AccessRightsHash("b.txt", AccessControlType.Deny);
            Assert.NotNull(deny);
            // Content, right and SID are the same and only allow or deny differs, so different
            // hashes show that the rule type enters the hash.
            Assert.NotEqual(AccessRightsHash("a.txt", AccessControlType.Allow), deny);
        }

        [WindowsFact]
        public void FileSecurityWithRulesDiffersFromOneWithout()
        {
            var path = Path.Combine(_dataFolder, "a.txt");
            File.WriteAllText(path, "content");
            var none = new FusionFileSecurity(string.Empty);

            // Equals is checked in both directions, so the inequality holds whichever object is
            // compared.
            Assert.False(new FusionFileSecurity(path).Equals(none));
            Assert.False(none.Equals(new FusionFileSecurity(path)));
        }
    }
}
