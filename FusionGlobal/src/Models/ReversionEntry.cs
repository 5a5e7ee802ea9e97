/*
 * Links one source file path to a list of paths recorded as its references.
 */
using System.Collections.Generic;

namespace FusionGlobal.Models
{
    public class ReversionEntry
    {
        public string SourceFile { get; set; }

        /// <summary>
        /// Linked Files
        /// </summary>
        public List<string> References { get; set; }
    }
}
