/*
 * About page that shows localized app details with the version, opens a pre-filled support email,
 * and navigates to the privacy page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Messaging;
using PrineTor.Resx;
using TVOnlinePlatform.DataModel;
using TV_Universal;

namespace PrineTor.PageXaml
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Sobre : ContentPage
	{
        public Sobre()
        {
            InitializeComponent();
            Title = AppResources.Sobre;
            mensaje.Text = AppResources.Acerca1 + " " + Estadisticas.getVersionApp() + AppResources.autor + " Daniel Ruiz";

        }

        private async void goEmail(object sender, EventArgs e)
        {
            try
            {
                // Leading blank lines leave space for the user's text above the appended version
                // and runtime platform.
                string mens ="\n\n\n MultiOS Version:" + DatosBBDD.getVersion() + " " + Device.RuntimePlatform;
                var emailMessenger = CrossMessaging.Current.EmailMessenger;
                if (emailMessenger.CanSendEmail)
                {
                    emailMessenger.SendEmail("soporte@tvapp.example", "TV Online", mens);
                }
                else
                {
                    // Returning here keeps the thanks dialog from following the failure dialog.
                    await Utilidades.ShowDialog(AppResources.FalloEmail, "");
                    return;
                }
                await Utilidades.ShowDialog(AppResources.Sobregracias, "");
            }
            catch (Exception)
            {
                // Any exception while composing or sending, including one from a dialog, ends in
                // this dialog instead.
                await Utilidades.ShowDialog(AppResources.ExplicarProblema, "");
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // The push is not awaited, so the handler returns before navigation finishes.
            Navigation.PushAsync(new Privacidad());
        }
    }
}
