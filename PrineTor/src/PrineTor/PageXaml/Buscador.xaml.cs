/*
 * Search page: each edit to the search box queries the channel data source and shows the matches
 * in the list, and picking a match opens that channel's item page.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Buscador : ContentPage
    {
        public Buscador()
        {
            InitializeComponent();
            Title = Resx.AppResources.Buscar;
        }
        void busqueda(object sender, TextChangedEventArgs e)
        {
            string text = e.NewTextValue;
            // Blank or whitespace-only input empties the list instead of querying.
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
            {
                listado.ItemsSource = null;
                return;
            }
            List<TV_Universal.Data.DatosCanal> busqueda = TV_Universal.Data.SampleDataSource.getBuscar(text);
            listado.ItemsSource = busqueda;
        }
        void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;
            var canal = (TV_Universal.Data.DatosCanal)e.SelectedItem;
            ((ListView)sender).SelectedItem = null;
            Navigation.PushAsync(new ItemPage(canal.UniqueId, null, null));
        }
    }
}
