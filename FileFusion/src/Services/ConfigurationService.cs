/*
 * Loads, migrates, saves and hands out the expert scan settings, and holds a separately set fusion
 * configuration in memory. At construction the expert settings come from the V2 JSON file in the
 * app's local data folder; if it is absent they are rebuilt from the older
 * ExpertConfiguration.json, and if that fails a default set is built. Every load path ends in
 * SaveExpertSettings, which writes the V2 file, replaces the cached object and publishes
 * ExpertConfigurationChanged. So building this service already writes the file and sends that
 * message. Two separate locks guard the two cached configurations.
 */
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using FileFusion.Interfaces;
using FileFusion.Model.Messages;
using FusionGlobal.Enums;
using FusionGlobal.Filter;
using FusionGlobal.Helper;
using FusionGlobal.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace FileFusion.Services
{
    public class ConfigurationService : IConfigurationService
    {
        private readonly IAbLog _log;
        private readonly IMessageHub _messageHub;
        private readonly ILanguage _language;
        private readonly AppInformation _appInformation;
        private FusionConfiguration _configuration;
        private ExpertConfiguration _expertConfiguration;
        /// <summary>
        /// Decides which filter set is used: the Media filter alone when true, all filters
        /// otherwise.
        /// </summary>
        public bool IsCobi => App.IsLanvenex || App.IsLanvenexPrint;
        /// <summary>
        /// Guards only _configuration; _lockExpert guards _expertConfiguration and the V2 file
        /// write, so the two never block each other.
        /// </summary>
        private readonly object _lock = new object();
        private readonly object _lockExpert = new object();

        public ConfigurationService(IAbLog log, IMessageHub messageHub, ILanguage language, AppInformation appInformation)
        {
            _log = log;
            _messageHub = messageHub;
            _language = language;
            _appInformation = appInformation;
            // Loading saves at least once, so a message is published before the constructor
            // returns.
            _expertConfiguration = LoadExpertConfiguration();
        }

        private ExpertConfiguration LoadExpertConfiguration()
        {
            try
            {
                var directory = ApplicationPathHelper.GetApplicationLocalAppDataPath(_appInformation);

                ExpertConfiguration config;
                // V2 wins whenever it exists; the old file is read only when V2 is missing.
                if (File.Exists(Path.Combine(directory, "ExpertConfigurationV2.json")))
                {
                    config = SerializationHelper.JsonDeserializeFromFile<ExpertConfiguration>(Path.Combine(directory, "ExpertConfigurationV2.json"));
                }
                else
                {
                    config = TryToLoadDataFromPreviousVersion();
                }

                // Runs after both the V2 and the migration paths, so a migrated config is saved a
                // second time here. It is skipped when an exception falls back to defaults.
                AlignConfigurationToCoBi(config);

                LogConfiguration(config, "Custom Config Loaded:");
                return config;
            }
            catch (Exception e)
            {
                _log?.Error($"config file has some error : {e.Message}");
                // Any exception, including one from deserializing a damaged V2 file, yields the
                // default configuration, which is then saved over that file.
                return LoadDefaultConfiguration();
            }
        }

        private void AlignConfigurationToCoBi(ExpertConfiguration config)
        {
            // With IsCobi, OnlyMediaFiles is forced true and Filters is emptied. Otherwise a
            // stored OnlyMediaFiles of true is reset to false, and Filters is replaced with all
            // filters. This discards any filter selection saved with it.
            if (IsCobi)
            {
                config.OnlyMediaFiles = true;
                config.Filters = new List<FileFilter>();
            }
            else if (config.OnlyMediaFiles)
            {
                config.OnlyMediaFiles = false;
                config.Filters = FilterHelper.GetAllFilters(AbstractApplication.Language, true);
            }

            // The bool result is ignored, so a failed save still lets loading continue with this
            // config.
            SaveExpertSettings(config);
        }

        private ExpertConfiguration TryToLoadDataFromPreviousVersion()
        {
            try
            {
                _log?.Info("Try to load ExpertConfiguration from old version");
                // If the old file is missing or lacks a property read below, the exception reaches
                // the catch and defaults are used.
                var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(_appInformation), "ExpertConfiguration.json"))).RootElement;

                // These fresh filters collect the restored selections and become the migrated
                // config's Filters.
                var allFilters = FilterHelper.GetAllFilters(_language, false);
                foreach (JsonElement filterItem in json.GetProperty("Filters").EnumerateArray())
                {
                    // The raw JSON number text is converted, e.g. "3" gives 3, which is matched
                    // against the FilterType enum's int value.
                    int filtertype = Convert.ToInt32(filterItem.GetProperty("FilterType").GetRawText());
                    FileFilter filter = allFilters.Where(a => (int)a.FilterType == filtertype).FirstOrDefault();
                    filter.IsSelected = true;

                    var filterExtensions = filter.FileExtensions;

                    // In Cobi only the extensions of the Media filter are restored. Other stored
                    // filters are marked selected but their extensions are left as they are.
                    if (!IsCobi || filtertype == (int)FilterType.Media)
                    {
                        foreach (JsonElement extensionItem in filterItem.GetProperty("FileExtensions").EnumerateArray())
                        {
                            // Custom filter extensions are looked up across every filter.
                            // The loops never stop early, so if several filters hold the name, the
                            // last match is the one checked. A name no filter knows is added to
                            // the Custom filter as checked.
                            if (filtertype == (int)FilterType.Custom)
                            {
                                FileExtension foundExtension = null;
                                // Holds the enum's zero value until a match is found. It is read
                                // only when foundExtension is non-null, so the zero never takes
                                // part in a decision.
                                FilterType foundFilter = 0;
                                allFilters.ForEach(fileFilter =>
                                {
                                    fileFilter.FileExtensions.ToList().ForEach(item =>
                                    {
                                        if (item.ExtensionName.Equals(extensionItem.GetString()))
                                        {
                                            foundExtension = item;
                                            foundFilter = fileFilter.FilterType;
                                        }
                                    });
                                });

                                if (foundExtension != null)
                                {
                                    if (!IsCobi || foundFilter == FilterType.Media)
                                    {
                                        foundExtension.IsChecked = true;
                                    }
                                }
                                else
                                {
                                    // Here filter is the Custom filter, because this branch runs
                                    // only when filtertype is Custom.
                                    filter.FileExtensions.Add(new FileExtension(extensionItem.GetString(), true));
                                }
                            }
                            else
                            {
                                // A non-Custom filter only checks extensions it already knows;
                                // stored names it lacks are dropped.
                                var found = filterExtensions.Where(a => a.ExtensionName == extensionItem.GetString()).FirstOrDefault();

                                if (found != null)
                                {
                                    found.IsChecked = true;
                                }
                            }
                        }
                    }
                }

                // The old JSON booleans are raw text such as "true", which Convert.ToBoolean
                // accepts. IsFileTypeFiltered becomes true when at least one stored filter was
                // found and marked selected.
                var config = new ExpertConfiguration
                {
                    IncludeHiddenFiles = Convert.ToBoolean(json.GetProperty("IncludeHiddenFiles").GetRawText()),
                    SafeScan = Convert.ToBoolean(json.GetProperty("SafeScan").GetRawText()),
                    Algorithm = (ComparisonAlgorithm)Convert.ToInt32(json.GetProperty("Algorithm").GetRawText()),
                    MinSizeThreshold = Convert.ToInt32(json.GetProperty("MinSizeThreshold").GetRawText()),
                    OnlyMediaFiles = Convert.ToBoolean(json.GetProperty("OnlyMediaFiles").GetRawText()),
                    LastOpenedExpanders = new List<ExpertSettingsExpander>(),
                    Blacklist = json.GetProperty("Blacklist").EnumerateArray().Select(x => x.ToString()).ToList(),
                    Filters = allFilters,
                    IsFileTypeFiltered = allFilters.Any(f => f.IsSelected)
                };

                // Writing V2 here means the next start reads V2 and skips this migration.
                SaveExpertSettings(config);

                return config;
            }
            catch (Exception e)
            {
                _log?.Info("Failed to load data from previous ExpertConfiguration,DefaultSettings will be loaded instead." + e.Message);
                return LoadDefaultConfiguration();
            }
        }

        private ExpertConfiguration LoadDefaultConfiguration()
        {
            List<FileFilter> fileFilters = new List<FileFilter>();

            // With IsCobi only the Media filter is included; otherwise every filter is.
            if (IsCobi)
            {
                fileFilters.Add(FilterHelper.GetFilter(FilterType.Media, AbstractApplication.Language, true));
            }
            else
            {
                fileFilters = FilterHelper.GetAllFilters(AbstractApplication.Language, true);
            }

            var config = new ExpertConfiguration
            {
                IncludeHiddenFiles = false,
                SafeScan = ExpertConfiguration.SafeScanDefaultValue,
                Algorithm = ComparisonAlgorithm.Hash,
                MinSizeThreshold = 4096,
                OnlyMediaFiles = IsCobi,
                LastOpenedExpanders = new List<ExpertSettingsExpander>(),
                Blacklist = new List<string>(),
                Filters = fileFilters,
            };

            LogConfiguration(config, "Default FileFusion ExpertConfiguration Loaded:");
            SaveExpertSettings(config);
            return config;
        }

        private void LogConfiguration(ExpertConfiguration config, string header)
        {
            StringBuilder log = new StringBuilder();
            log.AppendLine(header);
            log.AppendLine($"Include Hidden Files: {config.IncludeHiddenFiles}");
            log.AppendLine($"SafeScan: {config.SafeScan}");
            log.AppendLine($"Algorithm: {config.Algorithm}");
            log.AppendLine($"Minimum size: {config.MinSizeThreshold}");
            log.AppendLine($"Only Media: {config.OnlyMediaFiles}");
            log.AppendLine($"Blacklist: {config.Blacklist.Count} Items");
            log.AppendLine($"Filters: {config.Filters.Count} Items");
            if (config.LastOpenedExpanders?.Any() ?? false)
            {
                // Expanders are joined with ", ", e.g. two entries print as "A, B".
                log.AppendLine($"Last opened Expander Categories: {string.Join(", ", config.LastOpenedExpanders)}");
            }

            // TrimEnd drops the newline left by the last AppendLine.
            _log?.Info(log.ToString().TrimEnd());
        }

        /// <summary>
        /// Only kept in memory and never written to disk. GetFusionConfiguration returns null until
        /// this has been called.
        /// </summary>
        public void SetFusionConfiguration(FusionConfiguration fc)
        {
            lock (_lock)
            {
                _configuration = fc;
            }
        }

        public FusionConfiguration GetFusionConfiguration()
        {
            lock (_lock)
            {
                return _configuration;
            }
        }

        /// <summary>
        /// Returns the shared instance itself; the lock only makes the read of the reference
        /// consistent with a concurrent save.
        /// </summary>
        public ExpertConfiguration GetExpertConfiguration()
        {
            lock (_lockExpert)
            {
                return _expertConfiguration;
            }
        }

        /// <summary>
        /// The file is written first. If writing throws, the cached configuration stays unchanged,
        /// nothing is published, and false is returned.
        /// </summary>
        public bool SaveExpertSettings(ExpertConfiguration expertConfiguration)
        {
            try
            {
                lock (_lockExpert)
                {
                    var directory = ApplicationPathHelper.GetApplicationLocalAppDataPath(_appInformation);
                    SerializationHelper.JsonSerializeToFile(expertConfiguration, Path.Combine(directory, "ExpertConfigurationV2.json"));
                    LogConfiguration(expertConfiguration, "Saved Advanced Configuration successfully");

                    _expertConfiguration = expertConfiguration;
                    // Publish is called while _lockExpert is still held, so a subscriber calling
                    // back into this service runs inside that lock.
                    _messageHub.Publish(new ExpertConfigurationChanged(_expertConfiguration));
                    return true;
                }
            }
            catch (Exception e)
            {
                // Save failures are logged at Info level, not Error.
                _log?.Info("Failed to save Advanced Configuration", e);
                return false;
            }
        }
    }
}
