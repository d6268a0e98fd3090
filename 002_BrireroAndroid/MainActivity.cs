using PrineTor.Controls;
using PrineTor.Droid.Services;
using Xamarin.Forms;

namespace PrineTor.Droid
{
    /// <summary>
    /// What the Android head's MainActivity did: Forms.Init() and the platform services.
    /// </summary>
    public static class MainActivity
    {
        public static void OnCreate()
        {
            Forms.Init();
            DependencyService.Register<ISQLite, SQLiteService>();
            DependencyService.Register<IFile, FileService>();
            DependencyService.Register<ILocale, LocaleService>();
            DependencyService.Register<dataphone, DataPhone>();
            DependencyService.Register<IEntryPopupLoader, EntryPopupLoader>();
        }
    }
}
