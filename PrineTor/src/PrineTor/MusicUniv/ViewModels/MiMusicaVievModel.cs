using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Services;
using PrineTor.PageXaml;
using PrineTor.Resx;
using TV_Universal;
using Xamarin.Forms;

namespace PrineTor.MusicUniv.ViewModels
{
    public class MiMusicaVievModel : BaseViewModel
    {
        string origensel;
        string ordensel;
        string generosel;
        string artistasel;
        string albumsel;
        string filtros = "";
        bool hideFilter = false;
        bool cargando = false;

        ObservableCollection<Cancion> items = new ObservableCollection<Cancion>();
        ObservableCollection<String> origen = new ObservableCollection<String>();
        ObservableCollection<String> orden = new ObservableCollection<String>();

        public ObservableCollection<String> ListOrigen { get { return origen; } set { origen = value; OnPropertyChanged("ListOrigen"); } }
        public ObservableCollection<String> ListOrden { get { return orden; } set { orden = value; OnPropertyChanged("ListOrden"); } }
        //generos, artistas y albums los ajusta CoreMusic al montar el listado
        public ObservableCollection<String> ListGeneros { get { return CoreMusic.Instance.generos; } }
        public ObservableCollection<String> ListArtistas { get { return CoreMusic.Instance.artistas; } }
        public ObservableCollection<String> ListAlbums { get { return CoreMusic.Instance.albums; } }

        public ObservableCollection<Cancion> Items { get { return items; } set { items = value; OnPropertyChanged("Items"); } }

        Cancion selected;
        public Cancion ItemSelected
        {
            get { return selected; }
            set
            {
                selected = value; OnPropertyChanged("ItemSelected");
                InitPlay();
            }
        }

        public string SelOrigen { get { return origensel; } set { origensel = value; OnPropertyChanged("SelOrigen"); _ = load(); } }
        public string SelOrden { get { return ordensel; } set { ordensel = value; OnPropertyChanged("SelOrden"); _ = load(); } }
        public string SelGenero { get { return generosel; } set { generosel = value; OnPropertyChanged("SelGenero"); _ = load(); } }
        public string SelArtista { get { return artistasel; } set { artistasel = value; OnPropertyChanged("SelArtista"); _ = load(); } }
        public string SelAlbum { get { return albumsel; } set { albumsel = value; OnPropertyChanged("SelAlbum"); _ = load(); } }

        public string Filtros { get { return filtros; } set { filtros = value; OnPropertyChanged("Filtros"); } }
        public bool HideFilters { get { return hideFilter; } set { hideFilter = value; OnPropertyChanged("HideFilters"); } }

        public ICommand Actualizar { get; }
        public ICommand FiltroShow { get; }

        public MiMusicaVievModel()
        {
            Actualizar = new Command(() => { CoreMusic.Instance.Sincronizar = true; _ = load(); });
            FiltroShow = new Command(() => { HideFilters = !HideFilters; });

            //en el orden de los filtros de CoreMusic.getListado
            ListOrigen.Add(AppResources.MusicAll);
            ListOrigen.Add(AppResources.MusicSoloDispositivo);
            ListOrigen.Add(AppResources.MusicOnOneDrive);
            ListOrigen.Add(AppResources.MusicDisponibleSinConexion);
            ListOrigen.Add(AppResources.MusicDisponibleEnLinea);

            ListOrden.Add(AppResources.MusicOrdenDeAdiccion);
            ListOrden.Add(AppResources.MusicDeAaLaZ);
            ListOrden.Add(AppResources.MusicArtista);
            ListOrden.Add(AppResources.MusicAlbum);
        }

        internal async Task load()
        {
            //IsBusy no sirve de guarda: la lista lo pone a true (IsRefreshing) antes de pedir la carga
            if (cargando) return;
            cargando = true;
            IsBusy = true;
            try
            {
                if (CoreMusic.Instance.Sincronizar)
                {
                    var listaLocal = await CoreMusic.Instance.getCanciones();
                    if (await CoreMusic.Instance.syncBBDD(listaLocal))
                    {
                        //las canciones nuevas se guardan sin esperar
                        await Task.Delay(1000);
                        CoreMusic.Instance.cancionesBuscador.Clear();
                    }
                }

                var preSelOrigen = this.ListOrigen.IndexOf(SelOrigen);
                var preSelOrden = this.ListOrden.IndexOf(SelOrden);
                Items = await CoreMusic.Instance.getListado(preSelOrigen == -1 ? 0 : preSelOrigen, preSelOrden == -1 ? 0 : preSelOrden,
                    SelGenero ?? "1All", SelArtista ?? "1All", SelAlbum ?? "1All");

                Filtros = (preSelOrigen == -1 ? AppResources.MusicAll : SelOrigen) + ", " + (preSelOrden == -1 ? AppResources.MusicAll : SelOrden) + ", "
                    + (SelGenero ?? AppResources.MusicAll) + ", " + (SelArtista ?? AppResources.MusicAll) + ", " + (SelAlbum ?? AppResources.MusicAll);
            }
            catch (Exception e)
            {

            }
            IsBusy = false;
            cargando = false;
        }

        internal void InitPlay()
        {
            if (selected == null) return;
            try
            {
                CoreMusic.Instance.ajustarLista();
                CoreMusic.Instance.play(CoreMusic.Instance.canciones.IndexOf(selected), selected);
            }
            catch (Exception e) { }
        }

        internal async void OpenMenu(Cancion tmp)
        {
            if (tmp == null) return;
            List<string> acciones = new List<string>();
            bool enDispositivo = tmp.Path != null || tmp.Origen.Equals("Local");
            if (!enDispositivo)
            {
                acciones.Add(AppResources.MusicDownload);
            }
            acciones.Add(AppResources.MusicListasReproduccion);
            if (enDispositivo)
            {
                acciones.Add(AppResources.MusicTransfer);
            }

            var r = await App.Current.MainPage.DisplayActionSheet(AppResources.MusicOptions, AppResources.Cancelar, null, acciones.ToArray());
            try
            {
                if (AppResources.MusicDownload.Equals(r))
                {
                    //cola de descargas (pagina Descargas)
                    CoreMusic.Instance.listaCancionesDescargar.Add(new DescargarArchivo { Archivo = CoreMusic.Instance.GetArchivo(tmp), Can = tmp, Status = AppResources.MusicPending });
                    _ = CoreMusic.Instance.ProcesarDescargas();
                }
                else if (AppResources.MusicListasReproduccion.Equals(r))
                {
                    var listas = await BBDD.Instance.getListarListaReproduccion();
                    var nombre = await App.Current.MainPage.DisplayActionSheet(AppResources.MusicListasReproduccion, AppResources.Cancelar, null, listas.Select(x => x.NombreLista).ToArray());
                    var lista = listas.FirstOrDefault(x => x.NombreLista.Equals(nombre));
                    if (lista != null)
                    {
                        await BBDD.Instance.addListarItemListaReproduccion(lista, tmp);
                    }
                }
                else if (AppResources.MusicTransfer.Equals(r))
                {
                    //el dispositivo elegido recibe la cancion (DispositivosCloud la pone en la cola de envios)
                    RedP2P.cancionesSendShare = new List<Cancion> { tmp };
                    await App.mainNav.PushAsync(new AllDevicesRemotes());
                }
            }
            catch (Exception e) { }
        }
    }
}
