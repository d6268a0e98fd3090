/*
 * Shows the country list from the database in a list view, with a spinner while it loads. Save
 * writes the whole collection back, refreshes shared data, tells the hub page to reload, then
 * returns. Cancel returns without writing.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.DataModel;
using Xamarin.Forms;
using TVOnlinePlatform.DataModel;
using TV_Universal;
using TV_Universal.Data;
using System.Linq;

namespace PrineTor.PageXaml
{
    public partial class GestionInternacionales : ContentPage
    {
        /// <summary>
        /// The list view's ItemsSource is this collection, so goSave writes back the objects in it
        /// as they stand.
        /// </summary>
        ObservableCollection<Paises> listadoini = new ObservableCollection<Paises>();
        public GestionInternacionales()
        {
			InitializeComponent();
            Title = Resx.AppResources.GestorPaises;
            cargar();
        }
        /// <summary>
        /// Started from the constructor without awaiting, so the page appears before the data
        /// arrives.
        /// </summary>
        private async void cargar()
        {
            barra.IsRunning = true;
            barra.IsVisible = true;
            var lista = await DatosBBDD.getPaises();
            foreach (Paises i in lista)
            {
                listadoini.Add(i);
            }
            listado.ItemsSource = listadoini;
            barra.IsRunning = false;
            barra.IsVisible = false;

        }
        private async void goSave(object sender, EventArgs e)
        {
            barra.IsRunning = true;
            barra.IsVisible = true;
            Utilidades.ShowDialog(Resx.AppResources.DialogoAvisoPrimerInicio, Resx.AppResources.Sincronizacion);
            // Awaited in turn, so the refresh only starts after the write completes, and the hub
            // is flagged before its view updates.
            await DatosBBDD.updatePaises(listadoini.ToList());
            await SampleDataSource.Actualizar2();
            HubPage.loadTax = true;
            HubPage.actualizarVista();
            await Navigation.PopAsync();
        }
        private void goCancel(object sender, EventArgs e)
        {
            // Not awaited, and nothing is written back.
            Navigation.PopAsync();
        }
    }
}
