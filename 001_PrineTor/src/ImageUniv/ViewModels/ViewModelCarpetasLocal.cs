using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PrineTor.ImageUniv.Services;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.ViewModels;
using Xamarin.DataModel;
using Xamarin.Forms;

namespace PrineTor.ImageUniv.ViewModel
{
    /// <summary>
    /// Explorador de carpetas locales para elegir las carpetas de fotos (se guardan en BBDDImage, que lee la busqueda de fotos).
    /// </summary>
    public class ViewModelCarpetasLocal : BaseViewModel
    {
        List<String> caminos = new List<String>();
        public ObservableCollection<ArchivosLocales> Rutas = new ObservableCollection<ArchivosLocales>();
        public ViewModelCarpetasLocal()
        {

        }

        internal async Task loadStorage()
        {
            try
            {
                Rutas.Clear();
                caminos.Clear();
                List<ArchivosLocales> adds = await LocalFiles.Instance.getFolderRoot();
                foreach (ArchivosLocales add in adds)
                {
                    Rutas.Add(add);
                }
            }
            catch (Exception e)
            {

            }
        }

        internal async Task loadCarpetaLocalNext(ArchivosLocales aa)
        {
            if (aa == null)
                return;
            if (aa.Ruta.Equals(".."))
            {
                caminos.RemoveAt(caminos.Count - 1);
            }
            else
            {
                caminos.Add(aa.Ruta);
            }
            if (caminos.Count == 0)
            {
                await loadStorage();
                return;
            }
            Rutas.Clear();
            Rutas.Add(new ArchivosLocales() { NameFile = "..", Ruta = ".." });
            List<ArchivosLocales> adds = await LocalFiles.Instance.getFolderNext(caminos.Last());
            foreach (ArchivosLocales add in adds)
            {
                Rutas.Add(add);
            }
        }

        internal async Task guardarCarpeta()
        {
            string ruta = caminos.Count == 0 ? DependencyService.Get<IFile>().rutaRoot() : caminos.Last();
            try
            {
                await BBDDImage.Instance.addNuevasCarpetas(new Carpetas() { ID = ruta, Ruta = ruta });
            }
            catch (Exception e)
            {
                //ya estaba guardada
            }
        }
    }
}
