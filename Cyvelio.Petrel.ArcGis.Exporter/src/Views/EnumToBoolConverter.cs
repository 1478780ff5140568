/*
 * Maps an enum value to a checked state: Convert tests equality with the parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Cyvelio.Petrel.ArcGis.Exporter.Views
{
    internal class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.Equals(parameter);
        /// <summary>
        /// Only checking returns the parameter; unchecking returns DoNothing, which leaves the
        /// source unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value?.Equals(true) == true ? parameter : Binding.DoNothing;
    }
}
