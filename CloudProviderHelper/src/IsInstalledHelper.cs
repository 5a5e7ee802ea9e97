/*
 * Reports whether a cloud storage client appears to be set up by asking PathHelper for that
 * provider's sync folder and counting any non-blank path as installed.
 */
using System;
using CloudProviderHelper.Helper;
using CloudProviderHelper.Models;

namespace CloudProviderHelper
{
    public class IsInstalledHelper
    {
        /// <summary>
        /// A new PathHelper is made on each call. Any exception from a lookup, such as an
        /// unreadable Dropbox info file, yields false, and a value outside the handled cases falls
        /// through to false.
        /// </summary>
        public static bool IsInstalled(CloudProvider provider)
        {

            var pathHelper = new PathHelper();
            try
            {
                switch (provider)
                {
                    case CloudProvider.OneDrive:
                    {
                        var path = pathHelper.getOneDrivePath();
                        return !string.IsNullOrWhiteSpace(path);
                    }
                    case CloudProvider.DropBox:
                    {
                        // The Dropbox path comes from the info file without an existence check, so
                        // a configured but removed folder still counts as installed.
                        var path = pathHelper.getDropboxPath();
                        return !string.IsNullOrWhiteSpace(path);
                    }
                    case CloudProvider.OwnCloud:
                    {
                        var path = pathHelper.getOwnCloudPath();
                        return !string.IsNullOrWhiteSpace(path);
                    }
                    case CloudProvider.GoogleDrive:
                    {
                        var path = pathHelper.getGoogleDrivePath();
                        return !string.IsNullOrWhiteSpace(path);
                    }
                    case CloudProvider.iCloud:
                    {
                        var path = pathHelper.getICloudPath();
                        return !string.IsNullOrWhiteSpace(path);
                    }
                    case CloudProvider.CreativeClouds:
                    {
                        var path = pathHelper.getCreativeCloudsPath();
                        return !string.IsNullOrWhiteSpace(path);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
    }
}
