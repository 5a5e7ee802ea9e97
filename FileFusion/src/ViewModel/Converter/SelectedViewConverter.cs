using System;
using System.Windows.Data;

namespace FileFusion.ViewModel.Converter
{
    /// <summary>
    /// True when the selected view (MainViewModel.SelectedView) is the view named by the parameter;
    /// checks the menu entry of the page that is showing.
    /// </summary>
    public class SelectedViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Equals(value?.ToString(), parameter?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
