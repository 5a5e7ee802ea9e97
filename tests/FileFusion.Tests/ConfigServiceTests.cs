using System.IO;
using System.Linq;
using FusionGlobal.Services;
using Xunit;

namespace FileFusion.Tests
{
    public class ConfigServiceTests
    {
        public class Job
        {
            public string Path { get; set; }
            public bool IncludeSubDirectory { get; set; }
        }

        [Fact]
        public void SavedDataLoadsBackFromItsFile()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var service = new ConfigService<Job>(null, null, "jobs.json", folder);

            service.SaveData(new[] { new Job { Path = "/data", IncludeSubDirectory = true } });
            var loaded = new ConfigService<Job>(null, null, "jobs.json", folder).LoadData().ToList();

            Assert.True(File.Exists(Path.Combine(folder, "jobs.json")));
            Assert.Single(loaded);
            Assert.Equal("/data", loaded[0].Path);
            Assert.True(loaded[0].IncludeSubDirectory);
        }

        [Fact]
        public void MalformedOrMissingFileGivesEmptyList()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var service = new ConfigService<Job>(null, null, "jobs.json", folder);
            Assert.Empty(service.LoadData());

            File.WriteAllText(Path.Combine(folder, "jobs.json"), "{ not json");
            Assert.Empty(service.LoadData());
        }
    }
}
