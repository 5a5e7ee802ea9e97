/*
 * Turns a sort-direction value into a rotation angle for a one-way binding: text containing "ASC"
 * (case-sensitive) gives 180 degrees, and anything else, "asc" included, gives 0.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace FileFusion.ViewModel.Converter
{
    public class SortAngleConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.ToString().Contains("ASC"))
            {
                return 180d;
            }
            return 0d;
        }



        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
