/*
 * Once Start has run, subscribes to ShowNotification messages on the hub and turns each one into a
 * NotificationModel. It then shows one popup per duplicate block, each with its own view model
 * from the factory but all sharing that model. Views are created and cleared through the
 * dispatcher with the synchronous Invoke, so blocks are shown one after another. A popup's result
 * clears the current notification, and any view model can trigger CloseAllNotifications, which
 * clears until NotificationsRunning reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using AbNotification;
using Autofac;
using Easy.MessageHub;
using FileFusion.Model;
using FileFusion.Model.Enum;
using FileFusion.Model.Messages;
using FileFusion.View.Notifications;
using FileFusion.ViewModel.Notifications;
using FusionGlobal.Models;

namespace FileFusion.Services;

public class NotificationService : BaseNotificationService, IStartable
{
    private readonly IMessageHub _messageHub;
    private readonly Dispatcher _dispatcher;

    private readonly NotificationViewModel.Factory _notificationVmFactory;

    public NotificationService(IAbLog log,
        ILanguage language,
        IMessageHub messageHub,
        Dispatcher dispatcher,
        NotificationManager notificationManager,
        NotificationViewModel.Factory notificationVmFactory)
        : base(log, language, notificationManager)
    {
        _messageHub = messageHub;
        _notificationVmFactory = notificationVmFactory;
        _dispatcher = dispatcher;
    }

    /// <summary>
    /// As an Autofac IStartable, Start runs once the container is built; before that, no
    /// ShowNotification message is handled.
    /// </summary>
    public void Start()
    {
        SubscribeToMessages();
        // The null-conditional call means a missing logger is skipped instead of throwing.
        _log?.Info("NotificationService started");
    }

    /// <summary>
    /// Subscribes all notification messages to the message hub
    /// </summary>
    private void SubscribeToMessages() => _messageHub.Subscribe<ShowNotification>(ShowNotification);

    /// <summary>
    /// Shows a user notification
    /// </summary>
    private void ShowNotification(ShowNotification msg)
    {
        // Any other value throws from inside the hub handler.
        switch (msg.NotificationType)
        {
            case NotificationType.Detection:
            case NotificationType.AutoScan:
            case NotificationType.Monitoring:
            case NotificationType.DuplicateDetected:
            case NotificationType.DuplicateFused:
                // One model per message is shared by every popup built from it; the values set
                // below are common to all of them.
                var notificationModel = new NotificationModel(msg.NotificationType);
                ShowNotificationInternal(notificationModel, msg.DuplicateBlocks, msg.ReplacedFiles, msg.MonitorPath);
                return;
            default:
                throw new NotSupportedException($"Unsupported {nameof(NotificationType)} provided");
        }
    }

    /// <summary>
    /// Shows a new user notification
    /// </summary>
    /// <param name="notificationModel">The base for the notification</param>
    /// <param name="duplicateBlocks">The series of duplicate blocks</param>
    /// <param name="duration">The duration in milliseconds the notification should be shown - defaults to 10 seconds</param>
    private void ShowNotificationInternal(NotificationModel notificationModel, List<DuplicateBlock> duplicateBlocks, Dictionary<string, List<string>> replacedFiles, string monitorPath, int duration = 10000)
    {
        // The timestamp is stored as UTC, so local display needs a conversion.
        notificationModel.DateTime = DateTime.UtcNow;
        notificationModel.Guid = Guid.NewGuid();
        notificationModel.DuplicateBlocks = duplicateBlocks;
        notificationModel.ReplacedFiles = replacedFiles;
        notificationModel.MonitorPath = monitorPath;

        // Working on a copy keeps the Remove calls below off the list being enumerated, which
        // would throw. An empty block list shows no popup.
        var remainingBlocks = new List<DuplicateBlock>(duplicateBlocks);

        foreach (var duplicateBlock in duplicateBlocks)
        {
            NotificationViewModel vm = _notificationVmFactory.Invoke(notificationModel);
            vm.CloseAllDetectionNotifications += CloseAllNotifications;
            vm.CurrentBlock = duplicateBlock;
            vm.Duplicates = new(duplicateBlock.Duplicates);
            // Each popup gets the blocks from its own block onward. For blocks A, B and C, the
            // popups see [A,B,C], then [B,C], then [C].
            vm.DuplicateBlocks = new List<DuplicateBlock>(remainingBlocks);
            remainingBlocks.Remove(vm.CurrentBlock);

            // Only Detection notifications offer fuse, skip and remember; auto-scan, monitoring
            // and fused notifications are informational only.
            switch (notificationModel.NotificationType)
            {
                // The delete button stays hidden for every supported type.
                case NotificationType.Detection:
                case NotificationType.DuplicateDetected:
                    {
                        vm.IsDetectionNotification = true;
                        vm.ShowFuseButton = true;
                        vm.ShowDeleteButton = false;
                        vm.ShowSkipButton = true;
                        vm.ShowRememberCheckbox = true;
                        break;
                    }
                case NotificationType.AutoScan:
                case NotificationType.Monitoring:
                case NotificationType.DuplicateFused:
                    {
                        vm.IsDetectionNotification = false;
                        vm.ShowFuseButton = false;
                        vm.ShowDeleteButton = false;
                        vm.ShowSkipButton = false;
                        vm.ShowRememberCheckbox = false;
                        break;
                    }
                // The caller already filtered to these same five values, so this only guards other
                // callers.
                default:
                    throw new NotSupportedException($"Unsupported {nameof(NotificationType)} provided");
            }

            // Any result clears the current notification on the dispatcher thread; the result
            // value itself is not read.
            vm.Result += (result) =>
            {
                _dispatcher.Invoke(() =>
                {
                    ClearCurrentNotification();
                });
            };

            // Invoke blocks the hub handler until this popup is shown, so the next block waits for
            // it.
            _dispatcher.Invoke(() =>
            {
                var view = new DefaultNotification
                {
                    DataContext = vm
                };

                // The incoming message never passes a duration, so each popup uses the 10000 ms
                // default.
                ShowNotification(view, duration);
            });
        }
    }

    /// <summary>
    /// Proceeds to close all currently open notifications.
    /// </summary>
    private void CloseAllNotifications()
    {
        // The loop ends only if each clear lowers NotificationsRunning. Each clear runs
        // synchronously on the dispatcher thread before the count is checked again.
        while (NotificationsRunning > 0)
        {
            _dispatcher.Invoke(() =>
            {
                ClearCurrentNotification();
            });
        }
    }
}
