/*
 * Shows the user's favourite channels, lets one be unmarked from a context menu, and opens a
 * channel's page when tapped. The constructor loads the favourites once into an observable
 * collection bound to the list view. Unmarking updates both the in-memory item and the stored
 * record, then removes the item from that collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TVOnlinePlatform.DataModel;
using TV_Universal.Data;
using PrineTor.Resx;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Favoritos : ContentPage
    {
        /// <summary>
        /// Because this is the list's ItemsSource, removing an item here updates the view without a
        /// reload.
        /// </summary>
        ObservableCollection<DatosCanal> lista;

        public Favoritos()
        {
            InitializeComponent();
            this.Title = AppResources.Favoritos;
            Load();
        }

        void Load()
        {
            lista = new ObservableCollection<DatosCanal>(SampleDataSource.getFavoritos());
            listado.ItemsSource = lista;
        }

        async void MenuItem_Clicked(object sender, EventArgs e) 
        {
            try
            {
                DatosCanal item = (sender as MenuItem)?.CommandParameter as DatosCanal;

                item.Favorito = false;
                var canPrivado = await DatosBBDD.getCanListas(item.UniqueId);
                canPrivado.Favorito = false;

                await DatosBBDD.ActualizarCanalPrivado(canPrivado);

                // This runs only after both awaits complete; if anything above throws, the empty
                // catch leaves the row in the list.
                lista.Remove(item);
            }
            catch(Exception)
            {
            }
        }

        void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            // Clearing the selection below raises this event again with null, which the check
            // above ignores, and lets the same channel be tapped again.
            DatosCanal item = (DatosCanal)e.SelectedItem;
            
            ((ListView)sender).SelectedItem = null;
            Navigation.PushAsync(new ItemPage(item.UniqueId, null, null));
        }

    }
}
