/*
 * Shows the stored future recording timers in a list and lets the user delete one. The list
 * control is bound once to a collection that load() clears and refills from DatosBBDD.getTimers(),
 * both when the page appears and on pull-to-refresh. Tapping an item asks for confirmation,
 * deletes it with delTimer and reloads. Errors are swallowed, and the progress bar is hidden
 * afterwards.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Serialization;
using TV_Universal;

using TVOnlinePlatform.DataModel;
using PrineTor.Resx;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GestorTimers : ContentPage
    {
        /// <summary>
        /// Bound to listado once in the constructor, so reloads refill this instance instead of
        /// replacing it.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<TimerGrabacionFutura> lista;
        public GestorTimers()
        {
            InitializeComponent();
            lista = new System.Collections.ObjectModel.ObservableCollection<TimerGrabacionFutura>();
            listado.ItemsSource = lista;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            load();
        }

        private async Task load()
        {
            if (lista.Count != 0)
            {
                lista.Clear();
            }
            barra.IsVisible = true;
            try
            {
                lista.Clear();
                foreach (var item in await DatosBBDD.getTimers())
                {
                    lista.Add(item);
                }
                // An empty result hides the list and shows the msg label instead.
                if (lista.Count == 0)
                {
                    listado.IsVisible = false;
                    msg.IsVisible = true;
                }
                else
                {
                    listado.IsVisible = true;
                    msg.IsVisible = false;
                }
            }
            catch (Exception)
            {
            }
            // Runs after success or a swallowed error, ending both the progress bar and the
            // pull-to-refresh spinner.
            barra.IsVisible = false;
            listado.IsRefreshing = false;
        }
        private void listado_Refreshing(object sender, EventArgs e)
        {
            load();
        }

        private async void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                TimerGrabacionFutura item = e.SelectedItem as TimerGrabacionFutura;
                if (item == null)
                    return;
                // Clearing the selection raises ItemSelected again with null, which the check
                // above returns on.
                listado.SelectedItem = null;
                if (await Utilidades.ShowDialog(AppResources.seguroBorrarGrabacion, "TV Online Univ", AppResources.si, AppResources.no))
                {
                    barra.IsVisible = true;
                    await DatosBBDD.delTimer(item);
                    load();
                }
            }
            catch (Exception )
            {
                // On success the bar is hidden by load() instead.
                barra.IsVisible = false;
            }
        }
    }
}
