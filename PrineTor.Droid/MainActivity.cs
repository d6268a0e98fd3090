using System;
using System.Globalization;
using Microsoft.Identity.Client.Extensibility;
using PrineTor.Controls;
using PrineTor.Droid.Services;
using PrineTor.Helpers;
using Xamarin.Forms;

namespace PrineTor.Droid
{
    /// <summary>
    /// What the Android head's MainActivity did: Forms.Init(), the platform services and the Microsoft account;
    /// the server addresses come from the environment into the app's settings.
    /// </summary>
    public static class MainActivity
    {
        public static void OnCreate()
        {
            Forms.Init();
            // as on Android, the app's local application data and its documents (Personal) are its own files folder
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folders.Files);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Folders.Files);
            Environment.SetEnvironmentVariable("XDG_MUSIC_DIR", Folders.Sub("Music"));//and its music (MyMusic) the folder where songs are received (dataphone.GetMusicFolder)
            DependencyService.Register<ISQLite, SQLiteService>();
            DependencyService.Register<IFile, FileService>();
            DependencyService.Register<ILocale, LocaleService>();
            DependencyService.Register<dataphone, DataPhone>();
            DependencyService.Register<IEntryPopupLoader, EntryPopupLoader>();
            DependencyService.Register<ICustomWebUi, MicrosoftAccount>();
            DependencyService.Register<IToast, ToastService>();
            // como en Android, la cultura del proceso es la del telefono
            CultureInfo idioma = new CultureInfo(DependencyService.Get<ILocale>().GetCurrent());
            CultureInfo.DefaultThreadCurrentCulture = idioma;
            CultureInfo.DefaultThreadCurrentUICulture = idioma;
            Leer("PRINETOR_SERVER", v => Settings.ServidorApp = v);
            Leer("PRINETOR_GRAPH", v => Settings.UrlGraph = v);
            Leer("PRINETOR_LOGIN", v => Settings.UrlLogin = v);
            if (Settings.UrlLogin != null) App.PCA = MicrosoftAccount.Build();
        }

        static void Leer(string variable, Action<string> guardar)
        {
            var valor = Environment.GetEnvironmentVariable(variable);
            if (!string.IsNullOrEmpty(valor)) guardar(valor);
        }
    }
}
