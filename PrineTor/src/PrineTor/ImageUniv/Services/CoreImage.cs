/*
 * Collects photo and video files from the folders stored in BBDDImage and, when enabled, from
 * OneDrive into one list of Archivo entries. It keeps the stored Foto records in step with that
 * list and serves them filtered, deduplicated and sorted through fotosBuscador. Only one instance
 * exists, created on first access through Instance. getFotos fills listaFotos, and GetArchivo maps
 * a Foto back to an entry there, so lookups return null until getFotos has run. The chosen filter,
 * sort order and OneDrive flag are kept in Preferences, so they survive restarts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PrineTor.ImageUniv.Models;
using PrineTor.MusicUniv.Services;
using PrineTor.Resx;
using Xamarin.DataModel;
using Xamarin.Essentials;

namespace PrineTor.ImageUniv.Services
{
    class CoreImage
    {
        /// <summary>
        /// Backing field for Instance, created on the first read of that property.
        /// </summary>
        static CoreImage item;
        internal int Tipo { get; set; }
        internal int position;
        internal bool sendFoto = false;
        internal Foto remoto;
        internal String remotoServer;
        /// <summary>
        /// Starts true and is set to false at the end of every syncBBDD run.
        /// </summary>
        internal bool Sincronizar = true;
        /// <summary>
        /// Refilled in place and returned by getListado; when neither filter nor order changes, its
        /// current contents are reused as the source list.
        /// </summary>
        internal ObservableCollection<Foto> fotosBuscador = new ObservableCollection<Foto>();
        internal List<Foto> fotosRemote;
        internal string origenPosition = "list";


        /// <summary>
        /// Deletes each file directly inside ApplicationData/ImageUniv/, creating the folder first
        /// if it is absent. Subfolders are not visited, and a file that cannot be deleted is
        /// skipped so the remaining files are still removed.
        /// </summary>
        internal async Task cleanTemp()
        {
            String tempFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            tempFolder = tempFolder + "/ImageUniv/";
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }
            var archivos = Directory.EnumerateFiles(tempFolder);
            foreach (var ar in archivos)
            {
                try
                {
                    File.Delete(ar);
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// Both lists are matched against the lowercased FileInfo.Extension, so ".JPG" counts as a
        /// photo.
        /// </summary>
        public static readonly string[] fotoExtensions = new string[] { ".png", ".jpg", ".jpeg", ".bmp" };
        public static readonly string[] videoExtensions = new string[] { ".mkv", ".mp4", ".3gp" };

        /// <summary>
        /// Scans each registered folder recursively; if any exception comes out of one folder, that
        /// folder's results are dropped and the scan moves to the next folder.
        /// </summary>
        internal async Task<List<Archivo>> getFotos()
        {
            var fotosList = new List<Archivo>();
            var carpetas = await BBDDImage.Instance.getListarCarpetas();
            foreach (var carpeta in carpetas)
            {
                try
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(carpeta.Ruta);
                    fotosList.AddRange(await getFotosFolder(directoryInfo));
                }
                catch (Exception ex)
                {

                }
            }

            // Every OneDrive item is added, whether or not a local file with the same Name exists;
            // a match only sets IsDescargado, so both entries stay in the list. If listing
            // OneDrive fails, the result holds local files only.
            if (ConectarOneDrive)
            {
                try
                {
                    var p = await NubeOneDrive.Instance.getListFilesFotos();
                    foreach (var item in p)
                    {
                        if (fotosList.Where(x => x.Lugar.Equals("Local") && x.Name.Equals(item.Name)).ToList().Count > 0)
                        {
                            item.IsDescargado = true;
                            fotosList.Add(item);
                        }
                        else
                        {
                            fotosList.Add(item);
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
            // listaFotos is cleared and refilled rather than replaced, so observers keep the same
            // collection; searchArchivo returns indexes into it.
            listaFotos.Clear();
            foreach (var item in fotosList)
                listaFotos.Add(item);
            return fotosList;
        }

        /// <summary>
        /// For a local Foto, finds the entry whose full path equals item.ID; IndexOf on a null
        /// FirstOrDefault gives -1. For a remote Foto, matches the OneDrive Id and prefers a local
        /// entry with the same Name when the remote one is marked downloaded. Otherwise it returns
        /// the remote entry only while IsInternet is true. Example: a remote "a.jpg" with no local
        /// copy and no network gives -1.
        /// </summary>
        int searchArchivo(Foto item)
        {
            if (item.Origen.Equals("Local"))
            {
                var l1 = listaFotos.Where(x => x.Lugar.Equals("Local") && x.file.FullName.Equals(item.ID)).ToList();
                return listaFotos.IndexOf(l1.FirstOrDefault());
            }
            else
            {
                var l1 = listaFotos.Where(x => !x.Lugar.Equals("Local") && x.fileOnedrive.Id.Equals(item.ID)).ToList();
                if (l1.Count == 0)
                {
                    return -1;
                }
                if (l1[0].IsDescargado)
                {
                    var l2 = listaFotos.Where(x => x.Name.Equals(l1[0].Name) && x.Lugar.Equals("Local")).ToList();
                    if (l2.Count > 0)
                    {
                        return listaFotos.IndexOf(l2[0]);
                    }

                }
                if (IsInternet())
                {
                    return listaFotos.IndexOf(l1[0]);
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns null whenever searchArchivo finds nothing usable, including when listaFotos is
        /// still empty.
        /// </summary>
        internal Archivo GetArchivo(Foto item)
        {
            int p = searchArchivo(item);
            if (p < 0)
            {
                return null;
            }
            return listaFotos[p];

        }
        private ObservableCollection<Archivo> listaFotos = new ObservableCollection<Archivo>();
        internal static CoreImage Instance
        {
            get
            {
                if (item == null)
                {
                    item = new CoreImage();
                }
                return CoreImage.item;
            }
        }
        /// <summary>
        /// Stored filter used by getListado: 0 all, 1 local, 2 remote, 3 remote and downloaded, 4
        /// remote not downloaded.
        /// </summary>
        internal int Filtro1
        {
            get
            {
                return Preferences.Get("ImageFiltro1", 0);
            }
            set
            {
                Preferences.Set("ImageFiltro1", value);
            }

        }
        internal int Ordenar
        {
            get
            {
                return Preferences.Get("ImageOrden", 0);
            }
            set
            {
                Preferences.Set("ImageOrden", value);
            }

        }
        internal bool ConectarOneDrive
        {
            get
            {
                return Preferences.Get("ImageConectarOneDrive", false);
            }
            set
            {
                Preferences.Set("ImageConectarOneDrive", value);
            }

        }

        /// <summary>
        /// An Unknown network state counts as connected, so remote entries are still offered when
        /// connectivity cannot be determined.
        /// </summary>
        public static Boolean IsInternet()
        {
            var current = Connectivity.NetworkAccess;

            if (current == NetworkAccess.Internet || current == NetworkAccess.Unknown)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reloads from the database when the filter changes, when the cache is empty, or when
        /// order 0 is requested while a sort is stored. Order 0 means database order, which cannot
        /// be rebuilt from an already sorted cache. Filtro1 is saved before the load.
        /// </summary>
        internal async Task<ObservableCollection<Foto>> getListado(int i=0,int orden=0)
        {
            List<Foto> lis2;
            bool recargado = false;
            if (i!=Filtro1 || fotosBuscador.Count==0 || (orden==0 && Ordenar!=0)) { 
            Filtro1 = i;
            var lis = await BBDDImage.Instance.getListarFotos();
            if (i == 1)
            {
                lis = lis.Where(x => x.Origen.Equals("Local")).ToList();
            }
            else if (i == 2)
            {
                lis = lis.Where(x => !x.Origen.Equals("Local")).ToList();
            }
            else if (i == 3)
            {
                lis = lis.Where(x => !x.Origen.Equals("Local") && x.isLocal).ToList();
            }
            else if (i == 4)
            {
                lis = lis.Where(x => !x.Origen.Equals("Local") && !x.isLocal).ToList();
            }
            // With duplicates off (a flag read from CoreMusic), all local records are kept and a
            // remote record is added only if no local one has the same NombreArchivo. Example:
            // local "a.jpg" plus remote "a.jpg" and "b.jpg" gives local "a.jpg" and remote
            // "b.jpg".
            if (!CoreMusic.Instance.Duplicados)
            {
                lis2 = lis.Where(x => x.Origen.Equals("Local")).ToList();
                var lis3 = lis.Where(x => !x.Origen.Equals("Local")).ToList();
                foreach (Foto item in lis3)
                {
                    List<Foto> lis4 = lis2.Where(x => x.NombreArchivo.Equals(item.NombreArchivo)).ToList();
                    if (lis4.Count == 0)
                    {
                        lis2.Add(item);
                    }
                }
            }
            else
            {
                lis2 = lis;
            }
            recargado = true;
            }
            else
            {
                lis2 = fotosBuscador.ToList();
            }
            List<Foto> fotos;
            // Sorts when the order changed, the cache is empty or the list was just reloaded: 1 by
            // name, 2 by DateTaken ascending, 3 descending, anything else unsorted. Otherwise
            // fotosBuscador is returned unchanged.
            if ((orden != Ordenar || fotosBuscador.Count == 0) | recargado)
            {
                Ordenar = orden;
                if (orden == 1)
                {
                    fotos = lis2.OrderBy(x => x.NombreArchivo).ToList();
                }
                else if (orden == 2)
                {
                    fotos = lis2.OrderBy(x => x.DateTaken).ToList();
                }
                else if (orden == 3)
                {
                    fotos = lis2.OrderByDescending(x => x.DateTaken).ToList();

                }
                else
                {
                    fotos = lis2;
                }
                // Safe even when lis2 came from fotosBuscador, because ToList took a separate copy
                // before the clear.
                fotosBuscador.Clear();
                foreach (var item in fotos)
                    fotosBuscador.Add(item);

            }
            return fotosBuscador;
        }
        /// <summary>
        /// Subfolders are listed before the folder's own files. Files with other extensions are
        /// ignored. Any exception from a nested folder propagates to the caller.
        /// </summary>
        internal async Task<List<Archivo>> getFotosFolder(DirectoryInfo carpeta)
        {
            var fotosfiles = carpeta.GetFiles();
            var lis = new List<Archivo>();
            var carpetas = carpeta.GetDirectories();
            foreach (var item2 in carpetas)
            {
                lis.AddRange(await getFotosFolder(item2));
            }
            foreach (var item in fotosfiles)
            {
                if (fotoExtensions.Contains(item.Extension.ToLower()))
                {
                    lis.Add(new Archivo() { Name = item.Name, file = item, Lugar = "Local", IsImage = true });
                }
                else if (videoExtensions.Contains(item.Extension.ToLower()))
                {
                    lis.Add(new Archivo() { Name = item.Name, file = item, Lugar = "Local", IsImage = false });
                }
            }
            return lis;
        }

        /// <summary>
        /// First pass: every stored record whose NombreArchivo is absent from ll is removed. The
        /// exception is a remote record that has a Path; it is turned into a Local record instead.
        /// Second pass: every Archivo with no record matching both name and origin gets a new Foto.
        /// Returns true if either pass changed anything.
        /// </summary>
        internal async Task<bool> syncBBDD(List<Archivo> ll)
        {
            var resync = false;
            var fotosbbdd = await BBDDImage.Instance.getListarFotos();
            foreach (var item in fotosbbdd)
            {
                if (ll.FindAll(x => x.Name.Equals(item.NombreArchivo)).Count == 0)
                {
                    if (item.isLocal)
                    {
                        await BBDDImage.Instance.RemoveFoto(item);
                    }
                    else
                    {
                        if (item.Path == null)
                        {
                            await BBDDImage.Instance.RemoveFoto(item);
                        }
                        else
                        {
                            item.Origen = "Local";
                            await BBDDImage.Instance.UpdateFoto(item);
                        }

                    }
                    resync=true;
                }
            }

            // Read again so the second pass sees the removals and origin changes made by the
            // first.
            var fotosbbdd2 = await BBDDImage.Instance.getListarFotos();
            var lis = new List<Foto>();

            foreach (var item in ll)
            {
                if (fotosbbdd2.FindAll(x => x.NombreArchivo.Equals(item.Name) && x.Origen.Equals(item.Lugar)).Count == 0)
                {
                    // Fields start as the localized unknown text or zero, then are overwritten
                    // depending on where the file comes from.
                    Foto item3 = new Foto();
                    item3.ID = "";
                    item3.isLocal = false;
                    item3.NombreArchivo = AppResources.MusicDesconocido;
                    item3.Origen = AppResources.MusicDesconocido;
                    item3.Titulo = AppResources.MusicDesconocido;
                    item3.Latitude = 0;
                    item3.Longitude = 0;
                    item3.DateTaken = 0;
                    item3.CameraManufacturer = AppResources.MusicDesconocido;
                    item3.CameraModel = AppResources.MusicDesconocido;
                    if (item.Lugar.Equals("Local"))
                    {
                        item3.Origen = item.Lugar;
                        item3.NombreArchivo = item.Name;
                        item3.ID = item.file.FullName;
                        item3.Titulo = item.file.Name;
                        item3.isLocal = true;
                        item3.Path = item.file.FullName;
                        // Unix seconds of the file's creation time; a file created one minute
                        // after the epoch (UTC) gives 60.
                        item3.DateTaken = new DateTimeOffset(item.file.CreationTime).ToUnixTimeSeconds();

                    }
                    else
                    {
                        item3.Origen = item.Lugar;
                        item3.NombreArchivo = item.Name;
                        // Uses the OneDrive audio title if present, otherwise the file name.
                        item3.Titulo = item.fileOnedrive.Audio?.Title;
                        if (item3.Titulo == null)
                        {
                            item3.Titulo = item3.NombreArchivo;
                        }
                        item3.ID = item.fileOnedrive.Id;
                        if (item.fileOnedrive.LastModifiedDateTime.HasValue)
                        {
                            // Without a last-modified time, DateTaken stays 0.
                            item3.DateTaken = ((DateTimeOffset)item.fileOnedrive.LastModifiedDateTime).ToUnixTimeSeconds();


                        }
                        // Marks the record local when getFotos found a local file with the same
                        // name.
                        item3.isLocal = item.IsDescargado;

                    }
                    lis.Add(item3);
                    resync = true;
                }
            }
            if (lis.Count > 0)
            {
                // All new records are handed over in a single call.
                BBDDImage.Instance.addNuevasFotos(lis);
            }
            Sincronizar = false;
            return resync;

        }

    }
}
