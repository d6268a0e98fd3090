/*
 * Drives a OneDrive folder browser: Rutas holds the entries shown for the current folder, and
 * caminos holds the folders opened so far, from the root down to the current one. Opening an entry
 * pushes it onto caminos and lists its children behind a ".." entry at index 0. Choosing that
 * entry pops back to the parent folder, or to the root once none remain. guardarCarpeta stores the
 * current folder as a OneDrive folder in the local database, with its path built from caminos.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Services;
using Xamarin.DataModel;
using Xamarin.Forms;

using Microsoft.Graph.Models;

namespace PrineTor.MusicUniv.ViewModels
{
    public class ViewModelOneDrive : BaseViewModel
    {
        public ObservableCollection<Microsoft.Graph.Models.DriveItem> Rutas = new ObservableCollection<Microsoft.Graph.Models.DriveItem>();


        List<Microsoft.Graph.Models.DriveItem> caminos = new List<DriveItem>();
        public ViewModelOneDrive()
        {

        }


        internal async Task loadOneDrive()
        {
            try
            {
                Rutas.Clear();
                // The root is listed only when no folder is open; with folders open, Rutas is left
                // empty. Errors from the cloud call are swallowed.
                if (caminos.Count == 0)
                {
                    var Data = await NubeOneDrive.Instance.getFolderRoot();

                    foreach (var a in Data)
                    {
                        try
                        {
                            Rutas.Add(a);
                        }
                        catch(Exception ex)
                        {
                        }
                    }
                    return;
                }
            }
            catch (Exception ex)
            {

            }
        }


        internal async Task loadOneDriveNext(Microsoft.Graph.Models.DriveItem aa)
        {
            
            
            // At the root every entry is a real folder, so any choice opens it; deeper down, index
            // 0 is always the ".." entry, so only the other entries open a subfolder.
            if(Rutas.IndexOf(aa) != 0 || caminos.Count == 0)
            {
                Rutas.Clear();
                caminos.Add(aa);
                Rutas.Add(new Microsoft.Graph.Models.DriveItem() { Id = "..", Name = ".."});
                var Data = await NubeOneDrive.Instance.getFolderNext(aa.Id);
                foreach (var a in Data)
                {
                    Rutas.Add(a);
                }
            }else
            {
                // Going up: drop the current folder, then relist the new last one, or the root
                // once caminos is empty.
                caminos.Remove(caminos.Last());

                if(caminos.Count != 0)
                {
                    Rutas.Clear();
                    Rutas.Add(new Microsoft.Graph.Models.DriveItem() { Id = "..", Name = ".." });
                    var Data = await NubeOneDrive.Instance.getFolderNext(caminos.Last().Id);
                    foreach (var a in Data)
                    {
                        Rutas.Add(a);
                    }
                }else
                {
                    await loadOneDrive();
                }
                
            }

        }


        internal async Task guardarCarpeta()
        {
            if (caminos.Count == 0)
            {
                // At the root the saved record uses the fixed ID "root".
                await BBDD.Instance.addNuevoOneDrive(new CarpetasOneDrive() { ID = "root", isRoot=true, Ruta = "OneDrive://"});
            }
            else
            {
                string sRuta = "";

                foreach (var a in caminos)
                {
                    sRuta += a.Name + "/";
                }

                await BBDD.Instance.addNuevoOneDrive(new CarpetasOneDrive() { ID = caminos.Last().Id, isRoot = false, Ruta = "OneDrive://" + sRuta});
            }

        }
    }
}
