using System.Windows;

namespace FileFusion.View.Extensions {
    /// <summary>
    /// Holds the ShowBadge attached flag, which any DependencyObject can carry.
    /// </summary>
    public static class BadgeManager {

        /// <summary>
        /// Throws if obj is null. An unset flag reads as false, the metadata default.
        /// </summary>
        public static bool GetShowBadge(DependencyObject obj) => (bool)obj.GetValue(ShowBadgeProperty);

        public static void SetShowBadge(DependencyObject obj, bool value) => obj.SetValue(ShowBadgeProperty, value);

        // Using a DependencyProperty as the backing store for ShowBadge.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShowBadgeProperty =
            DependencyProperty.RegisterAttached("ShowBadge", typeof(bool), typeof(BadgeManager), new PropertyMetadata(false));
    }
}
