/*
 * Declares device-level operations in one contract: device name and IP, ad settings, toolbar
 * switching, closing the app and music and image folder paths.
 */
using System;
using Xamarin.Forms;

namespace PrineTor.Controls
{
    public interface dataphone
    {
        string deviceName();
        string getIP();

        System.Threading.Tasks.Task<bool> stopAds();
        void desactivarToolBar();
        void activarToolBar();
        Boolean modeTVRadio();

        int tipoanuncio();
        string admobEPG();
        string admobGeneral();

        void closeApp();

        string GetMusicFolder();
        string GetImageFolder();
    }
}
