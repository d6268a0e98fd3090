using System;
using System.Linq;
using System.Threading.Tasks;
using PrineTor.ImageUniv.Services;
using PrineTor.MusicUniv.Models;
using Xamarin.DataModel;
using Xamarin.Forms;

namespace PrineTor.ImageUniv.ViewModel
{
    /// <summary>
    /// El explorador de carpetas locales de la musica, que guarda la carpeta elegida como carpeta de fotos (en BBDDImage, que lee la busqueda de fotos).
    /// </summary>
    public class ViewModelCarpetasLocal : PrineTor.MusicUniv.ViewModel.ViewModelCarpetasLocal
    {
        internal override async Task guardarCarpeta()
        {
            string ruta = caminos.Count == 0 ? DependencyService.Get<IFile>().rutaRoot() : caminos.Last();
            try
            {
                await BBDDImage.Instance.addNuevasCarpetas(new Carpetas() { ID = ruta, Ruta = ruta });
            }
            catch (Exception)
            {
                //ya estaba guardada
            }
        }
    }
}
