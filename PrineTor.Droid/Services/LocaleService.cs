using System;
using System.Globalization;
using System.Threading;

namespace PrineTor.Droid.Services
{
    /// <summary>The device's language: $PRINETOR_LOCALE, Spanish (es-ES) by default.</summary>
    public class LocaleService : ILocale
    {
        public string GetCurrent()
        {
            var locale = Environment.GetEnvironmentVariable("PRINETOR_LOCALE");
            return string.IsNullOrEmpty(locale) ? "es-ES" : locale;
        }

        public void SetLocale()
        {
            var culture = new CultureInfo(GetCurrent());
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        public string obtenerIdioma()
        {
            return new CultureInfo(GetCurrent()).TwoLetterISOLanguageName;
        }

        public string obtenerPais()
        {
            return new RegionInfo(CultureInfo.CreateSpecificCulture(GetCurrent()).Name).TwoLetterISORegionName;
        }
    }
}
