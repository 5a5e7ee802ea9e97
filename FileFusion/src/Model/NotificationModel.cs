/*
 * Per-message notification state. The type is fixed in the constructor, and NotificationService
 * fills the Guid, the UTC timestamp, the blocks, the replaced files and the monitor path just
 * before display.
 */
using System;
using System.Collections.Generic;
using FileFusion.Model.Enum;
using FusionGlobal.Models;

namespace FileFusion.Model;

public class NotificationModel
{
    public NotificationType NotificationType { get; }

    public NotificationModel(NotificationType notificationType)
    {
        NotificationType = notificationType;
    }

    public Guid Guid { get; set; }

    public DateTime DateTime { get; set; }

    public bool IsRead { get; set; }

    public List<DuplicateBlock> DuplicateBlocks { get; set; }

    public Dictionary<string, List<string>> ReplacedFiles { get; set; }

    public string MonitorPath { get; set; }
}
