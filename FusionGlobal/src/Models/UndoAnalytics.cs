/*
 * Holds, for one ReversionEntry, the lists of passed and failed file paths and a flag for complete
 * removal.
 */
using System.Collections.Generic;

namespace FusionGlobal.Models
{
    public class UndoAnalytics
    {
        #region Properties
        public bool IsCompletelyRemoved { get; set; }

        public List<string> PassedFiles { get; set; }

        public List<string> FailedFiles { get; set; }

        public ReversionEntry Entry { get; set; }
        #endregion
    }
}
