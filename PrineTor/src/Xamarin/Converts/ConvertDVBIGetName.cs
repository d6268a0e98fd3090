/*
 * Picks the display text from a list of service names whose language matches the current locale,
 * falling back to the first name, or to an empty string when the value is not such a list or the
 * list is empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TV_Universal.DataModel.DVBI;
using Xamarin.Forms;

namespace Xamarin.Converts
{
    public class ConvertDVBIGetName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the language part is compared, case-insensitively: a locale of "es-ES" gives
            // "es", matching a Lang of "ES".
            var ln = PrineTor.L10n.Locale().Split('-')[0].ToLower();
            if (value is List<ServiceListName> data)
            {
                var result = data.Where(x => x.Lang != null ? x.Lang.ToLower().Equals(ln) : false );
                
                if (result.Count() > 0)
                {
                    return result.First().Text;
                }
                else if (data.Count() > 0)
                {
                    return data[0].Text;
                }
                else
                    return "";
            }
            else
                return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

   
}
