using System;
using System.IO;

namespace FileFusion.Helpers;

/// <summary>
/// Provides methods for performing folder operations.
/// </summary>
public static class FolderHelper
{
    /// <summary>
    /// Checks if one directory is a subdirectory of another.
    /// </summary>
    /// <param name="parentPath">The parent directory path.</param>
    /// <param name="childPath">The child directory path.</param>
    /// <returns>True if the child directory is a subfolder of the parent, otherwise false.</returns>
    public static bool IsSubdirectory(string parentPath, string childPath)
    {
        // Both paths are made absolute, so relative paths resolve against the current directory.
        var parentInfo = new DirectoryInfo(parentPath);
        var childInfo = new DirectoryInfo(childPath);

        while (childInfo.Parent != null) 
        {
            // The comparison ignores case and a trailing separator, and a path equal to the parent
            // returns false.
            if (string.Equals(Path.TrimEndingDirectorySeparator(childInfo.Parent.FullName),
                    Path.TrimEndingDirectorySeparator(parentInfo.FullName), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            childInfo = childInfo.Parent;
        }

        return false;
    }
}
