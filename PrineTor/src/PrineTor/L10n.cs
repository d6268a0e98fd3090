using System;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
               
                return null;
            }
           
            return L10n.Localize(Text,Text);

        }
    }

    //USAGE on XAML
    /* <Label Text="{i18n:Translate TranslateThis}" /> */



    /// <summary>
    /// Translation class used to determine the language to use.
    /// </summary>
    public class L10n
    {
        static ResourceManager resourceManager;
        static string netLanguage = null;

        /// <summary>
        /// Initialize the locale with the proper culture
        /// </summary>
        public static void SetLocale()
        {
            DependencyService.Get<ILocale>().SetLocale();
        }

        public static string Locale()
        {
            return DependencyService.Get<ILocale>().GetCurrent();
        }
        /// <summary>
        /// Get the translated string
        /// </summary>
        /// <param name="key">The string to get translated</param>
        public static string Localize(string key,string comment)
        {
            try
            {
                if (resourceManager == null || netLanguage == null)
                {
                    netLanguage = Locale();

                    resourceManager = new ResourceManager("PrineTor.Resx.AppResources", typeof(L10n).GetTypeInfo().Assembly);
                }
                return resourceManager.GetString(key, new CultureInfo(netLanguage));

            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Get the two-letter ISO language name
        /// </summary>
        public static string obtenerIdioma()
        {

            return DependencyService.Get<ILocale>().obtenerIdioma();

        }
        public static string obtenerPais()
        {
            return DependencyService.Get<ILocale>().obtenerPais();

           
        }

    }
}
