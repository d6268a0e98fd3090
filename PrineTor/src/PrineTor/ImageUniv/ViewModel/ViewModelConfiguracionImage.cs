using System;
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
    /// <summary>
    /// Configuracion de las fotos: las opciones de reproduccion son las de la musica (CoreMusic), que tambien lee el listado de fotos (Duplicados);
    /// las carpetas y OneDrive son los de las fotos.
    /// </summary>
    public class ViewModelConfiguracionImage : ViewModelConfiguracion
    {
        public ViewModelConfiguracionImage()
        {
        }

        public override bool Duplicados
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

        public override bool StateOneDrive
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

        internal override async Task BorrarCarpeta(Carpetas ruta)
        {
            if (await Utilidades.ShowDialog(AppResources.MusicSeguroEliminarCarpeta, ruta.Ruta, AppResources.OK, AppResources.Cancelar))
            {
                await BBDDImage.Instance.RemoveCarpetas(ruta);
                Rutas.Remove(ruta);
                CoreImage.Instance.Sincronizar = true;
            }
        }

        internal override async Task BorrarCarpetaOneDrive(CarpetasOneDrive ruta)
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
