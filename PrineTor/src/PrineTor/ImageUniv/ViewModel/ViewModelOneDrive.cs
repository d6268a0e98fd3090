/*
 * Drives a OneDrive folder browser. Rutas holds the entries shown for the current folder. caminos
 * is the stack of folders opened from the root, and its last element is the current folder.
 * Opening an entry pushes it and lists its children after a synthetic ".." entry, while opening
 * ".." pops back. guardarCarpeta stores the current folder and its path through BBDDImage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.Graph.Models;
using TV_Universal;
using PrineTor.ImageUniv.Services;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.ViewModels;
using Xamarin.DataModel;

namespace PrineTor.ImageUniv.ViewModel
{
    public class ViewModelOneDrive:BaseViewModel
    {
        public ObservableCollection<DriveItem> Rutas = new ObservableCollection<DriveItem>();
        List<DriveItem> caminos = new List<DriveItem>();
        public ViewModelOneDrive ()
        {
        }

        internal async Task loadOneDrive()
        {
            try
            {
                Rutas.Clear();
                // The root is listed only when no folder is open; otherwise Rutas is left empty.
                if (caminos.Count == 0)
                {
                    var lis = await NubeOneDrive.Instance.getFolderRoot();
                    foreach (var item in lis)
                    {
                        try
                        {
                            Rutas.Add(item);
                        }catch (Exception e) { }
                        
                    }
                }
            }
            catch (Exception e) { }
            
        }

        internal async Task loadOneDriveNext(DriveItem aa)
        {
            // Index 0 holds ".." only below the root. At the root, index 0 is a real folder, so an
            // empty stack always descends. Example: tapping Photos at the root gives caminos
            // [Photos] and Rutas ["..", children of Photos].
            if (Rutas.IndexOf(aa) != 0 || caminos.Count == 0)
            {
                Rutas.Clear();
                caminos.Add(aa);

               
                Rutas.Add(new DriveItem { Id = "..", Name = @"..", });
                var lis = await NubeOneDrive.Instance.getFolderNext(aa.Id);
                foreach (var item in lis)
                {
                    Rutas.Add(item);
                }



            }
            else
            {
                // Going up drops the current folder. If a folder remains, its children are
                // reloaded; otherwise the root listing is rebuilt.
                caminos.Remove(caminos.Last());
                if (caminos.Count != 0)
                {
                    Rutas.Clear();
                    Rutas.Add(new DriveItem { Id = "..", Name = @"..", });
                    var lis = await NubeOneDrive.Instance.getFolderNext(caminos.Last().Id);
                    foreach (var item in lis)
                    {
                        Rutas.Add(item);
                    }
                }
                else
                {
                    await loadOneDrive();
                }
                 
            }
            
        }

        internal async Task guardarCarpeta()
        {
            if (caminos.Count == 0)
            {
                await BBDDImage.Instance.addNuevoOneDrive(new CarpetasOneDrive
                {
                    ID = "root",
                    isRoot = true,
                    Ruta = @"OneDrive://"
                });
            }
            else
            {
                var ruta = "";
                foreach (var item in caminos)
                {
                    ruta = ruta + item.Name + "/";
                }
                await BBDDImage.Instance.addNuevoOneDrive(new CarpetasOneDrive
                {
                    ID = caminos.Last().Id,
                    isRoot = false,
                    Ruta = @"OneDrive://" + ruta
                });
            }
        }


    }
}
