/*
 * Settings page with two switches, one for the statistics privacy flag held by
 * TV_Universal.Estadisticas and one for personalized ads, saving each change as it is toggled.
 * Toggle handlers are attached only while the page is on screen.
 */
using System;
using PrineTor.Helpers;
using PrineTor.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Privacidad : ContentPage
    {
        public Privacidad()
        {
            InitializeComponent();
            Title = AppResources.Privacidad;

            // The switches are loaded before any Toggled handler is attached, so setting them here
            // writes nothing back.
            bt2.IsToggled = TV_Universal.Estadisticas.leerPrivacidad();
            bt3.IsToggled = Settings.AdsPersonalizados;

            Appearing += Privacidad_Appearing;
            Disappearing += Privacidad_Disappearing;
        }

        private void Privacidad_Appearing(object sender, EventArgs e)
        {
            bt2.Toggled += Bt2_Toggled;
            bt3.Toggled += Bt3_Toggled;
        }

        private void Bt3_Toggled(object sender, ToggledEventArgs e)
        {
            Settings.AdsPersonalizados = bt3.IsToggled;
        }

        private void Bt2_Toggled(object sender, ToggledEventArgs e)
        {
            TV_Universal.Estadisticas.updatePrivacidad(bt2.IsToggled);
        }

        async void Privacidad_Disappearing(object sender, EventArgs e)
        {
            // Detaching here keeps reappearances from adding duplicate handlers that would save
            // each toggle twice.
            bt2.Toggled -= Bt2_Toggled;
            bt3.Toggled -= Bt3_Toggled;
        }

        void atras(object sender, EventArgs e)
        {
            // Returns to the page below this one on the navigation stack.
            Navigation.PopAsync();
        }

        void Tap1(object sender, System.EventArgs e)
        {
            // The platform opens the privacy policy page; this handler does not wait for the
            // result.
            Launcher.TryOpenAsync(new Uri("https://policies.google.com/privacy?hl=es"));
        }
    }
}
