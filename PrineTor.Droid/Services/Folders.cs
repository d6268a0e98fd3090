using System.IO;

namespace PrineTor.Droid.Services
{
    /// <summary>
    /// The app's data folder: $PRINETOR_HOME, else ~/.prinetor; files, music and pictures below it.
    /// </summary>
    public static class Folders
    {
        public static string Home => Directory.GetParent(Files).FullName;

        public static string Files => Xamarin.Essentials.FileSystem.AppDataDirectory;

        public static string Sub(string name)
        {
            var path = Path.Combine(Home, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
