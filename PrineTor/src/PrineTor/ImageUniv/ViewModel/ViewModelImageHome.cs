/*
 * Backs the local photo list screen. Two pickers choose an origin and a sort order, and a change
 * to either one reloads Items from CoreImage. load can synchronise the database first. It then
 * maps the pickers to indexes, fetches the listing and writes a summary of the picks into Filtros.
 * Selecting a photo, or choosing the play action in OpenMenu, stores its position in CoreImage's
 * shared state and opens ViewImgVideos. OpenMenu opens the device picker instead when no remote
 * server is known. IsBusy keeps loads from overlapping.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Graph;
using Plugin.Connectivity;
using TV_Universal;
using PrineTor.Controls;
using PrineTor.ImageUniv.Services;
using PrineTor.ImageUniv.Views;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.ViewModels;
using PrineTor.PageXaml;
using PrineTor.Resx;
using Unosquare.Labs.EmbedIO.Modules;
using Xamarin.Forms;
using Xamarin.Server;

namespace PrineTor.ImageUniv.ViewModel
{
    public class ViewModelImageHome : BaseViewModel
    {
        /// <summary>
        /// InitPlay compares this with the selected photo's index and navigates only when they
        /// differ.
        /// </summary>
        int posSelected = -1;
        string origensel = "";
        string ordensel = "";
        string filtros = "";

        ObservableCollection<Models.Foto> items = new ObservableCollection<Models.Foto>();

        ObservableCollection<String> origen = new ObservableCollection<String>();
        ObservableCollection<String> orden = new ObservableCollection<String>();

        public ObservableCollection<String> ListOrigen { get { return origen; } set { origen = value; OnPropertyChanged("ListOrigen"); } }
        public ObservableCollection<String> ListOrden { get { return orden; } set { orden = value; OnPropertyChanged("ListOrden"); } }

        public ObservableCollection<Models.Foto> Items { get { return items; } set { items = value; OnPropertyChanged("Items"); } }
        bool hideFilter = false;
        Models.Foto selected;
        /// <summary>
        /// Setting a photo starts InitPlay. That method clears the selection again, and the nested
        /// set finds null and returns at once.
        /// </summary>
        public Models.Foto ItemSelected
        {
            get { return selected; }
            set
            {
                selected = value; OnPropertyChanged("ItemSelected");
                InitPlay();
            }
        }

        /// <summary>
        /// The returned task isn't awaited. While another load is running, this call returns
        /// without doing anything, and the new pick is only read by the next load.
        /// </summary>
        public string SelOrigen
        {
            get { return origensel; }
            set { origensel = value; OnPropertyChanged("SelOrigen");
                load();
            }
        }
        public string SelOrden
        {
            get { return ordensel; }
            set { ordensel = value; OnPropertyChanged("SelOrden");
                load();
            }
        }
        public string Filtros { get { return filtros; } set { filtros = value;OnPropertyChanged("Filtros"); } }

        public bool HideFilters { get { return hideFilter; } set { hideFilter = value; OnPropertyChanged("HideFilters"); } }
        bool iniciado = false;

        public ICommand Actualizar { get; }
        public ICommand FiltroShow { get; }
        public ViewModelImageHome ()
        {
            // Refresh raises CoreImage's Sincronizar flag so that the reload runs the sync step.
            Actualizar = new Command(() => { CoreImage.Instance.Sincronizar = true; _ = load(); });
            FiltroShow =new Command(() => { ChangeFilter(); });

            // The position of each entry is what load passes to getListado, so ListOrigen[0] is
            // origin 0 and ListOrden[0] is order 0.
            ListOrigen.Add(AppResources.MusicAll);
            ListOrigen.Add(AppResources.MusicSoloDispositivo);
            ListOrigen.Add(AppResources.MusicOnOneDrive);
            ListOrigen.Add(AppResources.MusicDisponibleSinConexion);
            ListOrigen.Add(AppResources.MusicDisponibleEnLinea);


            ListOrden.Add(AppResources.MusicOrdenDeAdiccion);
            ListOrden.Add(AppResources.ImageOrdenNombre);
            ListOrden.Add(AppResources.ImageOrdenFechaCreacion);
            ListOrden.Add(AppResources.ImageOrdenFechaCreacionDesc);


        }

        internal void ChangeFilter()
        {
            HideFilters = !HideFilters;
        }

        internal async Task load()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // When sync is requested, local photos are gathered and synced into the database.
                // If syncBBDD reports a change, fotosBuscador is emptied after a one-second pause.
                // Any sync error is swallowed, and the listing below still runs.
                if (CoreImage.Instance.Sincronizar)
                {
                    IsBusy = true;
                    try
                    {
                        var listaLocal = await CoreImage.Instance.getFotos();
                        var update = await CoreImage.Instance.syncBBDD(listaLocal);
                        if (update)
                        {
                            await Task.Delay(1000);
                            CoreImage.Instance.fotosBuscador.Clear();
                        }
                    }
                    catch (Exception e)
                    {

                    }


                }

               
                // A pick that isn't in its list, such as the initial empty string, gives -1, and
                // getListado then gets index 0. Example: with the third origin picked and no
                // order, getListado(2, 0) is called.
                var preSelOrigen =  this.ListOrigen.IndexOf(SelOrigen);
                var preSelOrden = this.ListOrden.IndexOf(SelOrden);
                ObservableCollection<Models.Foto> listado;
                if (iniciado)
                {
                    listado = await CoreImage.Instance.getListado(preSelOrigen == -1 ? 0 : preSelOrigen, preSelOrden == -1 ? 0 : preSelOrden);
                    Items = listado;
                }
                else
                {
                    iniciado = true;

                    listado = await CoreImage.Instance.getListado(preSelOrigen == -1 ?0:preSelOrigen, preSelOrden == -1 ? 0 : preSelOrden);
                    Items= listado;

                }
               

                // The label uses the same fallback: that example shows the third origin's text,
                // then ", " and AppResources.MusicAll.
                Filtros = (preSelOrigen == -1 ?AppResources.MusicAll: SelOrigen) + ", " + (preSelOrden == -1 ? AppResources.MusicAll: SelOrden);
                
            }
            catch (Exception e)
            {

            }
            // Also reached after the catch, so a failed load still frees the busy flag for the
            // next one.
            IsBusy = false;



        }

        /// <summary>
        /// The action sheet offers only the play action. The reply is compared with that text, so
        /// Cancel or dismissing the sheet does nothing.
        /// </summary>
        internal async void OpenMenu(Models.Foto tmp)
        {
            CoreImage.Instance.sendFoto = true;
            List<string> acciones = new List<string>();
            
            if (!tmp.isLocal && (!tmp.Origen.Equals("Local")))
            {

                        
            }

            acciones.Add(AppResources.reproduciren);

            var deviceaction = acciones.ToArray();
            var r = await App.Current.MainPage.DisplayActionSheet(AppResources.MusicOptions, AppResources.Cancelar, null, deviceaction);

            if (AppResources.reproduciren.Equals(r))
            {
                try
                {
                    #region reproducir imagen
                    if (tmp == null) return;
                    await Utilidades.getLastDevice();
                    CoreImage.Instance.sendFoto = true;
                    // With a known server, the photo's index in fotosBuscador becomes the viewer
                    // position (-1 if it is absent). Otherwise the photo is kept in
                    // RedP2P.fotoSendShare while the user picks a device.
                    if (RedP2P.servidor != null)
                    {
                        int index = CoreImage.Instance.fotosBuscador.IndexOf(tmp);
                        CoreImage.Instance.position = index;
                        CoreImage.Instance.origenPosition = "list";
                        App.mainNav.PushAsync(new ViewImgVideos());

                    }
                    else
                    {
                        RedP2P.fotoSendShare = tmp;
                        App.mainNav.PushAsync(new AllDevicesRemotes());
                    }
                    #endregion
                }
                catch (Exception e) { }

            }
            
        }

        /// <summary>
        /// Opens the viewer at the photo's index in fotosBuscador with origin "list". Unlike
        /// OpenMenu, it sets sendFoto to false.
        /// </summary>
        internal void InitPlay()
        {
            if (selected == null) return;
            try
            {
                var olditem = selected;
                var actualItem = CoreImage.Instance.fotosBuscador.IndexOf(olditem);
                if (this.posSelected != actualItem)
                {
                    ItemSelected = null;
                    CoreImage.Instance.position = actualItem;
                    CoreImage.Instance.origenPosition = "list";
                    CoreImage.Instance.sendFoto=false;
                    App.mainNav.PushAsync(new ViewImgVideos());
                }

            }
            catch (Exception e) { }
        }





    }
}
