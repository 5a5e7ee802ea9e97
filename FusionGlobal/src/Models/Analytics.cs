using System.Text.Json.Serialization;

namespace FusionGlobal.Models;

/// <summary>
/// What scan and cleaning runs have in common: the duplicate count, whether the run can be undone
/// and whether it was cancelled.
/// </summary>
public class Analytics : BaseModel
{
    private long _totalDuplicates;
    private bool _isUndoAvailable;
    private bool _processCanceled;

    public long TotalDuplicates
    {
        get => _totalDuplicates;
        set => SetProperty(ref _totalDuplicates, value);
    }

    public bool IsUndoAvailable
    {
        get => _isUndoAvailable;
        set => SetProperty(ref _isUndoAvailable, value);
    }

    public bool ProcessCanceled
    {
        get => _processCanceled;
        set => SetProperty(ref _processCanceled, value);
    }

    /// <summary>
    /// The same flag as ProcessCanceled.
    /// </summary>
    [JsonIgnore]
    public bool ProcessCancelled
    {
        get => ProcessCanceled;
        set => ProcessCanceled = value;
    }

    /// <summary>
    /// The same flag as ProcessCanceled.
    /// </summary>
    [JsonIgnore]
    public bool ScanCanceled
    {
        get => ProcessCanceled;
        set => ProcessCanceled = value;
    }
}
