/*
 * Turns a long epoch value into a local date-time string; converting back is unsupported.
 */
using System;
using Xamarin.Forms;

namespace PrineTor.ImageUniv.Converters
{
    public class fechaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if the value is null or not a boxed long.
            long fecha = (long)value;

            if (fecha == 0)
                return "0:00";

            var dto = TV_Universal.Utilidades.ToDateTimeOffsetFromEpoch(fecha);
            // "G" uses the current thread culture, not the culture argument.
            return dto.LocalDateTime.ToString("G");

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
