/*
 * Handled by NotificationService, where the notification type chooses the popup's controls and
 * each duplicate block becomes its own popup. ReplacedFiles defaults to null.
 */
using System.Collections.Generic;
using FileFusion.Model.Enum;
using FusionGlobal.Models;

namespace FileFusion.Model.Messages;

public class ShowNotification
{
    public List<DuplicateBlock> DuplicateBlocks { get; }

    public NotificationType NotificationType { get; }

    public Dictionary<string, List<string>> ReplacedFiles { get; }

    /// <summary>
    /// MonitorPath is the only settable member, so it is assigned after construction.
    /// </summary>
    public string MonitorPath { get; set; }

    public ShowNotification(NotificationType notificationType, List<DuplicateBlock> duplicateBlocks, Dictionary<string, List<string>> replacedFiles = null)
    {
        NotificationType = notificationType;
        DuplicateBlocks = duplicateBlocks;
        ReplacedFiles = replacedFiles;
    }
}
