/*
 * Finds the local sync folder of each supported cloud storage client on Windows, returning its
 * path or null when nothing is found. Each public lookup tries its sources in a fixed order, such
 * as registry values, the client's own settings, config or database file, and a default folder
 * under the user profile, and stops at the first that gives a usable path. The lookups share no
 * state and can be called in any order. Read errors are caught in the OneDrive, ownCloud and
 * Google Drive lookups, while the Dropbox lookup lets its errors reach the caller.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using AbCommons.Helper;
using CloudProviderHelper.Models.Dropbox;

using Microsoft.Win32;

namespace CloudProviderHelper.Helper
{
    public class PathHelper
    {
        /// <summary>
        /// Tries the personal account's registry folder, then the first business account's, then
        /// %USERPROFILE%\OneDrive, and finally the client's settings folder; each of the first
        /// three is used only if the directory exists.
        /// </summary>
        public string getOneDrivePath()
        {
            var oneDrivePath = GetPathFromRegistry(
                "HKEY_CURRENT_USER\\Software\\Microsoft\\OneDrive\\Accounts\\Personal", "UserFolder");

            if (!string.IsNullOrWhiteSpace(oneDrivePath))
                return oneDrivePath;

            oneDrivePath = GetPathFromRegistry(
                "HKEY_CURRENT_USER\\Software\\Microsoft\\OneDrive\\Accounts\\Business1", "UserFolder");

            if (!string.IsNullOrWhiteSpace(oneDrivePath))
                return oneDrivePath;

            oneDrivePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                "OneDrive");

            if (Directory.Exists(oneDrivePath))
                return oneDrivePath;



            var progPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Microsoft\\OneDrive\\settings");


            if (Directory.Exists(progPath))
            {


                var dInfos = new DirectoryInfo(progPath);

                // Subfolders are scanned in listing order; one whose .ini is missing or unreadable
                // ends the whole search with null, while one whose .ini has no matching line lets
                // the scan move on to the next subfolder.
                foreach (var f in dInfos.GetDirectories())
                {
                    var fileInfos = f.GetFiles();

                    if (f.GetFiles().Any(x => x.Extension.EndsWith("dat", StringComparison.OrdinalIgnoreCase)))
                    {
                        var files = f.GetFiles().Where(x => x.Extension.EndsWith("dat", StringComparison.OrdinalIgnoreCase))
                            .ToList();

                        var filePath = "";
                        // The names come from the same folder listing, so the first .dat file
                        // matches and gives the .ini with the same base name, e.g. abc.dat gives
                        // abc.ini.
                        foreach (var fInfo in files)
                        {
                            if (fileInfos.Any(x => x.Name.Equals(fInfo.Name)))
                            {
                                var datFile = fileInfos.Single(x => x.Name.Equals(fInfo.Name));
                                filePath = Path.Combine(datFile.Directory.FullName,
                                    Path.GetFileNameWithoutExtension(datFile.FullName) + ".ini");
                                break;
                            }
                        }

                        // filePath stays empty if no .dat name matched, and File.Exists on an
                        // empty string is false.
                        if (!File.Exists(filePath))
                            return null;

                        try
                        {
                            using var reader = new StreamReader(filePath);

                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                // Null characters are removed before matching, so text interleaved
                                // with them, such as l\0i\0b, can still contain "library".
                                var text = line.Replace("\0", "");

                                if (text.Contains("library"))
                                {
                                    // Splitting on double quotes separates the quoted values; the
                                    // first that names an existing directory is returned, e.g.
                                    // library = "D:\Sync\OneDrive" yields D:\Sync\OneDrive.
                                    var paths = text.Split("\"".ToCharArray());

                                    foreach (var path in paths)
                                    {
                                        if (Directory.Exists(path))
                                            return path;
                                    }
                                }
                            }
                        }
                        catch (Exception )
                        {
                            return null;
                        }
                    }
                }
            }

            return null;
        }

        public string getDropboxPath()
        {
            // Looks for info.json under %LocalAppData%\Dropbox, then under %AppData%\Dropbox.
            var dropboxPathPartial = "Dropbox\\info.json";

            var pathToJson = Path.Combine(
                Environment.GetEnvironmentVariable("LocalAppData"),
                dropboxPathPartial);

            if (!File.Exists(pathToJson))
                pathToJson = Path.Combine(
                    Environment.GetEnvironmentVariable("AppData"),
                    dropboxPathPartial);

            if (!File.Exists(pathToJson))
                return null;

            var info = SerializationHelper.JsonDeserializeFromFile<DropBoxInfo>(pathToJson);

            // The personal path is returned without checking that it exists; a file without a
            // personal entry throws here, and deserialization errors are not caught either.
            return info.Personal.path;
        }

        public string getOwnCloudPath()
        {
            var ownCloudPathPartial = @"ownCloud\owncloud.cfg";

            var pathToFile = Path.Combine(
                Environment.GetEnvironmentVariable("AppData"),
                ownCloudPathPartial);

            if (!File.Exists(pathToFile))
                return null;

            try
            {

                // The file is text, one setting a line; the client may hold it open.
                using (var reader = new StreamReader(new FileStream(pathToFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    string str;
                    while ((str = reader.ReadLine()) != null)
                    {
                        // The first line containing localPath decides the result, e.g.
                        // 0\Folders\1\localPath=C:/Sync/ownCloud/ gives C:\Sync\ownCloud.
                        if (str.Contains("localPath"))
                        {
                            var parts = str.Split("=".ToCharArray());

                            // Single throws when more than one '='-separated part contains
                            // localPath, and the catch turns that into null.
                            var keyPart = parts.Single(x => x.Contains("localPath"));

                            var index = parts.ToList().FindIndex(x => x.Equals(keyPart));

                            // Takes the text after the key up to its last '/', dropping the
                            // trailing slash, and switches to backslashes; a value with no '/'
                            // throws and yields null.
                            return parts[index + 1].Substring(0, parts[index + 1].LastIndexOf("/")).Replace("/", "\\");
                        }
                    }
                }
            }
            catch (Exception )
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Reads the sync root from the client's SQLite settings database and falls back to
        /// %USERPROFILE%\Google Drive when the database cannot be opened or queried; either way the
        /// path is returned only if it exists.
        /// </summary>
        public string getGoogleDrivePath()
        {
            var googleDrivePathPartial = @"Google\Drive\sync_config.db";

            var pathToSql = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                googleDrivePathPartial);

            string path;

            // FailIfMissing keeps a missing database from being created, so a missing file throws and
            // falls to the default folder.
            var cs = $"Data Source={pathToSql};Version=3;FailIfMissing=True;Read Only=True;";
            try
            {
                using (var con = new SQLiteConnection(cs))
                {
                    con.Open();


                    using (var cmd = new SQLiteCommand(con))
                    {
                        cmd.CommandText = "select * from data where entry_key='local_sync_root_path'";

                        using (var rdr = cmd.ExecuteReader())
                        {
                            // The result of Read is not checked: with no matching row, reading
                            // data_value throws and the fallback folder is used.
                            rdr.Read();

                            // The first four characters of the stored value are dropped before it
                            // is used as the path.
                            path = rdr["data_value"].ToString().Substring(4);

                            Console.WriteLine("Google Drive Folder: " + path);
                        }
                    }
                }
            }
            catch (Exception )
            {
              path =  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Google Drive");
            }

            if (Directory.Exists(path))
                return path;

            return null;
        }

        /// <summary>
        /// Returns %USERPROFILE%\iCloudDrive only when that folder exists.
        /// </summary>
        public string getICloudPath()
        {
            var iCloudDrivePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                "iCloudDrive");

            if (Directory.Exists(iCloudDrivePath))
                return iCloudDrivePath;

            return null;
        }


        public string getCreativeCloudsPath()
        {
            var creativeCloudsPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                "Creative Cloud Files");

            if (Directory.Exists(creativeCloudsPath))
                return creativeCloudsPath;

            return null;
        }

        /// <summary>
        /// Registry.GetValue gives null for a missing key and the "" default for a missing value;
        /// neither is an existing directory, so both yield null. A value that is not a string makes
        /// the cast throw, which also yields null.
        /// </summary>
        private string GetPathFromRegistry(string keyName, string valueName)
        {
            string value;
            try
            {
                value = (string) Registry.GetValue(keyName, valueName, "");
            }
            catch (Exception )
            {
                return null;
            }

            if (Directory.Exists(value))
                return value;

            return null;
        }

      
    }
}
