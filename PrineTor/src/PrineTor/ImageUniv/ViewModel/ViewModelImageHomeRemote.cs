/*
 * Backs the screen that lists photos offered by a remote peer. load makes sure a peer is known
 * through Utilidades.getLastDevice and RedP2P.servidor. It then fetches the peer's photo list
 * through ClientServer and adds it to Items, sorted in memory by the picked order. load fetches
 * only while Items is empty, so the refresh command and the order picker clear Items before
 * calling it. Selecting a photo hands a copy of Items to CoreImage and opens ViewImgVideos at that
 * position.
 */
using Microsoft.Graph;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Server;
using TV_Universal;
using PrineTor.ImageUniv.Views;
using PrineTor.ImageUniv.Services;
using PrineTor.MusicUniv.ViewModels;
using PrineTor.PageXaml;
using PrineTor.Resx;
using PrineTor.MusicUniv.Models;

namespace PrineTor.ImageUniv.ViewModel
{
    public class ViewModelImageHomeRemote : BaseViewModel
    {
        string origensel = "";
        string ordensel = "";
        string filtros = "";

        ObservableCollection<Models.Foto> items = new ObservableCollection<Models.Foto>();

        ObservableCollection<String> orden = new ObservableCollection<String>();

        public ObservableCollection<String> ListOrden { get { return orden; } set { orden = value; OnPropertyChanged("ListOrden"); } }

        public ObservableCollection<Models.Foto> Items { get { return items; } set { items = value; OnPropertyChanged("Items"); } }
        bool hideFilter = false;
        Models.Foto selected;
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
        /// Clearing Items is what lets load fetch again; with a non-empty list, load would skip the
        /// request.
        /// </summary>
        public string SelOrden
        {
            get { return ordensel; }
            set
            {
                ordensel = value; OnPropertyChanged("SelOrden");
                Items.Clear();
                load();
            }
        }
        public string Filtros { get { return filtros; } set { filtros = value; OnPropertyChanged("Filtros"); } }

        public bool HideFilters { get { return hideFilter; } set { hideFilter = value; OnPropertyChanged("HideFilters"); } }
        /// <summary>
        /// Chooses the navigation when no list can be shown: the first time the device picker is
        /// pushed, and afterwards the current page is popped.
        /// </summary>
        bool iniciado = false;

        public ICommand Actualizar { get; }
        public ICommand FiltroShow { get; }
        /// <summary>
        /// Filled from the first non-null fetch and not replaced while it holds any item.
        /// </summary>
        List<Models.Foto> original = new List<Models.Foto>();
        public ViewModelImageHomeRemote()
        {
            Actualizar = new Command(() => { Items.Clear(); _ = load(); });
            FiltroShow = new Command(() => { ChangeFilter(); });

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
                await Utilidades.getLastDevice();
                // The return inside the try skips the busy reset at the end of the method, so the
                // flag is cleared here before leaving.
                if (RedP2P.servidor == null)
                {
                    if (iniciado)
                        App.mainNav.PopAsync();
                    else
                        App.mainNav.PushAsync(new AllDevicesRemotes());
                    iniciado = true;
                    IsBusy = false;
                    return;
                }
                if (Items.Count == 0)
                {
                    if (original.Count == 0)
                    {
                        var respuesta = await ClientServer.Instance.GetRemoteFotoList(RedP2P.servidor.direccion);
                        if (respuesta != null)
                        {
                            original = respuesta;
                        }
                    }

                    // Order indexes map to sorts: 1 by file name, 2 by DateTaken ascending, 3 by
                    // DateTaken descending, and 0 keeps the server order. With -1 (nothing picked)
                    // the list is added unsorted. Example: picking the fourth entry gives index 3,
                    // so the newest photos come first.
                    var preSelOrden = this.ListOrden.IndexOf(SelOrden);
                    var lista =  await ClientServer.Instance.GetRemoteFotoList(RedP2P.servidor.direccion);
                    if (lista != null)
                    {
                        // The label shows the picked order, or AppResources.MusicAll when none is
                        // picked.
                        Filtros =  (preSelOrden == -1 ? AppResources.MusicAll : SelOrden);
                        if (Items.Count != 0)
                        {
                            Items.Clear();
                        }

                        if (preSelOrden!=-1) //si no hay seleccion no ordenamos
                        {
                            List<Models.Foto> items;
                            if (preSelOrden == 1)
                            {
                                items = lista.OrderBy(x => x.NombreArchivo).ToList();
                            }
                            else if (preSelOrden == 2)
                            {
                                items = lista.OrderBy(x => x.DateTaken).ToList();
                            }
                            else if (preSelOrden == 3)
                            {
                                items = lista.OrderByDescending(x => x.DateTaken).ToList();
                            }
                            else
                            {
                                items = lista;
                            }
                            foreach (var item in items)
                            {
                                Items.Add(item);
                            }
                        }
                        else
                        {
                            foreach (var item in lista)
                            {
                                Items.Add(item);
                            }
                        }
                    }
                    else
                    {
                        // A null list from the peer is handled like a missing peer.
                        if (iniciado)
                            App.mainNav.PopAsync();
                        else
                            App.mainNav.PushAsync(new AllDevicesRemotes());
                        iniciado = true;

                    }
                    
                    
                }

            }
            catch (Exception e)
            {

            }
            IsBusy = false;



        }

        /// <summary>
        /// Only a photo still present in Items opens the viewer. ToList hands CoreImage a new list,
        /// so later clears of Items leave the viewed list unchanged. The origin "viewremote" and
        /// the index tell the viewer which list and position to use.
        /// </summary>
        internal void InitPlay()
        {
            if (selected == null) return;
            try
            {
                var olditem = selected;
                var actualItem = Items.IndexOf(olditem);
                if (-1 != actualItem)
                {
                    ItemSelected = null;

                    CoreImage.Instance.fotosRemote = Items.ToList();
                    CoreImage.Instance.position = actualItem;
                    CoreImage.Instance.origenPosition = "viewremote";
                    CoreImage.Instance.sendFoto = false;
                    App.mainNav.PushAsync(new ViewImgVideos());
                }
            }
            catch (Exception e) { }
        }

    }
}
