using System;
using System.Threading.Tasks;
using PrineTor.Controls;
using Xamarin.Forms;

namespace PrineTor.Droid.Services
{
    public class DataPhone : dataphone
    {
        public string deviceName()
        {
            return Environment.MachineName;
        }

        /// <summary>This device's address: $PRINETOR_IP, 127.0.0.1 by default.</summary>
        public string getIP()
        {
            var ip = Environment.GetEnvironmentVariable("PRINETOR_IP");
            return string.IsNullOrEmpty(ip) ? "127.0.0.1" : ip;
        }

        public Task<bool> stopAds()
        {
            return Task.FromResult(false);
        }

        public void desactivarToolBar() { }

        public void activarToolBar() { }

        public bool modeTVRadio()
        {
            return true;
        }

        public int tipoanuncio()
        {
            return 0;
        }

        public string admobEPG()
        {
            return "ca-app-pub-0000000000000000/0000000000";
        }

        public string admobGeneral()
        {
            return "ca-app-pub-0000000000000000/0000000000";
        }

        public void closeApp()
        {
            Application.Current.Quit();
        }

        public string GetMusicFolder()
        {
            return Folders.Sub("Music");
        }

        public string GetImageFolder()
        {
            return Folders.Sub("Pictures");
        }
    }
}
