/*
 * Describes one saved backup in the backup list: its ID, time, entries file path, duration and
 * analytics. It also carries three view-state flags that are set through BaseViewModel's
 * SetProperty. ReversionManager serializes a list of these to backup.json and reads BackupPath to
 * find each entries file.
 */
using AbCommons.ViewModels;
using FusionGlobal.Models;
using System;
using System.Runtime.Serialization;

namespace FusionReversion.Models
{
    public class ReversionContainer : BaseViewModel
    {
        public Guid ID { get; set; }
        public DateTime Date { get; set; }
        public string BackupPath { get; set; }
        public TimeSpan OperationDuration { get; set; }
        public FusionAnalytics Analytics { get; set; }


        private bool _isUndoing;
        /// <summary>
        /// Serializers that honor data-contract attributes skip IsUndoing; IsRestored and
        /// ReversionProgress carry no such mark.
        /// </summary>
        [IgnoreDataMember]
        public bool IsUndoing
        {
            get
            {
                return _isUndoing;
            }
            set
            {
                SetProperty(ref _isUndoing, value, "IsUndoing");
            }
        }

        private bool _isRestored;
        public bool IsRestored
        {
            get
            {
                return _isRestored;
            }
            set
            {
                SetProperty(ref _isRestored, value, "IsRestored");
            }
        }


        private int _reversionProgress;
        public int ReversionProgress
        {
            get
            { 
                return _reversionProgress; 
            }
            set
            { 
                SetProperty(ref _reversionProgress, value, "ReversionProgress");
            }
        }

        public int CompareTo(object obj)
        {
            return Date.CompareTo(obj);
        }
    }
}
