using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PrineTor.ImageUniv.Services;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Services;
using PrineTor.MusicUniv.ViewModels;
using PrineTor.Resx;
using TV_Universal;
using Xamarin.DataModel;

namespace PrineTor.ImageUniv.ViewModel
{
    public class ViewModelConfiguracionImage : BaseViewModel
    {
        public ObservableCollection<Carpetas> Rutas = new ObservableCollection<Carpetas>();
        public ObservableCollection<CarpetasOneDrive> RutasOneDrive = new ObservableCollection<CarpetasOneDrive>();
        string rutaOneDrive = "";

        public ViewModelConfiguracionImage()
        {
        }

        //las opciones de reproduccion son las de CoreMusic, que tambien lee el listado de fotos (Duplicados)
        public bool StateWiFi
        {
            get { return CoreMusic.Instance.SoloWifi; }
            set { CoreMusic.Instance.SoloWifi = value; OnPropertyChanged("StateWiFi"); }
        }

        public bool Duplicados
        {
            get { return CoreMusic.Instance.Duplicados; }
            set
            {
                CoreMusic.Instance.Duplicados = value;
                //el listado se vuelve a montar con el nuevo criterio
                CoreImage.Instance.fotosBuscador.Clear();
                OnPropertyChanged("Duplicados");
            }
        }

        public bool Aleatorios
        {
            get { return CoreMusic.Instance.Aleatorio; }
            set { CoreMusic.Instance.Aleatorio = value; OnPropertyChanged("Aleatorios"); }
        }

        public bool Repetir
        {
            get { return CoreMusic.Instance.Repetir; }
            set { CoreMusic.Instance.Repetir = value; OnPropertyChanged("Repetir"); }
        }

        public bool StateOneDrive
        {
            get { return CoreImage.Instance.ConectarOneDrive; }
            set
            {
                CoreImage.Instance.ConectarOneDrive = value;
                CoreImage.Instance.Sincronizar = true;
                OnPropertyChanged("StateOneDrive");
                _ = load();
            }
        }

        public string RutaOneDrive
        {
            get { return rutaOneDrive; }
            set { rutaOneDrive = value; OnPropertyChanged("RutaOneDrive"); }
        }

        internal async Task load()
        {
            try
            {
                var lista = await BBDDImage.Instance.getListarCarpetas();
                Rutas.Clear();
                foreach (Carpetas item in lista)
                {
                    Rutas.Add(item);
                }
                var listaOneDrive = await BBDDImage.Instance.getListarOneDrive();
                RutasOneDrive.Clear();
                foreach (CarpetasOneDrive item in listaOneDrive)
                {
                    RutasOneDrive.Add(item);
                }
                //solo con OneDrive activado, para no pedir la cuenta
                if (StateOneDrive)
                {
                    RutaOneDrive = await NubeOneDrive.Instance.getFolderImageDefault();
                }
            }
            catch (Exception e)
            {

            }
        }

        internal async Task BorrarCarpeta(Carpetas ruta)
        {
            if (await Utilidades.ShowDialog(AppResources.MusicSeguroEliminarCarpeta, ruta.Ruta, AppResources.OK, AppResources.Cancelar))
            {
                await BBDDImage.Instance.RemoveCarpetas(ruta);
                Rutas.Remove(ruta);
                CoreImage.Instance.Sincronizar = true;
            }
        }

        internal async Task BorrarCarpetaOneDrive(CarpetasOneDrive ruta)
        {
            if (await Utilidades.ShowDialog(AppResources.MusicSeguroEliminarCarpeta, ruta.Ruta, AppResources.OK, AppResources.Cancelar))
            {
                await BBDDImage.Instance.RemoveOneDrive(ruta);
                RutasOneDrive.Remove(ruta);
                CoreImage.Instance.Sincronizar = true;
            }
        }
    }
}
