using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbCommons.Helper;
using CloudProviderHelper;
using CloudProviderHelper.Helper;
using CloudProviderHelper.Models;
using FusionGlobal.Enums;
using FusionGlobal.Filter;
using FusionGlobal.Helper;
using FusionGlobal.Models;
using Xunit;

namespace FileFusion.Tests
{
    /// <summary>
    /// The preset file filters the expert settings edit, ConfigurationService stores and the scan
    /// applies.
    /// </summary>
    public class FilterHelperTests
    {
        [Fact]
        public void AllFiltersAreTheThreePresetsAndAnEmptyCustomFilter()
        {
            // ExpertSettingsViewModel casts a filter's list index to its FilterType.
            var filters = FilterHelper.GetAllFilters(null, true);

            Assert.Equal(new[] { FilterType.Image, FilterType.Document, FilterType.Media, FilterType.Custom },
                         filters.Select(f => f.FilterType));
            Assert.All(filters, f => Assert.True(f.IsSelected));
            Assert.All(filters.SelectMany(f => f.FileExtensions), e => Assert.True(e.IsChecked));
            Assert.Empty(filters.Single(f => f.FilterType == FilterType.Custom).FileExtensions);
            Assert.Equal(FilterHelper.Images, filters.Single(f => f.FilterType == FilterType.Image).FileExtensions.Select(e => e.ExtensionName));
            Assert.Equal(FilterHelper.Documents, filters.Single(f => f.FilterType == FilterType.Document).FileExtensions.Select(e => e.ExtensionName));
            Assert.Contains("mp4", filters.Single(f => f.FilterType == FilterType.Media).FileExtensions.Select(e => e.ExtensionName));
        }

        [Fact]
        public void ChangingAFilterLeavesTheNextPresetUntouched()
        {
            // The expert settings and the V1 migration change the filters they get.
            var image = FilterHelper.GetFilter(FilterType.Image);
            image.IsSelected = true;
            image.FileExtensions.First().IsChecked = true;
            image.FileExtensions.RemoveAt(1);
            FilterHelper.GetFilter(FilterType.Custom).FileExtensions.Add(new FileExtension("xyz"));

            var fresh = FilterHelper.GetFilter(FilterType.Image);
            Assert.False(fresh.IsSelected);
            Assert.False(fresh.FileExtensions.First().IsChecked);
            Assert.Equal(FilterHelper.Images.Length, fresh.FileExtensions.Count);
            Assert.Empty(FilterHelper.GetFilter(FilterType.Custom).FileExtensions);
        }

        [Fact]
        public void FiltersSurviveTheExpertConfigurationFile()
        {
            // ConfigurationService writes ExpertConfigurationV2.json this way and reads it back on
            // the next start; a failed read would replace the user's settings with the defaults.
            var filters = FilterHelper.GetAllFilters(null, true);
            filters.Single(f => f.FilterType == FilterType.Custom).FileExtensions.Add(new FileExtension("abc", false));
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "ExpertConfigurationV2.json");

            SerializationHelper.JsonSerializeToFile(new ExpertConfiguration { Filters = filters, Blacklist = new List<string>(), IsFileTypeFiltered = true }, file);
            var loaded = SerializationHelper.JsonDeserializeFromFile<ExpertConfiguration>(file);

            Assert.True(loaded.IsFileTypeFiltered);
            Assert.Equal(filters.Select(f => (f.FilterType, f.IsSelected, f.FileExtensions.Count)),
                         loaded.Filters.Select(f => (f.FilterType, f.IsSelected, f.FileExtensions.Count)));
            var custom = loaded.Filters.Single(f => f.FilterType == FilterType.Custom).FileExtensions.Single();
            Assert.Equal(("abc", false), (custom.ExtensionName, custom.IsChecked));
        }
    }

    /// <summary>
    /// The cloud folders the expert settings offer for the blacklist (CloudProviderHelper, through the AbCloud
    /// stand-in). The helper finds the client files through the LocalAppData and AppData
    /// environment folders, which each test points at its own temporary folders.
    /// </summary>
    public class CloudProviderHelperTests : IDisposable
    {
        private readonly string _localAppData;
        private readonly string _appData;
        private readonly string _oldLocalAppData = Environment.GetEnvironmentVariable("LocalAppData");
        private readonly string _oldAppData = Environment.GetEnvironmentVariable("AppData");

        public CloudProviderHelperTests()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            _localAppData = Directory.CreateDirectory(Path.Combine(root, "local")).FullName;
            _appData = Directory.CreateDirectory(Path.Combine(root, "roaming")).FullName;
            Environment.SetEnvironmentVariable("LocalAppData", _localAppData);
            Environment.SetEnvironmentVariable("AppData", _appData);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LocalAppData", _oldLocalAppData);
            Environment.SetEnvironmentVariable("AppData", _oldAppData);
        }

        // Written the way the helper combines it, so it lands where the helper looks on every OS.
        private static void WriteClientFile(string folder, string partialPath, string content)
        {
            var file = Path.Combine(folder, partialPath);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DropboxFolderIsReadFromThePersonalAccountOfInfoJson(bool inRoamingProfile)
        {
            Assert.Null(new PathHelper().getDropboxPath());
            Assert.False(IsInstalledHelper.IsInstalled(CloudProvider.DropBox));

            WriteClientFile(inRoamingProfile ? _appData : _localAppData, "Dropbox\\info.json",
                            "{\"personal\": {\"path\": \"C:\\\\Users\\\\anna\\\\Dropbox\", \"host\": 4711, \"is_team\": false, \"subscription_type\": \"Basic\"}}");

            Assert.Equal(@"C:\Users\anna\Dropbox", new PathHelper().getDropboxPath());
            Assert.True(IsInstalledHelper.IsInstalled(CloudProvider.DropBox));
        }
    }
}
