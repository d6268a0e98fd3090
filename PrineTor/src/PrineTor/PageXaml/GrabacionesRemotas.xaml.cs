/*
 * Lists the recordings on the currently selected remote device and opens a chosen one for
 * playback. Appearing and pull-to-refresh both call Refrescar, which checks for a server, clears
 * the bound collection and refills it from the client's record query while a spinner shows.
 * Selecting a finished recording stores a channel entry pointing at the device's web server in the
 * shared RedP2P packet, then pushes the player page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PrineTor.Resx;
using Xamarin.DataModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Server;
using RedP2P = TV_Universal.RedP2P;
using Utilidades = TV_Universal.Utilidades;
using mensajeP2P = TV_Universal.mensajeP2P;
using AppResources = PrineTor.Resx.AppResources;


namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GrabacionesRemotas : ContentPage
    {

        ObservableCollection<ArchivosVideo> lista = new ObservableCollection<ArchivosVideo>();
        /// <summary>
        /// Set while loading so overlapping calls return early. It stays true after a load, so
        /// appearing reloads only while the list is empty; pull-to-refresh always reloads.
        /// </summary>
        bool refrescar;
        public GrabacionesRemotas()
        {
            InitializeComponent();
            listado.ItemsSource = lista;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (lista.Count == 0)
            {
                refrescar = false;
            }
            // Not awaited, so the page shows while the load runs.
            Refrescar();
        }

        private void listado_Refreshing(object sender, EventArgs e)
        {
            refrescar = false;
            Refrescar();
        }

        async Task Refrescar()
        {
            if (RedP2P.servidor == null || RedP2P.servidor.direccion == null)
            {
                Utilidades.ShowDialog(AppResources.seleccionarDispositivo, AppResources.remote);
                // Stops the pull-to-refresh spinner, because no load will follow.
                listado.IsRefreshing = false;
                return;
            }

            if (refrescar) return;
            refrescar = true;


            barra.IsVisible = true;
            barra.IsRunning = true;

            try
            {
                if (lista.Count()!=0)
                   lista.Clear();
                foreach (ArchivosVideo t in await ClientServer.Instance.getRecords(RedP2P.servidor.direccion))
                {
                    lista.Add(t);
                }
            }
            catch (Exception)
            {
                // The list was cleared before the fetch, so on failure old entries stay gone.
                Utilidades.ShowDialog(AppResources.ProblemasAccesoDispositivo, AppResources.remote);
            }

            barra.IsRunning = false;
            barra.IsVisible = false;
            listado.IsRefreshing = false;
        }

        private void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = (ArchivosVideo)e.SelectedItem;
            if (item == null) return;
            // Clearing the selection lets the same item be tapped again; the resulting null event
            // is ignored above.
            listado.SelectedItem = null;
            if (item.isLive)
            {
                Utilidades.ShowDialog(AppResources.IsRecording, "TV Online Univ");
                return;
            }
            
            RedP2P.paquete = new mensajeP2P();
            RedP2P.paquete.canal = new CanList()
            {
                Datos = "",
                Alias = item.Alias,
                Nombre = item.Alias,
                Url = "http://"+RedP2P.servidor.direccion+":"+ TV_Universal.ServerWeb.puerto.ToString()+ "/records/item/"+ item.NameFile,
                ID = 0,
                EPG = "",
                IDLista = 0,
                Imagen = "",
                Pais = "",
                Player = 0,
                Visibilidad = true
            };

            Navigation.PushAsync(new ItemPage(null, null, null));
        }
    }
}
