/*
 * Maps a SavingPotential value to a brush for WPF bindings. The colour is looked up by key in the
 * application resources on every call, so each call builds a new SolidColorBrush, and the mapping
 * only runs one way.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

using System.Windows;
using FusionGlobal.Enums;

namespace FileFusion.ViewModel.Converter
{
    public class DuplicateBlockColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing needs a boxed SavingPotential; null or any other type throws before a
            // colour is chosen.
            switch ((SavingPotential)value)
            {
               
                case SavingPotential.Lowest:
                    return new SolidColorBrush((Color)Application.Current.FindResource("DarkestMainColor"));
                case SavingPotential.Medium:
                    return new SolidColorBrush((Color)Application.Current.FindResource("DarkMainColor"));
                case SavingPotential.Highest:
                    return new SolidColorBrush((Color)Application.Current.FindResource("Gray2"));
                default:
                    return new SolidColorBrush((Color)Application.Current.FindResource("Gray2"));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
