/*
 * Checks that ConfigService<FileMonitorJob> writes jobs to a JSON file in its folder and reads
 * them back, and that it gives an empty list when that file is missing or cannot be parsed. Each
 * test works in its own new temp subdirectory, so the tests share no files.
 */
using System.IO;
using System.Linq;
using FusionGlobal.Services;
using FusionMonitoring.Model;
using Xunit;

namespace FileFusion.Tests
{
    public class ConfigServiceTests
    {
        [Fact]
        public void SavedDataLoadsBackFromItsFile()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var service = new ConfigService<FileMonitorJob>(null, null, "jobs.json", folder);

            service.SaveData(new[] { new FileMonitorJob("/data") { IncludeSubDirectory = true } });
            // A second service on the same file name and folder loads the data, so the check goes
            // through the file rather than through the first instance.
            var loaded = new ConfigService<FileMonitorJob>(null, null, "jobs.json", folder).LoadData().ToList();

            Assert.True(File.Exists(Path.Combine(folder, "jobs.json")));
            Assert.Single(loaded);
            Assert.Equal("/data", loaded[0].Path);
            Assert.True(loaded[0].IncludeSubDirectory);
        }

        [Fact]
        public void MalformedOrMissingFileGivesEmptyList()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var service = new ConfigService<FileMonitorJob>(null, null, "jobs.json", folder);
            // No file has been written yet, so this covers the missing-file case; the next two
            // lines cover unparsable content.
            Assert.Empty(service.LoadData());

            File.WriteAllText(Path.Combine(folder, "jobs.json"), "{ not json");
            Assert.Empty(service.LoadData());
        }
    }
}
