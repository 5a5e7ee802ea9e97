// Stand-in for the AbNotification library: small notification windows in the corner of the
// screen, shown one at a time in the order they were asked for.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;

namespace AbNotification
{
    /// <summary>
    /// Shows the queued notifications one after another; each closes after its duration or when it
    /// is cleared. Use it on the dispatcher thread.
    /// </summary>
    public class NotificationManager
    {
        private readonly Queue<(FrameworkElement View, int Duration)> _waiting = new();
        private Window _current;
        private DispatcherTimer _timer;

        /// <summary>
        /// The notification shown and those waiting.
        /// </summary>
        public int Count => _waiting.Count + (_current != null ? 1 : 0);

        public void Show(FrameworkElement view, int durationMilliseconds)
        {
            _waiting.Enqueue((view, durationMilliseconds));
            if (_current == null)
            {
                ShowNext();
            }
        }

        public void CloseCurrent()
        {
            _timer?.Stop();
            var window = _current;
            _current = null;
            window?.Close();
            ShowNext();
        }

        private void ShowNext()
        {
            if (_current != null || _waiting.Count == 0)
            {
                return;
            }

            var (view, duration) = _waiting.Dequeue();
            _current = new Window
            {
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
            };
            _current.ContentRendered += (sender, _) =>
            {
                var window = (Window)sender;
                window.Left = SystemParameters.WorkArea.Right - window.ActualWidth;
                window.Top = SystemParameters.WorkArea.Bottom - window.ActualHeight;
            };
            _current.Show();

            _timer = new DispatcherTimer { Interval = System.TimeSpan.FromMilliseconds(duration) };
            _timer.Tick += (_, _) => CloseCurrent();
            _timer.Start();
        }
    }

    public class BaseNotificationService
    {
        protected readonly IAbLog _log;
        private readonly NotificationManager _notificationManager;

        public BaseNotificationService(IAbLog log, ILanguage language, NotificationManager notificationManager)
        {
            _log = log;
            _notificationManager = notificationManager;
        }

        protected int NotificationsRunning => _notificationManager.Count;

        protected void ShowNotification(FrameworkElement view, int duration) => _notificationManager.Show(view, duration);

        protected void ClearCurrentNotification() => _notificationManager.CloseCurrent();
    }
}
