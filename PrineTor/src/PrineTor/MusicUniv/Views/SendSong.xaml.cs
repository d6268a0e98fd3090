/*
 * Shows the queue of songs waiting to be sent and lets the user cancel pending ones. Building the
 * page, or calling OnLoad, sets the peer name from the device's name, model and maker, binds the
 * shared send list and starts the peer announcement. Selecting a pending entry asks for
 * confirmation and then removes it from that shared list.
 */
using System;
using System.Collections.Generic;
using PrineTor.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.MusicUniv.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendSong : ContentPage
    {

        public SendSong()
        {
            InitializeComponent();
            load();
        }

        void load()
        {
            TV_Universal.RedP2P.minombre = Xamarin.Essentials.DeviceInfo.Name + " " + Xamarin.Essentials.DeviceInfo.Model + " " + Xamarin.Essentials.DeviceInfo.Manufacturer;
            lista.ItemsSource = Services.CoreMusic.Instance.listaCancionesEnviar;
         
              TV_Universal.RedP2P.ActivarAnuncio();
           
        }
        async void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            if (lista.SelectedItem != null)
            {
                Models.SendCancion arc = lista.SelectedItem as Models.SendCancion;
                // Clearing the selection lets the same row be chosen again, and the null check
                // above makes the event this assignment raises do nothing.
                lista.SelectedItem = null;
                if (!arc.Status.Equals(AppResources.MusicPending)) { return; }
                if (AppResources.si.Equals(await Application.Current.MainPage.DisplayActionSheet(AppResources.MusicTransferCancel,
                       AppResources.no, AppResources.si)))
                {
                    try
                    {
                        // The status is checked again because it may have changed while the action
                        // sheet was open.
                        if (!arc.Status.Equals(AppResources.MusicPending)) { return; }
                        Services.CoreMusic.Instance.listaCancionesEnviar.Remove(arc);
                    }
                    catch (Exception ex)
                    { }



                }
            }
        }

        public void OnLoad()
        {
            load();
        }
        public void OnUnLoad()
        {
       
        }
    }
}
