/*
 * Acts as a startup gate. On appearing, it shows the caja panel for a consent choice when
 * Estadisticas.leerPrivacidad returns false, and otherwise goes straight to goload. bt1 and bt2
 * store the choice on personalized ads, record it with updatePrivacidad(true), then call goload as
 * well. goload pushes Home on App.mainNav and then removes this page from the stack.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TVOnlinePlatform.DataModel;


namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Loading : ContentPage
    {
        public Loading()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (TV_Universal.Estadisticas.leerPrivacidad() == false) caja.IsVisible = true;
            else goload();
        }

        async void goload()
        {
            DatosBBDD.iniciacionGrabacion();
            Home home = new Home();
            await App.mainNav.Navigation.PushAsync(home);
            bool ask = false;
            // If RemovePage throws, the loop waits 300 ms and retries. It ends once a removal
            // succeeds or this page is no longer in the navigation stack.
            while (ask == false && App.mainNav.Navigation.NavigationStack.Contains(this)) try { App.mainNav.Navigation.RemovePage(this); ask = true; } catch (Exception) { await Task.Delay(300); }
        }


        private void bt1(object sender, EventArgs e)
        {
            Helpers.Settings.AdsPersonalizados = true;
            TV_Universal.Estadisticas.updatePrivacidad(true);
            // The ads plugin is set from the saved setting, so both hold the same value.
            MarcTron.Plugin.CrossMTAdmob.Current.UserPersonalizedAds = Helpers.Settings.AdsPersonalizados;
            goload();
        }

        private void bt2(object sender, EventArgs e)
        {
            Helpers.Settings.AdsPersonalizados = false;
            TV_Universal.Estadisticas.updatePrivacidad(true);
            MarcTron.Plugin.CrossMTAdmob.Current.UserPersonalizedAds = Helpers.Settings.AdsPersonalizados;
            goload();
        }
        private void bt3(object sender, EventArgs e)
        {
            // On any platform other than Android, this button does nothing.
            if (Device.RuntimePlatform == "Android")
            {
                var phoner = DependencyService.Get<PrineTor.Controls.dataphone>();
                phoner.closeApp();
            }
        }

        private void btgo(object sender, EventArgs e)
        {
            // The call is not awaited, and this page stays under Privacidad in the stack.
            App.mainNav.Navigation.PushAsync(new Privacidad());
        }
    }
}
