/*
 * Shows EPG listings in one of two modes chosen by the constructor string: a single channel's
 * schedule, or what is on now across channels. Loading shows a spinner and checks for internet.
 * With no connection or on a load error, it pops the page. Tapping a channel entry adds a
 * reminder. Tapping a "now" entry, when Estadisticas.diasEPG() allows it, looks up that channel's
 * URL and opens an ItemPage.
 */
using System;
using System.Collections.Generic;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TVOnlinePlatform.DataModel;
using PrineTor.Resx;
using TV_Universal;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaEPGCanal : ContentPage
    {
        public ListaEPGCanal(string datos)
        {
            InitializeComponent();
            // load is async void, so the constructor returns before the lists are filled.
            load(datos);
        }
        private void Epgcanal_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            EPGCanal epgCanal = (EPGCanal)e.Item;
            if (epgCanal == null)
            {
                // didn’t tap on an item?
                return;
            }
            // The page title is passed along, which in channel mode is the channel name.
            Utilidades.addRecordatorio(epgCanal,this.Title);
            // Clearing the selection lets the same row be tapped again.
            epgcanal.SelectedItem = null;
        }
        private async void Epgahora_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (Estadisticas.diasEPG())
            {
                // The entry comes from SelectedItem rather than e.Item.
                EPGCanal epgAhora = (EPGCanal)epgahora.SelectedItem;
                if (epgAhora == null)
                {
                    // didn’t tap on an item?
                    return;
                }
                string url = await DatosBBDD.buscarCanal(epgAhora.NombreCanal);
                epgahora.SelectedItem = null;
                await Navigation.PushAsync(new ItemPage(url, null,null));
            }
            else
            {
				await Utilidades.ShowDialog(AppResources.AccesoEPGCanal,"");
            }
            // The selection is also cleared when access is refused.
            epgahora.SelectedItem = null;
        }
        private async void load(string nombreCanal)
        {
            barra.IsVisible = true;
            barra.IsRunning = true;
            try
            {
                // Without internet the page is popped with no message.
                if (await Estadisticas.internet() == true)
                {
                    // Only an exactly empty string selects "now" mode, so null takes the channel
                    // branch.
                    if (nombreCanal != string.Empty)
                    {
                        this.Title = nombreCanal;
                        epgahora.IsVisible = false;
                        epgcanal.ItemsSource = await DatosBBDD.LeerEPGCanal(nombreCanal);
                    }
                    else
                    {
                        this.Title = AppResources.ahora;
                        // The EPG database is refreshed before the current listings are read.
                        await TVOnlinePlatform.DataModel.DatosBBDD.ActualizarBBDDEPG();
                        epgcanal.IsVisible = false;
                        epgahora.ItemsSource = await DatosBBDD.LeerEPGAhora();
                    }
                }
                else
                    await Navigation.PopAsync();
            }
            catch (Exception)
            {
				await Utilidades.ShowDialog(AppResources.ErrorDescargaEPG,"");
                await Navigation.PopAsync();
            }
            // The spinner is hidden after both the success and error paths.
            barra.IsRunning = false;
            barra.IsVisible = false;
        }
    }
}
