/*
 * Holds persisted user settings on top of BaseSettings, with defaults for the tutorial,
 * notifications and auto-scan.
 */
using System;
using AbCommons.Models;
using FusionGlobal.Enums;

namespace FileFusion.Model;

public class AppSettings : BaseSettings
{
    public DateTime ActivationDate { get; set; }

    public bool ShowTutorial { get; set; } = true;

    public bool ShowReminderNotification { get; set; } = true;

    public bool ShowNotifications { get; set; } = true;

    public bool AutoScanEnabled { get; set; }

    public AutoScanOption AutoScanOption { get; set; } = AutoScanOption.Quick;

    public bool ShowAutoScanUndoDialog { get; set; } = true;

    /// <summary>
    /// Both constructors set ActivationDate to the local time of construction.
    /// </summary>
    public AppSettings()
    { 
        ActivationDate = DateTime.Now;
    }

    public AppSettings(string path) : base(path)
    {
        ActivationDate = DateTime.Now;
    }

    /// <summary>
    /// Hides the base Load so callers get a typed AppSettings through the generic Load.
    /// </summary>
    public static new AppSettings Load(string filePath) => Load<AppSettings>(filePath);
}
