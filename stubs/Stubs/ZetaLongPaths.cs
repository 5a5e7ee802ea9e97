// Stand-in for the ZetaLongPaths package (not served by the registry), whose file info handles
// paths beyond MAX_PATH. .NET handles long paths itself, so this reads System.IO.FileInfo.
using System;
using System.IO;

namespace ZetaLongPaths.Native
{
    /// <summary>
    /// Same values as System.IO.FileAttributes.
    /// </summary>
    [Flags]
    public enum FileAttributes
    {
        Hidden = 0x2,
        System = 0x4,
        ReparsePoint = 0x400,
    }
}

namespace ZetaLongPaths
{
    public class ZlpFileInfo
    {
        private readonly FileInfo _info;

        public ZlpFileInfo(string path)
        {
            _info = new FileInfo(path);
        }

        public Native.FileAttributes Attributes => (Native.FileAttributes)_info.Attributes;
    }
}
