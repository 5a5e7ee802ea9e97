/*
 * Describes one reversion record: its identifier, date, backup location, scan type, duration,
 * analytics and whether it was restored. Each setter passes the property's name to the base
 * SetProperty, and undo state also raises its own event.
 */
using System;
using System.Text.Json.Serialization;
using FusionGlobal.Enums;
using FusionGlobal.Models;

namespace FusionReversion.Models;

public class ReversionContainer : BaseModel
{
    private bool _isUndoing;
    private int _reversionProgress;
    private bool _isRestored;

    public event EventHandler IsUndoingChanged;
    public Guid ID { get; set; }
    public DateTime Date { get; set; }
    public string BackupPath { get; set; }
    public ScanType OperationScanType { get; set; }
    public TimeSpan OperationDuration { get; set; }
    public FusionAnalytics Analytics { get; set; }

    public bool IsRestored
    {
        get => _isRestored;
        set => SetProperty(ref _isRestored, value, nameof(IsRestored));
    }

    /// <summary>
    /// Progress and undo state are left out of JSON, so a reloaded record starts with default
    /// values for both.
    /// </summary>
    [JsonIgnore]
    public int ReversionProgress
    {
        get => _reversionProgress;
        set => SetProperty(ref _reversionProgress, value, nameof(ReversionProgress));
    }

    [JsonIgnore]
    public bool IsUndoing
    {
        get => _isUndoing;
        set
        {
            // The event is raised only when SetProperty reports a change, so setting the same
            // value twice raises nothing.
            if (SetProperty(ref _isUndoing, value, nameof(IsUndoing)))
                IsUndoingChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The argument is handed straight to DateTime.CompareTo(object), which accepts only a DateTime
    /// or null and throws otherwise.
    /// </summary>
    public int CompareTo(object obj)
    {
        return Date.CompareTo(obj);
    }
}
