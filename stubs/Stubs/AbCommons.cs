// Stand-in for the AbCommons library (the maker's common helpers, formerly named AlbeLix): view-model
// base, settings file, application information, paths, JSON files and internet helpers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using AbCommons.Interfaces;
using AbCommons.Models;

namespace AbCommons.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void InvokePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            InvokePropertyChanged(propertyName);
            return true;
        }
    }
}

namespace AbCommons.Interfaces
{
    public interface ISettings
    {
        void Save();
    }
}

namespace AbCommons.Models
{
    public enum Purpose
    {
        Website,
        Promotion,
        Shop,
    }

    /// <summary>
    /// Who and what the running application is; the paths below are built from company and name.
    /// </summary>
    public class AppInformation
    {
        public string CompanyName { get; set; }
        public string ApplicationName { get; set; }
        public int ApplicationId { get; set; }
        public string Version { get; set; }
        public Purpose Purpose { get; set; }
        public bool DebugMode { get; set; }
    }

    /// <summary>
    /// Settings kept as one JSON file; the derived class's public properties are the settings.
    /// </summary>
    public class BaseSettings : ISettings
    {
        private string _filePath;

        public BaseSettings()
        {
        }

        public BaseSettings(string filePath)
        {
            _filePath = filePath;
        }

        public static T Load<T>(string filePath) where T : BaseSettings, new()
        {
            var settings = File.Exists(filePath)
                ? Helper.SerializationHelper.JsonDeserializeFromFile<T>(filePath) ?? new T()
                : new T();
            settings._filePath = filePath;
            return settings;
        }

        public static BaseSettings Load(string filePath) => Load<BaseSettings>(filePath);

        public void Save()
        {
            if (_filePath == null)
            {
                throw new ArgumentException("The settings have no file path.");
            }

            Helper.SerializationHelper.JsonSerializeToFile(this, _filePath);
        }
    }
}

namespace AbCommons.Helper
{
    public static class ApplicationPathHelper
    {
        /// <summary>
        /// %LOCALAPPDATA%\Company\Application, created when missing.
        /// </summary>
        public static string GetApplicationLocalAppDataPath(AppInformation appInformation)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    appInformation.CompanyName, appInformation.ApplicationName);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The folder the running program was started from.
        /// </summary>
        public static string GetApplicationPath() => AppContext.BaseDirectory;

        /// <summary>
        /// No separate launcher ships with the stand-ins: the program itself handles the launcher's
        /// arguments (-remind, -silent), so its own executable is returned.
        /// </summary>
        public static string GetAbLauncherPath(AppInformation appInformation, bool compareToSelectedVersion, object log = null)
        {
            return Environment.ProcessPath;
        }
    }

    public static class SerializationHelper
    {
        private static readonly JsonSerializerOptions _options = new()
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { SkipIgnoreDataMember } },
        };

        /// <summary>
        /// Members marked [IgnoreDataMember] are left out, as the models expect.
        /// </summary>
        private static void SkipIgnoreDataMember(JsonTypeInfo typeInfo)
        {
            foreach (var property in typeInfo.Properties)
            {
                if (property.AttributeProvider?.IsDefined(typeof(IgnoreDataMemberAttribute), true) == true)
                {
                    property.ShouldSerialize = (_, _) => false;
                }
            }
        }

        public static T JsonDeserializeFromFile<T>(string filePath)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(filePath), _options);
        }

        public static void JsonSerializeToFile(object value, string filePath)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(directory);
            File.WriteAllText(filePath, JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object), _options));
        }
    }

    public static class InternetHelper
    {
        /// <summary>
        /// True when a network interface other than loopback is up.
        /// </summary>
        public static bool IsOnline => NetworkInterface.GetIsNetworkAvailable();

        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
