/*
 * Lists stored known devices and deletes one when the user taps it and confirms; after each
 * deletion the list is read again from the database.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispositivosConocidos : ContentPage
    {
        List<DipositivosConocidosdb> lista;

        public DispositivosConocidos()
        {
            InitializeComponent();
            Title = Resx.AppResources.deviceconocido;
            // Not awaited, so the page shows before the items arrive.
            load();
        }

        private async Task load()
        {
            lista = await TVOnlinePlatform.DataModel.DatosBBDD.getListaDispositivos();
            listado.ItemsSource = lista;
        }

        async void listado_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as DipositivosConocidosdb;
            // Clearing the selection lets the same row be tapped again.
            listado.SelectedItem = null;
            if (item == null)
                return;
            if (await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.seguroEliminarDispositivo, "", Resx.AppResources.OK, Resx.AppResources.Cancelar))
            {
                await TVOnlinePlatform.DataModel.DatosBBDD.delDispositivo(item);
                // Rereads the database instead of removing the row locally.
                await load();
            }

        }
    }
}
