/*
 * Browses local storage folders one level at a time and saves the current folder. Rutas is the
 * displayed listing. caminos is a stack of entered paths, and its last element is the current
 * folder; an empty stack means the root listing. loadStorage fills the root listing, and
 * loadCarpetaLocalNext pushes or pops the stack and relists. guardarCarpeta stores whichever
 * folder the stack points at.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.DataModel;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Services;
using PrineTor.MusicUniv.ViewModels;
using Xamarin.Forms;

namespace PrineTor.MusicUniv.ViewModel
{
    public class ViewModelCarpetasLocal : BaseViewModel
    {
        /// <summary>
        /// This is the path stack: going root → A → B leaves it as [A, B]. Entries are only removed
        /// by popping back up, one level at a time.
        /// </summary>
        protected List<String> caminos = new List<String>();
        public ObservableCollection<ArchivosLocales> Rutas = new ObservableCollection<ArchivosLocales>();
        public ViewModelCarpetasLocal()
        {

        }
        internal async Task loadStorage()
        {
            try
            {
                Rutas.Clear();
                // Root entries are listed only when no folder is entered; otherwise Rutas is just
                // left cleared.
                if (caminos.Count == 0)
                {
                    List<ArchivosLocales> adds = await LocalFiles.Instance.getFolderRoot();
                    foreach (ArchivosLocales add in adds)
                    {
                        try
                        {
                            Rutas.Add(add);
                        }
                        catch (Exception e)
                        {

                        }
                    }

                }
            }
            catch (Exception e)
            {

            }
        }
        internal async Task loadCarpetaLocalNext(ArchivosLocales aa)
        {
            // Index 0 is the ".." entry only while a folder is entered; at the root every entry,
            // including index 0, descends. Any entry that descends is pushed and listed beneath a
            // fresh ".." entry.
            if (Rutas.IndexOf(aa) != 0 || caminos.Count == 0)
            {
                Rutas.Clear();
                caminos.Add(aa.Ruta);
                Rutas.Add(new ArchivosLocales() { NameFile = "..", Ruta = ".." });
                List<ArchivosLocales> adds = await LocalFiles.Instance.getFolderNext(aa.Ruta);
                foreach (ArchivosLocales add in adds)
                {
                    Rutas.Add(add);
                }
            }
            else
            {
                // This branch goes up a level: with [A, B], B is popped and A is relisted. Popping
                // the last path falls back to the root listing.
                caminos.Remove(caminos.Last());
                if (caminos.Count != 0)
                {
                    Rutas.Clear();
                    Rutas.Add(new ArchivosLocales() { NameFile = "..", Ruta = ".." });
                    List<ArchivosLocales> adds = await LocalFiles.Instance.getFolderNext(caminos.Last());
                    foreach (ArchivosLocales add in adds)
                    {
                        Rutas.Add(add);
                    }
                }
                else
                {
                    await loadStorage();
                }
            }


        }
        internal virtual async Task guardarCarpeta()
        {

            // With no folder entered, the platform root path is saved instead; both ID and Ruta
            // take the same path.
            if (caminos.Count == 0)
            {
                string ss = DependencyService.Get<IFile>().rutaRoot();
                await BBDD.Instance.addNuevasCarpetas(new Carpetas() { ID = ss, Ruta = ss });
            }
            else
            {
                await BBDD.Instance.addNuevasCarpetas(new Carpetas() { ID = caminos.Last(), Ruta = caminos.Last() });
            }
        }
    }
}
