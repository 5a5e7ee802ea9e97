// Stand-in for the AbCloud library, which finds the local folders of cloud sync clients. It hands
// on to CloudProviderHelper; clients that helper cannot find count as not installed.
using System.Collections.Generic;
using AbCloud.Models.Enums;
using AbLog.Commons.Interfaces;
using CloudProviderHelper;
using CloudProviderHelper.Helper;
using Helper = CloudProviderHelper.Models;

namespace AbCloud.Models.Enums
{
    public enum CloudProvider
    {
        Dropbox,
        Google,
        GoogleDrive,
        OneDrive,
        Box,
        MegaSync,
        pCloud,
        NextCloud,
        ElementsCloud,
        iCloud,
    }

    public enum CloudType
    {
        Personal,
    }
}

namespace AbCloud
{
    public class AbCloudManager
    {
        private readonly IAbLog _log;

        public AbCloudManager(IAbLog log)
        {
            _log = log;
        }

        public bool IsInstalled(CloudProvider provider)
        {
            return ToHelperProvider(provider) is { } helperProvider && IsInstalledHelper.IsInstalled(helperProvider);
        }

        /// <summary>
        /// The client's sync folder; empty when it has none.
        /// </summary>
        public Dictionary<CloudType, List<string>> GetPaths(CloudProvider provider)
        {
            var paths = new Dictionary<CloudType, List<string>>();
            try
            {
                var pathHelper = new PathHelper();
                var path = ToHelperProvider(provider) switch
                {
                    Helper.CloudProvider.OneDrive => pathHelper.getOneDrivePath(),
                    Helper.CloudProvider.DropBox => pathHelper.getDropboxPath(),
                    Helper.CloudProvider.GoogleDrive => pathHelper.getGoogleDrivePath(),
                    Helper.CloudProvider.iCloud => pathHelper.getICloudPath(),
                    _ => null,
                };

                if (!string.IsNullOrWhiteSpace(path))
                {
                    paths[CloudType.Personal] = new List<string> { path };
                }
            }
            catch (System.Exception e)
            {
                _log?.Warn($"Cannot read the folder of {provider}.", e);
            }

            return paths;
        }

        private static Helper.CloudProvider? ToHelperProvider(CloudProvider provider) => provider switch
        {
            CloudProvider.Dropbox => Helper.CloudProvider.DropBox,
            CloudProvider.Google or CloudProvider.GoogleDrive => Helper.CloudProvider.GoogleDrive,
            CloudProvider.OneDrive => Helper.CloudProvider.OneDrive,
            CloudProvider.iCloud => Helper.CloudProvider.iCloud,
            _ => null,
        };
    }
}
