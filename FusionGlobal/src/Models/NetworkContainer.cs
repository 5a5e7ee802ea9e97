/*
 * Pairs a time stamp with a list of file paths; both start unset.
 */
using System;
using System.Collections.Generic;

namespace FusionGlobal.Models
{
    public class NetworkContainer
    {
        #region Properties
        public DateTime Time { get; set; }

        public List<string> Files { get; set; }
        #endregion
    }
}
