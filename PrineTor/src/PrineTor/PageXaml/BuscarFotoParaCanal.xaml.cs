/*
 * Lists photo files read from the data store and lets the user pick one as a channel's image. The
 * constructor keeps the channel id and starts loading, and each file gets an icon path from the
 * platform file service. Picking a row saves its file name on that channel, reloads shared data,
 * refreshes the hub view and goes back.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuscarFotoParaCanal : ContentPage
    {
        internal ObservableCollection<LogoPaqueteB> Items { get; set; }
        /// <summary>
        /// Kept as text and turned into a number only on selection. A non-numeric value throws
        /// there, lands in the empty catch, and the page stays open.
        /// </summary>
        private string id;

        public BuscarFotoParaCanal(string id)
        {
            InitializeComponent();
            this.Title = PrineTor.Resx.AppResources.GestorFotos;
            this.id = id;
            load();
        }

        async void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = (LogoPaqueteB)e.SelectedItem;
            if (item == null)
                return; //ItemSelected is called on deselection, which results in SelectedItem being set to null
            // Clearing the selection lets the same row be picked again. The null event this raises
            // returns early above.
            listado.SelectedItem = null;
            try
            {
                var canl = await DatosBBDD.getCanListas(Convert.ToInt32(id));
                canl.Imagen = item.NameFile;
                await DatosBBDD.ActualizarCanalPrivado(canl);
                // Runs after the save so the reloaded data and the hub view show the new image.
                await TV_Universal.Data.SampleDataSource.Actualizar2();
                HubPage.actualizarVista();
                _ = Navigation.PopAsync();
            }
            catch (Exception)
            { }
        } //Fin ItemSelect

        private async void load()
        {
            barra.IsRunning = true;
            barra.IsVisible = true;
            // Built and bound once. Later calls clear and refill the same collection, so the list
            // stays bound.
            if (Items == null)
            {
                Items = new ObservableCollection<LogoPaqueteB>();
                listado.ItemsSource = Items;
            }

            if (Items.Count != 0)
                Items.Clear();
            var PrvPaq = await DatosBBDD.ReadFotosFromPack();
            foreach (var item in PrvPaq)
            {
                var imgLogo = DependencyService.Get<IFile>().rutaIconPrivado(item.NameFile);
                var o = new LogoPaqueteB()
                {
                    IDPaquete = item.IDPaquete,
                    NameFile = item.NameFile,
                    isLocal = item.isLocal,
                    isOnedrive = item.isOnedrive,
                    Logo = imgLogo
                };
                Items.Add(o);
            }

            // No photos hides the list and shows the message instead.
            if (Items.Count() == 0)
            {
                listado.IsVisible = false;
                msg.IsVisible = true;
            }
            else
            {
                listado.IsVisible = true;
                msg.IsVisible = false;
            }

            barra.IsRunning = false;
            barra.IsVisible = false;
        }


    }//fin Class
}
