/*
 * Groups a set of long-path file entries under one shared size value.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using ZetaLongPaths;

namespace FusionComparison.AsyncWorker
{
    public class SizeCandidate
    {
        public long Size;
        /// <summary>
        /// Starts empty rather than null, so entries can be added right after construction.
        /// </summary>
        public HashSet<ZlpFileInfo> Duplicates = new HashSet<ZlpFileInfo>();
    }
}
