using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Services;
using PrineTor.Resx;
using Xamarin.DataModel;

namespace PrineTor.MusicUniv.ViewModels
{
    public class ViewModelConfiguracion : BaseViewModel
    {
        public ObservableCollection<Carpetas> Rutas = new ObservableCollection<Carpetas>();
        public ObservableCollection<CarpetasOneDrive> RutasOneDrive = new ObservableCollection<CarpetasOneDrive>();
        string rutaOneDrive = "";

        public ViewModelConfiguracion()
        {
        }

        public bool StateWiFi
        {
            get { return CoreMusic.Instance.SoloWifi; }
            set { CoreMusic.Instance.SoloWifi = value; OnPropertyChanged("StateWiFi"); }
        }

        public virtual bool Duplicados
        {
            get { return CoreMusic.Instance.Duplicados; }
            set
            {
                CoreMusic.Instance.Duplicados = value;
                //el listado se vuelve a montar con el nuevo criterio
                CoreMusic.Instance.cancionesBuscador.Clear();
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

        public virtual bool StateOneDrive
        {
            get { return CoreMusic.Instance.ConectarOneDrive; }
            set
            {
                CoreMusic.Instance.ConectarOneDrive = value;
                CoreMusic.Instance.Sincronizar = true;
                OnPropertyChanged("StateOneDrive");
                _ = loadOneDrive();
            }
        }

        public string RutaOneDrive
        {
            get { return rutaOneDrive; }
            set { rutaOneDrive = value; OnPropertyChanged("RutaOneDrive"); }
        }

        internal async Task loadRutas()
        {
            try
            {
                var lista = await BBDD.Instance.getListarCarpetas();
                Rutas.Clear();
                foreach (Carpetas item in lista)
                {
                    Rutas.Add(item);
                }
            }
            catch (Exception e)
            {

            }
        }

        internal async Task loadOneDrive()
        {
            try
            {
                var lista = await BBDD.Instance.getListarOneDrive();
                RutasOneDrive.Clear();
                foreach (CarpetasOneDrive item in lista)
                {
                    RutasOneDrive.Add(item);
                }
                //solo con OneDrive activado, para no pedir la cuenta
                if (StateOneDrive)
                {
                    RutaOneDrive = await NubeOneDrive.Instance.getFolderDefault();
                }
            }
            catch (Exception e)
            {

            }
        }

        internal virtual async Task BorrarCarpeta(Carpetas ruta)
        {
            if (await CoreMusic.Instance.ShowDialog(AppResources.MusicSeguroEliminarCarpeta, ruta.Ruta, AppResources.OK, AppResources.Cancelar))
            {
                await BBDD.Instance.RemoveCarpetas(ruta);
                Rutas.Remove(ruta);
                CoreMusic.Instance.Sincronizar = true;
            }
        }

        internal virtual async Task BorrarCarpetaOneDrive(CarpetasOneDrive ruta)
        {
            if (await CoreMusic.Instance.ShowDialog(AppResources.MusicSeguroEliminarCarpeta, ruta.Ruta, AppResources.OK, AppResources.Cancelar))
            {
                await BBDD.Instance.RemoveOneDrive(ruta);
                RutasOneDrive.Remove(ruta);
                CoreMusic.Instance.Sincronizar = true;
            }
        }
    }
}
