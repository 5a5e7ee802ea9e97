/*
 * Records the state of a scan on top of the shared Analytics base. Each setter stores its value
 * and raises a change notification under the property's own name. The live progress values
 * (current source, comparison count and size, and the duplicate collection) are excluded from both
 * DataContract and JSON serialization. PossibleSavings, ScannedSources and OperationScanType are
 * kept. Log is excluded from JSON; the parameterless constructor leaves it null.
 */
using AbLog.Commons.Interfaces;
using FusionGlobal.Enums;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace FusionGlobal.Models
{
    public class ScanAnalytics : Analytics
    {
        #region Fields
        private string _currentScanSource;
        private List<string> _scannedSources = new List<string>();
        private long _possibleSavings;
        private long _currentComparisonSize;
        private int _currentComparisonCount;
        /// <summary>
        /// Starts null, unlike the sources list, which starts empty.
        /// </summary>
        private ObservableCollection<DuplicateBlock> _scannedDuplicates;
        #endregion

        #region Constructors
        public ScanAnalytics()
        {
        }

        public ScanAnalytics(IAbLog log)
        {
            Log = log;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The log of the run, for the workers that get only the analytics.
        /// </summary>
        [JsonIgnore]
        public IAbLog Log { get; set; }

        /// <summary>
        /// What started the scan.
        /// </summary>
        public ScanType OperationScanType { get; set; }

        [IgnoreDataMember, JsonIgnore]
        public string CurrentScanSource {
            get { return _currentScanSource; }
            set { _currentScanSource = value; InvokePropertyChanged("CurrentScanSource"); }
        }

        public long PossibleSavings {
            get { return _possibleSavings; }
            set { _possibleSavings = value; InvokePropertyChanged("PossibleSavings"); }
        }

        [IgnoreDataMember, JsonIgnore]
        public int CurrentComparisonCount {
            get { return _currentComparisonCount; }
            set { _currentComparisonCount = value; InvokePropertyChanged("CurrentComparisonCount"); }
        }

        [IgnoreDataMember, JsonIgnore]
        public long CurrentComparisonSize {
            get { return _currentComparisonSize; }
            set { _currentComparisonSize = value; InvokePropertyChanged("CurrentComparisonSize"); }
        }

        [IgnoreDataMember, JsonIgnore]
        public ObservableCollection<DuplicateBlock> ScannedDuplicates {
            get { return _scannedDuplicates; }
            // Replacing the collection raises this notification. Items added to or removed from it
            // raise only the collection's own change events.
            set { _scannedDuplicates = value; InvokePropertyChanged("ScannedDuplicates"); }
        }

        /// <summary>
        /// Adding paths to the existing list raises no notification; only assigning a new list
        /// does.
        /// </summary>
        public List<string> ScannedSources {
            get { return _scannedSources; }
            set { _scannedSources = value; InvokePropertyChanged("ScannedSources"); }
        }
        #endregion 
    }
}
