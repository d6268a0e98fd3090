/*
 * Shows a problem-report form and sends the typed text by the device's email messenger. The
 * subject picker offers nine subjects when public-list access is on and three otherwise. On a
 * successful send it thanks the user and closes the page. Without email support it shows a failure
 * notice and keeps the page open. Empty text, or any exception, brings up a prompt to explain the
 * problem.
 */
using System;
using System.Collections.Generic;
using PrineTor.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using PrineTor.Helpers;
using TVOnlinePlatform.DataModel;
using Plugin.Messaging;
using TV_Universal;

namespace PrineTor.PageXaml
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Contacto : ContentPage
	{
		public Contacto()
		{
			InitializeComponent();
			Title = AppResources.reportarerror;

			List<string> temas = new List<string>();
			if (Settings.accesoListaPublica)
			{
				temas.Add(AppResources.Asunto1);
				temas.Add(AppResources.Asunto2);
				temas.Add(AppResources.Asunto3);
				temas.Add(AppResources.Asunto4);
				temas.Add(AppResources.Asunto5);
				temas.Add(AppResources.Asunto6);
				temas.Add(AppResources.Asunto7);
				temas.Add(AppResources.Asunto8);
				temas.Add(AppResources.Asunto9);
			}
			else
			{
				temas.Add(AppResources.Asunto5);
				temas.Add(AppResources.Asunto7);
				temas.Add(AppResources.Asunto8);
			}
			asunto.ItemsSource = temas;
			// Preselecting index 0 keeps the Items[SelectedIndex] lookup in goSend in range, since
			// both lists have entries.
			asunto.SelectedIndex = 0;
		}

		private async void goSend(object sender, EventArgs e)
		{
			// Only the empty string is caught here; a null Text throws at ToString below, and the
			// catch shows the same prompt.
			if (cuerpo.Text != "")
			{
				try
				{
					string subject = asunto.Items[asunto.SelectedIndex];
					string body = cuerpo.Text.ToString() + "\n\n\n MultiOS Version:" + DatosBBDD.getVersion() + " " + Device.RuntimePlatform;
					var email = CrossMessaging.Current.EmailMessenger;
					if (email.CanSendEmail)
						email.SendEmail("support@tvapp.example", subject, body);
					else
					{
						await Utilidades.ShowDialog(AppResources.FalloEmail, "");
						// Returning skips the thanks and the page pop, so the typed report stays
						// on screen.
						return;
					}
					await Utilidades.ShowDialog(AppResources.GraciasReporte, "");
					await Navigation.PopAsync();
				}
				catch (Exception)
				{
					await Utilidades.ShowDialog(AppResources.ExplicarProblema, "");
				}
			}
			else
			{
				await Utilidades.ShowDialog(AppResources.ExplicarProblema, "");
			}
		}
	}
}
