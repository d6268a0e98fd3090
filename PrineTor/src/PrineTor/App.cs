using System;
using Microsoft.Identity.Client;
using PrineTor.PageXaml;
using Xamarin.Forms;

namespace PrineTor
{
    public class App : Application
    {
        /// <summary>Navegacion principal de la app</summary>
        public static NavigationPage mainNav;
        /// <summary>Seccion de TV (la crea Home)</summary>
        public static FlyoutPage main;
        /// <summary>Se lanza al volver a la app, cuando hay que recargar la parrilla de canales</summary>
        public static event EventHandler stateon;
        /// <summary>Cliente MSAL de la cuenta Microsoft (lo crea el arranque)</summary>
        public static IPublicClientApplication PCA;
        public static App Instance;

        public App()
        {
            Instance = this;
            MainPage = mainNav = new NavigationPage(new Loading());
        }

        protected override void OnResume()
        {
            stateon?.Invoke(this, EventArgs.Empty);
        }
    }
}
