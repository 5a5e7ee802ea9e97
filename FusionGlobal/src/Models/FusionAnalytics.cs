/*
 * Records the results of a replacement run on top of the shared Analytics base. Each setter stores
 * its value and raises a change notification under the property's own name. The per-file
 * collections and the derived count are excluded from both DataContract and System.Text.Json
 * serialization. Only the savings, the replacement count and the nested ScanAnalytics are
 * serialized.
 */
using FusionGlobal.Enums;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace FusionGlobal.Models
{
    public class FusionAnalytics : Analytics
    {
        #region Fields
        private long _actualSavings;
        private long _replacements;
        private List<string> _skippedFiles = new List<string>();
        private Dictionary<string, List<string>> _replacedFiles = new Dictionary<string, List<string>>();
        private ScanAnalytics _scanAnalytics;
        #endregion

        #region Properties
        public long ActualSavings {
            get { return _actualSavings; }
            set { _actualSavings = value; InvokePropertyChanged("ActualSavings"); }
        }

        [IgnoreDataMember, JsonIgnore]
        public long NotAppliedReplacements { get { return TotalDuplicates - Replacements; } }

        public long Replacements {
            get { return _replacements; }
            set { _replacements = value; InvokePropertyChanged("Replacements"); }
        }

        [IgnoreDataMember, JsonIgnore]
        public Dictionary<string, List<string>> ReplacedFiles {
            get { return _replacedFiles; }
            set { _replacedFiles = value; InvokePropertyChanged("ReplacedFiles"); }
        }

        [IgnoreDataMember, JsonIgnore]
        public List<string> SkippedFiles {
            get { return _skippedFiles; }
            set { _skippedFiles = value; InvokePropertyChanged("SkippedFiles"); }
        }

        public ScanAnalytics ScanAnalytics {
            get { return _scanAnalytics; }
            set { _scanAnalytics = value; InvokePropertyChanged("ScanAnalytics"); }
        }
        #endregion 
    }
}
