/*
 * Lists the remote devices returned by controlRemotoNube.getDevicesMsCuenta and lets the user pick
 * one. Each time the page appears, it shows the busy indicator, loads the list into listado2 and
 * hides the indicator again. Picking an item stores that device in static fields, points RedP2P at
 * a fixed cloud entry, handles any pending share and closes the page.
 */
using System;
using System.Collections.Generic;
using PrineTor.MusicUniv.Models;
using PrineTor.Resx;
using TV_Universal;
using Xamarin;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DispositivosMS : ContentPage
	{
		public DispositivosMS ()
		{
			InitializeComponent ();
			Title = AppResources.dispositivosTitle;
            // Appearing fires every time the page is shown, so the list is reloaded on each return
            // to it.
            Appearing += Dispositivos_Appearing;
        }
        private async void Dispositivos_Appearing(object sender, EventArgs e)
        {
            barra.IsVisible = true;
            barra.IsRunning = true;
            try
            {
                List<MSRemoto> dispositivos = await controlRemotoNube.getDevicesMsCuenta();
                listado2.ItemsSource = dispositivos;
            }
            catch(Exception ex)
            {
            }           
            barra.IsVisible = false;
            barra.IsRunning = false;
        }

        private async void Listado2_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            MSRemoto record = (MSRemoto)e.SelectedItem;
            // A cleared selection arrives as null and leaves the stored device unchanged.
            if (record == null)
                return;

            controlRemotoNube.deviceId = record.Id;
            controlRemotoNube.deviceName = record.Nombre;
            RedP2P.servidor = new mensajeAnuncio() { NombreDispositivo = "--nube--", direccion = "controlremoto" };
            Estadisticas.updateRecordarUltimoRemotoN(null);
           
            if (RedP2P.itemSendShare != null)
            {
                RedP2P.conectar(RedP2P.itemSendShare);
            }
            // Pending songs are not sent to a cloud device: the user sees the incompatibility
            // message and the pending list is discarded.
            if (RedP2P.cancionesSendShare != null)
            {
                await Utilidades.ShowDialog(AppResources.IncompatibleNube, "TV Online Univ");
                RedP2P.cancionesSendShare = null;
            }
            Navigation.PopAsync();
        }
    }
}
