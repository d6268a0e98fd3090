/*
 * Manages a music library and player: it collects audio files from the device music folder, from
 * user-registered folders and optionally from OneDrive, reconciles them with song records in the
 * local database, and exposes filtered and sorted views for the UI. A single shared instance holds
 * the observable collections the pages bind to, together with the playback cursor (current and
 * next index into canciones) and the temporary files fetched for cloud songs. The usual flow is
 * getCanciones to scan sources, then syncBBDD to update the database, then getListado to filter
 * and sort, then ajustarLista to copy that view into the play queue, and finally play. Playback
 * advances through siguientes, either when the media player reports an item finished or on
 * request. Download and send work is queued in observable lists and drained one item at a time by
 * ProcesarDescargas and ProcesarSend.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MediaManager;
using MediaManager.Library;
using MediaManager.Media;
using MediaManager.Player;
using MediaManager.Playback;
using Microsoft.Graph.Models;
using PrineTor.MusicUniv.Models;
using Xamarin.DataModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace PrineTor.MusicUniv.Services
{
    class CoreMusic
    {
        /// <summary>
        /// File played directly by playExterno when both cursor positions are -1, outside the
        /// canciones queue.
        /// </summary>
        internal FileInfo archivo;
        private static CoreMusic item;
        /// <summary>
        /// Index into canciones of the song now playing; -1 marks external playback of archivo.
        /// </summary>
        private int position;
        /// <summary>
        /// Index of the song that siguientes will move to. When it equals position, there is
        /// nothing left to advance to.
        /// </summary>
        private int positionNext;

        /// <summary>
        /// Empties the Personal/MusicUniv folder, creating it first if it does not exist. Files
        /// that fail to delete are skipped silently so one locked file does not stop the rest.
        /// </summary>
        internal async Task cleanTemp()
        {
            string tempFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            tempFolder += "/MusicUniv/";
            if(!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }
            foreach(string fi in Directory.EnumerateFiles(tempFolder))
            {
                try
                {
                    File.Delete(fi);
                }
                catch(Exception)
                { }
            }
        }

        /// <summary>
        /// Maps a song record to its index in listaCanciones. A local song matches on the file path
        /// stored in its ID. A cloud song matches on the OneDrive item Id. If that cloud entry has
        /// a downloaded copy, a local entry with the same Name is preferred. Otherwise the cloud
        /// entry is returned only while IsInternet reports a connection, and -1 means no playable
        /// entry was found.
        /// </summary>
        private int searchArchivo(Cancion item)
        {
            if(item.Origen.Equals("Local"))
            {
                var i = listaCanciones.Where(x => x.Lugar.Equals("Local") && x.file.Equals(item.ID)).ToList();
                return listaCanciones.IndexOf(i.FirstOrDefault());
            }
            else
            {
                var i = listaCanciones.Where(x => !x.Lugar.Equals("Local") && x.fileOnedrive.Id.Equals(item.ID)).ToList();
                if(i.Count == 0)
                    return -1;
                if(i[0].IsDescargado)
                {
                    var i2 = listaCanciones.Where(x => x.Name.Equals(i[0].Name) && x.Lugar.Equals("Local")).ToList();
                    if(i2.Count > 0)
                        return listaCanciones.IndexOf(i2[0]);
                }
                if(IsInternet())
                    return listaCanciones.IndexOf(i[0]);
            }
            return -1;
        }

        /// <summary>
        /// Returns null when searchArchivo yields -1, so callers must handle a song with no
        /// reachable file.
        /// </summary>
        internal Archivo GetArchivo(Cancion item)
        {
            int p = searchArchivo(item);
            return p < 0 ? null : Instance.listaCanciones[p];
        }

        /// <summary>
        /// Lazily creates the shared instance on first access. Every caller that goes through
        /// Instance works on the same collections and cursor.
        /// </summary>
        internal static CoreMusic Instance
        {
            get
            {
                if(item == null)
                {
                    item = new CoreMusic();
                }
                return item;
            }
        }

        /// <summary>
        /// Compared against the lowercased file extension, so ".MP3" also matches.
        /// </summary>
        public static readonly string[] audioExtensions = {
        ".wma", ".mp3", ".mp2", ".aac", ".adt", ".adts", ".m4a",
    };

        public static readonly string[] playlistExtensions = {
        ".m3u", ".wpl", ".zpl",
    };

        /// <summary>
        /// This setting and the ones below are stored through Xamarin.Essentials Preferences, so
        /// they survive restarts. Each getter returns the default shown when nothing has been saved
        /// yet.
        /// </summary>
        internal bool Aleatorio
        {
            set
            {
                Preferences.Set("MusicAleatorio", value);
            }
            get
            {
                return Preferences.Get("MusicAleatorio", false);
            }
        }
        internal bool Duplicados
        {
            set
            {
                Preferences.Set("MusicDuplicados", value);
            }
            get
            {
                return Preferences.Get("MusicDuplicados", false);
            }
        }
        internal bool SoloWifi
        {
            set
            {
                Preferences.Set("MusicSoloWifi", value);
            }
            get
            {
                return Preferences.Get("MusicSoloWifi", false);
            }
        }
        /// <summary>
        /// Origin filter last used by getListado: 0 all, 1 local, 2 cloud, 3 cloud with a
        /// downloaded Path, 4 cloud without one.
        /// </summary>
        internal int Filtro1
        {
            set
            {
                Preferences.Set("MusicFiltro1", value);
            }
            get
            {
                return Preferences.Get("MusicFiltro1", 0);
            }
        }
        /// <summary>
        /// Sort mode last applied by getListado: 1 file name, 2 artist, 3 album, any other value
        /// keeps database order.
        /// </summary>
        internal int Ordenar
        {
            set
            {
                Preferences.Set("MusicOrden", value);
            }
            get
            {
                return Preferences.Get("MusicOrden", 0);
            }
        }

        internal string FiltroGenero
        {
            set
            {
                Preferences.Set("MusicFiltroGenero", value);
            }
            get
            {
                return Preferences.Get("MusicFiltroGenero", Resx.AppResources.MusicAll);
            }
        }
        /// <summary>
        /// Unlike the genre filter, this is kept only in memory and starts as null. On the first
        /// getListado call the comparison with it fails, which forces a full rebuild.
        /// </summary>
        internal string FiltroArtista
        {
            get; set;
        }
        internal string FiltroAlbums
        {
            get; set;
        }

        internal bool Repetir
        {
            set
            {
                Preferences.Set("MusicRepetir", value);
            }
            get
            {
                return Preferences.Get("MusicRepetir", false);
            }
        }
        internal bool ConectarOneDrive
        {
            set
            {
                Preferences.Set("MusicConectarOneDrive", value);
            }
            get
            {
                return Preferences.Get("MusicConectarOneDrive", false);
            }
        }
        /// <summary>
        /// Shows a single-button alert and always returns true once it is dismissed.
        /// </summary>
        public async Task<bool> ShowDialog(string dialogo, string titulo)
        {
            await Application.Current.MainPage.DisplayAlert(titulo, dialogo, Resx.AppResources.OK);
            return true;
        }

        /// <summary>
        /// Returns true when the user picks the accept button and false for cancel.
        /// </summary>
        public async Task<bool> ShowDialog(string dialogo, string titulo, string aceptar, string cancelar)
        {
            return await Application.Current.MainPage.DisplayAlert(titulo, dialogo, aceptar, cancelar);           
        }
        internal int Tipo { get; set; } = 0;

        /// <summary>
        /// Keeps generos in step with the distinct genres in r, with the localized "all" entry
        /// placed first in the computed list. Values are added or removed rather than the
        /// collection being cleared, so entries already present keep their place and new ones are
        /// appended at the end.
        /// </summary>
        private void GenerarGeneros(List<Cancion> r)
        {
            var lis = r.GroupBy(x => x.Genero).Select(x => x.First().Genero).ToList();
            lis.Sort();
            lis.Insert(0, Resx.AppResources.MusicAll);
            foreach(var l in lis)
            {
                if(!generos.Contains(l))
                    generos.Add(l);
            }
            foreach(var l in generos.ToList())
            {
                if(!lis.Contains(l))
                {
                    generos.Remove(l);
                }
            }
        }
        /// <summary>
        /// Starts true and is set to false at the end of syncBBDD.
        /// </summary>
        internal bool Sincronizar = true;

        /// <summary>
        /// Same add-missing and remove-stale approach as GenerarGeneros, applied to artists.
        /// </summary>
        private void ajustarArtistas(List<Cancion> r)
        {
            var lis = r.GroupBy(x => x.Artista).Select(x => x.First().Artista).ToList();
            lis.Sort();
            lis.Insert(0, Resx.AppResources.MusicAll);
            foreach(var l in lis)
            {
                if(!artistas.Contains(l))
                    artistas.Add(l);
            }
            foreach(var l in artistas.ToList())
            {
                if(!lis.Contains(l))
                {
                    artistas.Remove(l);
                }
            }
        }

        /// <summary>
        /// Same add-missing and remove-stale approach as GenerarGeneros, applied to albums.
        /// </summary>
        private void ajustarAlbums(List<Cancion> r)
        {
            var lis = r.GroupBy(x => x.Album).Select(x => x.First().Album).ToList();
            lis.Sort();
            lis.Insert(0, Resx.AppResources.MusicAll);
            foreach(var l in lis)
            {
                if(!albums.Contains(l))
                    albums.Add(l);
            }
            foreach(var l in albums.ToList())
            {
                if(!lis.Contains(l))
                {
                    albums.Remove(l);
                }
            }
        }

        /// <summary>
        /// An Unknown network state is treated as online, so cloud entries stay selectable when
        /// connectivity cannot be determined.
        /// </summary>
        public static bool IsInternet()
        {
            NetworkAccess acceso = Connectivity.NetworkAccess;
            if(acceso == NetworkAccess.Internet || acceso == NetworkAccess.Unknown)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Play queue; position and positionNext index into this collection.
        /// </summary>
        internal ObservableCollection<Cancion> canciones = new ObservableCollection<Cancion>();
        /// <summary>
        /// Filtered and sorted view produced by getListado, which also serves as its cache between
        /// calls.
        /// </summary>
        internal ObservableCollection<Cancion> cancionesBuscador = new ObservableCollection<Cancion>();
        /// <summary>
        /// Every file found by the last getCanciones scan, local and cloud. searchArchivo and
        /// descargarCancion work by index into this collection.
        /// </summary>
        ObservableCollection<Archivo> listaCanciones = new ObservableCollection<Archivo>();
        public ObservableCollection<string> generos = new ObservableCollection<string>();
        public ObservableCollection<string> artistas = new ObservableCollection<string>();
        public ObservableCollection<string> albums = new ObservableCollection<string>();
        public ObservableCollection<DescargarArchivo> listaCancionesDescargar = new ObservableCollection<DescargarArchivo>();
        public ObservableCollection<SendCancion> listaCancionesEnviar = new ObservableCollection<SendCancion>();
        
        /// <summary>
        /// Chooses the song after position and, for cloud songs, pre-fetches its file into
        /// siguienteArchivo. In order mode at the end of the list, it either wraps to 0 when
        /// Repetir is on or sets positionNext equal to position so siguientes does nothing. Any
        /// exception is swallowed, leaving the previous next-song state as it was.
        /// </summary>
        async void calcularSiguiente()
        {
            try
            {
                if(!Aleatorio)
                {
                    if((position + 1) < canciones.Count)
                    {
                        positionNext = position + 1;
                        siguiente = canciones[positionNext];
                        if(!siguiente.Origen.Equals("Local"))
                           siguienteArchivo = await NubeOneDrive.Instance.getItem(siguiente.PathCloud, siguiente.NombreArchivo);
                    }
                    else
                    {
                        if(!Repetir)
                        {
                            positionNext = position;
                            return;
                        }
                        positionNext = 0;
                        siguiente = canciones[positionNext];
                    }
                }
                else
                {
                    // The offset 1 + Next(Count - 1) falls between 1 and Count - 1, so the pick
                    // never repeats the current song while more than one exists. Example: Count 5
                    // and position 3 gives offsets 1 to 4, which land on 4, 0, 1 or 2.
                    positionNext = (position + 1 + random.Next(canciones.Count - 1)) % canciones.Count;
                    siguiente = canciones[positionNext];
                    if(!siguiente.Origen.Equals("Local"))
                        siguienteArchivo = await NubeOneDrive.Instance.getItem(siguiente.PathCloud, siguiente.NombreArchivo);
                }
            }
            catch(Exception)
            {

            }
        }
        Random random = new Random();
        public CoreMusic()
        {
        }


        /// <summary>
        /// Moves the cursor to the prepared next song. The current song's temporary cloud file is
        /// released first, unless position is -1 (external playback). The pre-fetched file is
        /// reused as the current file before a new next song is computed.
        /// </summary>
        internal void siguientes()
        {
            if(position != positionNext)
            {
                if(position != -1)
                    limpiarOnedrive(actual, actualArchivo);
                position = positionNext;
                actual = siguiente;
                actualArchivo = siguienteArchivo;
                prepararPlay();
                calcularSiguiente();
            }
        }
        /// <summary>
        /// Steps back one song. The song that was current becomes the next one, and the prepared
        /// next song's temporary file is released. Example: position 3 gives positionNext 3 and
        /// position 2.
        /// </summary>
        internal async void atras()
        {
            if((position - 1) >= 0)
            {
                if(positionNext != -1 && siguiente != null)
                    limpiarOnedrive(siguiente, siguienteArchivo);
                positionNext = position--;
                siguiente = actual;
                siguienteArchivo = actualArchivo;
                actual = canciones[position];
                prepararPlay();
            }
        }
        private async void updateUI()
        {
            
        }

        /// <summary>
        /// Builds the full file list. It reads MyMusic top-level audio files and recursive
        /// subfolders, then every folder registered in the database, skipping folders that throw.
        /// It adds the OneDrive listing when ConectarOneDrive is on. Finally it replaces
        /// listaCanciones with the result.
        /// </summary>
        internal async Task<List<Archivo>> getCanciones()
        {
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic);
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            FileInfo[] audiofiles;
            List<Archivo> lisTemp = new List<Archivo>();
            if(dirInfo.Exists)
            {
                audiofiles = dirInfo.GetFiles();
                foreach(DirectoryInfo r in dirInfo.GetDirectories())
                {
                    lisTemp.AddRange(await getCancionesFolder(r));
                }
                foreach(FileInfo audioFilenames in audiofiles)
                {
                    if(audioExtensions.Contains(audioFilenames.Extension.ToLower()))
                    {
                        lisTemp.Add(new Archivo
                        {
                            Name = audioFilenames.Name,
                            file = audioFilenames.FullName,
                            Lugar = "Local"
                        });
                    }
                }
            }
            List<Carpetas> lcarpetas = await BBDD.Instance.getListarCarpetas();
            foreach(Carpetas c in lcarpetas)
            {
                try
                {

                    DirectoryInfo rlocal = new DirectoryInfo(c.Ruta);
                    lisTemp.AddRange(await getCancionesFolder(rlocal));
                }
                catch (Exception)
                {

                }
            }

            if(ConectarOneDrive)
            {
                var list = await NubeOneDrive.Instance.getListFiles();
                foreach(Archivo item in list ?? new List<Archivo>())
                {
                    // A cloud file whose Name equals an already collected local file is flagged
                    // IsDescargado. Both branches still add the cloud entry, so such a song
                    // appears once per source.
                    if(lisTemp.Where(x => x.Name.Equals(item.Name)).ToList().Count > 0)
                    {
                        item.IsDescargado = true;
                        lisTemp.Add(item);
                    }
                    else lisTemp.Add(item);
                }
            }
            listaCanciones.Clear();
            foreach(Archivo f in lisTemp)
            {
                listaCanciones.Add(f);
            }           
            return lisTemp;
        }
        /// <summary>
        /// Returns the filtered and sorted song view in cancionesBuscador. The "1All" arguments are
        /// placeholders for the localized "all" value. The list is only re-read from the database
        /// when a filter changed, the cache is empty, or sorting returns to mode 0. Otherwise the
        /// cached list is only re-sorted when the sort mode changed.
        /// </summary>
        internal async Task<ObservableCollection<Cancion>> getListado(int i = 0, int orden = 0, string gen = "1All", string art = "1All", string alb = "1All")
        {
            if(gen.Equals("1All"))
                gen = Resx.AppResources.MusicAll;
            if(art.Equals("1All"))
                art = Resx.AppResources.MusicAll;
            if(alb.Equals("1All"))
                alb = Resx.AppResources.MusicAll;

            List<Cancion> list = null;
            bool llg = false;
            // Returning to orden 0 from a sorted state forces a reload, because the cached list
            // has already been reordered and database order can only be recovered by reading it
            // again.
            if(i != Filtro1 || cancionesBuscador.Count == 0 || (orden == 0 && Ordenar != 0) ||
                !(gen.Equals(FiltroGenero) && art.Equals(FiltroArtista) && alb.Equals(FiltroAlbums)))
            {
                Filtro1 = i;

                FiltroGenero = gen;
                FiltroArtista = art;
                FiltroAlbums = alb;

                var listana = await BBDD.Instance.getListarCanciones();
                if(i == 1)
                {
                    listana = listana.Where(x => x.Origen.Equals("Local")).ToList();
                }
                else if(i == 2)
                {
                    listana = listana.Where(x => !x.Origen.Equals("Local")).ToList();
                }
                else if(i == 3)
                {
                    listana = listana.Where(x => !x.Origen.Equals("Local") && x.Path != null).ToList();
                }
                else if(i == 4)
                {
                    listana = listana.Where(x => !x.Origen.Equals("Local") && x.Path == null).ToList();
                }
                // Facets cascade: genres come from the origin-filtered list, artists from the
                // genre-filtered list, and albums from the artist-filtered list. Each dropdown
                // therefore only offers values that still have songs.
                GenerarGeneros(listana);
                if(!gen.Equals(Resx.AppResources.MusicAll))
                    listana = listana.Where(x => x.Genero.Equals(gen)).ToList();
                ajustarArtistas(listana);
                if(!art.Equals(Resx.AppResources.MusicAll))
                    listana = listana.Where(x => x.Artista.Equals(art)).ToList();
                ajustarAlbums(listana);
                if(!alb.Equals(Resx.AppResources.MusicAll))
                    listana = listana.Where(x => x.Album.Equals(alb)).ToList();
                // With duplicates hidden, every local song is kept, and a cloud song is added only
                // if no song already in the list has the same file name. Example: local "a.mp3"
                // plus cloud "a.mp3" and "b.mp3" gives local "a.mp3" and cloud "b.mp3".
                if(!Duplicados)
                {
                    list = listana.Where(x => x.Origen.Equals("Local")).ToList();
                    foreach(Cancion item in listana.Where(x => !x.Origen.Equals("Local")).ToList())
                    {
                        if(list.Where(x => x.NombreArchivo.Equals(item.NombreArchivo)).ToList().Count == 0)
                        {
                            list.Add(item);
                        }
                    }
                }
                else
                {
                    list = listana;
                }
                llg = true;
            }
            else list = cancionesBuscador.ToList();
            if(orden != Ordenar || (cancionesBuscador.Count == 0) || llg)
            {
                Ordenar = orden;
                List<Cancion> list2;
                if(orden == 1)
                {
                    list2 = list.OrderBy(x => x.NombreArchivo).ToList();
                }
                else if(orden == 2)
                {
                    list2 = list.OrderBy(x => x.Artista).ToList();
                }
                else if(orden == 3)
                {
                    list2 = list.OrderBy(x => x.Album).ToList();
                }
                else list2 = (list);
                cancionesBuscador.Clear();
                foreach(Cancion item in list2)
                {
                    cancionesBuscador.Add(item);
                }
            }
            return cancionesBuscador;
        }
        /// <summary>
        /// Copies the current search view into the play queue, so indexes passed to play must refer
        /// to cancionesBuscador order at that moment.
        /// </summary>
        internal void ajustarLista()
        {
            canciones.Clear();
            foreach(Cancion item in cancionesBuscador)
            {
                canciones.Add(item);
            }
        }

        /// <summary>
        /// Replaces the queue with the stored playlist id and starts its first song. An empty
        /// playlist makes canciones[0] throw, which the catch absorbs, leaving the queue empty.
        /// </summary>
        internal async void ajustarListaReproduccion(string id)
        {            
            try
            {
                canciones.Clear();
                foreach(Cancion item in await BBDD.Instance.getListaReproducirCanciones(id))
                {
                    canciones.Add(item);
                }
                play(0, canciones[0]);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Two-pass reconciliation between the database and the scanned files ll, matched by file
        /// name. It returns true if any record was removed, changed or added.
        /// </summary>
        internal async Task<bool> syncBBDD(List<Archivo> ll)
        {
            bool resync = false;
            var listado = await BBDD.Instance.getListarCanciones();
            foreach(Cancion item in listado)
            {
                // First pass: a record whose file name is no longer found is deleted if it is
                // local or has no downloaded Path. A cloud record that still has a downloaded Path
                // is kept and relabelled as local.
                var l = ll.FindAll(x => x.Name.Equals(item.NombreArchivo));
                if(l.Count == 0)
                {
                    if(item.Path == null || item.Origen.Equals("Local"))
                    {
                        await BBDD.Instance.RemoveCancion(item);
                    }
                    else
                    {
                        item.Origen = "Local";
                        await BBDD.Instance.UpdateCancion(item);
                    }
                    resync = true;
                }
            }

            // Second pass re-reads the database so the first pass's changes are seen. A file gets
            // a new record only if no record has both its name and its origin.
            var listado2 = await BBDD.Instance.getListarCanciones();
            List<Cancion> listaNuevos = new List<Cancion>();
            foreach(Archivo item in ll)
            {
                var l = listado2.FindAll(x => x.NombreArchivo.Equals(item.Name) && x.Origen.Equals(item.Lugar));
                if(l.Count == 0)
                {
                    // Defaults use the localized "unknown" text and are overwritten below for
                    // whichever source the file comes from.
                    Cancion c = new Cancion();
                    c.Album = Resx.AppResources.MusicDesconocido;
                    c.Artista = Resx.AppResources.MusicDesconocido;
                    c.Duration = 0;
                    c.Genero = Resx.AppResources.MusicDesconocido;
                    c.ID = "";
                    c.isLocal = false;
                    c.NombreArchivo = Resx.AppResources.MusicDesconocido;
                    c.Origen = Resx.AppResources.MusicDesconocido;
                    c.Titulo = Resx.AppResources.MusicDesconocido;
                    if(item.Lugar.Equals("Local"))
                    {
                        c.Origen = item.Lugar;
                        c.NombreArchivo = item.Name;
                        c.ID = item.file;

                        // Local metadata comes from the platform IFile service as a tuple: Item1
                        // title, Item2 artist, Item3 album, Item4 genre, Item5 duration. Missing
                        // title falls back to the file name.
                        var d = DependencyService.Get<IFile>().GetMusicProperty(item.file);
                        c.Artista = d.Item2 != null ? d.Item2 : "";
                        c.Album = d.Item3 != null ? d.Item3 : "";
                        c.Genero = d.Item4 != null ? d.Item4 : "";
                        c.Titulo = d.Item1 != null ? d.Item1 : item.Name;
                        // Item5 holds milliseconds as text, so "215000" becomes 215 seconds.
                        c.Duration = double.Parse(d.Item5) / 1000;
                        c.isLocal = true;
                        c.Path = item.file;

                    }
                    else
                    {
                        c.Origen = item.Lugar;

                        c.NombreArchivo = item.Name;
                        // Cloud metadata comes from the OneDrive audio facet. Fields that are null
                        // keep the "unknown" default, except the title, which falls back to the
                        // file name.
                        c.Titulo = item.fileOnedrive.Audio.Title;
                        if(c.Titulo == null)
                            c.Titulo = c.NombreArchivo;
                        c.ID = item.fileOnedrive.Id;
                        if(item.fileOnedrive.Audio.Artist != null)
                            c.Artista = item.fileOnedrive.Audio.Artist;
                        if(item.fileOnedrive.Audio.Album != null)
                            c.Album = item.fileOnedrive.Audio.Album;
                        if(item.fileOnedrive.Audio.Genre != null)
                            c.Genero = item.fileOnedrive.Audio.Genre;

                        if(item.fileOnedrive.Audio.Duration != null)
                            c.Duration = item.fileOnedrive.Audio.Duration.Value / 1000d;
                        c.isLocal = false;
                        c.PathCloud = item.fileOnedrive.Id;
                    }

                    listaNuevos.Add(c);
                    resync = true;
                }
            }
            if(listaNuevos.Count > 0)
            {
                await BBDD.Instance.addNuevasCanciones(listaNuevos);
            }
            Sincronizar = false;
            return resync;
        }

        /// <summary>
        /// Recursively collects audio files under carpeta, depth first, so files from subfolders
        /// come before the folder's own files in the result.
        /// </summary>
        internal async Task<List<Archivo>> getCancionesFolder(DirectoryInfo carpeta)
        {
            FileInfo[] audiofiles = carpeta.GetFiles();
            List<Archivo> lis = new List<Archivo>();
            foreach(var r in carpeta.GetDirectories())
            {
                lis.AddRange(await getCancionesFolder(r));
            }
            foreach(FileInfo audioFilenames in audiofiles)
            {
                if(audioExtensions.Contains(audioFilenames.Extension.ToLower()))
                {
                    lis.Add(new Archivo
                    {
                        Name = audioFilenames.Name,
                        file = audioFilenames.FullName,
                        Lugar = "Local"
                    });
                }
            }
            return lis;
        }
        /// <summary>
        /// Current and next song, plus the temporary files fetched for them when they come from
        /// OneDrive.
        /// </summary>
        Cancion actual { get; set; }
        Cancion siguiente { get; set; }
        FileInfo actualArchivo { get; set; }
        FileInfo siguienteArchivo { get; set; }
        /// <summary>
        /// Starts song can at queue index i. The media player event handlers are attached only on
        /// the first call, guarded by register. Temporary files for the old current and next songs
        /// are released when those slots change. The next song is then recomputed.
        /// </summary>
        internal async void play(int i, Cancion can)
        {
            if(!register)
            {
                MediaManager.CrossMediaManager.Current.MediaItemFinished += Current_MediaItemFinished;
                MediaManager.CrossMediaManager.Current.StateChanged += Current_StateChanged;
                MediaManager.CrossMediaManager.Current.Notification.ShowNavigationControls = false;
                register = true;
            }
            if((position != i) && (actual != null) && !actual.Origen.Equals("Local"))
            {
                limpiarOnedrive(actual, actualArchivo);
            }
            if((positionNext != i) && (siguiente != null) && !siguiente.Origen.Equals("Local"))
            {
                limpiarOnedrive(siguiente, siguienteArchivo);
            }
            position = i;
            actual = can;
            prepararPlay();
            
            calcularSiguiente();
        }
        
        /// <summary>
        /// Only Buffering and Playing trigger updateUI; every other state is ignored.
        /// </summary>
        private void Current_StateChanged(object sender, StateChangedEventArgs e)
        {
            switch(e.State)
            {
                case MediaPlayerState.Buffering:
                    updateUI();
                    break;
                case MediaPlayerState.Playing:
                    updateUI();
                    break;
                case MediaPlayerState.Stopped:
                case MediaPlayerState.Loading:
                case MediaPlayerState.Paused:
                case MediaPlayerState.Failed:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Advancing on item completion is what drives continuous playback through the queue.
        /// </summary>
        private void Current_MediaItemFinished(object sender, MediaItemEventArgs e)
        {
            siguientes();
        }
        /// <summary>
        /// Setting both cursors to -1 makes prepararPlay take the archivo branch instead of reading
        /// the queue.
        /// </summary>
        internal void playExterno()
        {
            position = -1;
            positionNext = -1;
            prepararPlay();
        }
        /// <summary>
        /// Chooses how to play the current item. External archivo is used when both cursors are -1.
        /// With only position at -1, it advances via siguientes. A local song plays its Path. A
        /// cloud song without a downloaded Path is fetched to a temporary file first. A cloud song
        /// with a Path plays that downloaded copy.
        /// </summary>
        private async void prepararPlay()
        {
            if(position == -1 && positionNext == -1 && archivo != null)
            {
                MediaManager.CrossMediaManager.Current.Play(archivo);
            }
            else if(position == -1)
            {
                siguientes();
                return;
            }
            else if(actual.Origen.Equals("Local"))
            {
                await MediaManager.CrossMediaManager.Current.Play(new FileInfo(actual.Path));
            }
            else if(!actual.Origen.Equals("Local") && actual.Path == null)
            {
                actualArchivo =  await NubeOneDrive.Instance.getItem(actual.PathCloud, actual.NombreArchivo);
                if(actualArchivo != null)
                {
                    await MediaManager.CrossMediaManager.Current.Play(actualArchivo);
                }
            }
            else if(!actual.Origen.Equals("Local") && actual.Path != null)
            {
                await MediaManager.CrossMediaManager.Current.Play(new FileInfo(actual.Path));
            }
            updateUI();
        }


        /// <summary>
        /// Downloads entry i only when it has a OneDrive item and no local file. On success the
        /// entry becomes local and loses its OneDrive reference. It returns the new path, or null
        /// when nothing was downloaded.
        /// </summary>
        private async Task<string> descargarCancion(int i)
        {
            if(listaCanciones[i].file == null && listaCanciones[i].fileOnedrive != null)
            {
                var s = listaCanciones[i];
                string file = await NubeOneDrive.Instance.downloadItem(listaCanciones[i].fileOnedrive);
                s.file = file;
                listaCanciones[i].Lugar = "Local";
                listaCanciones[i].fileOnedrive = null;
                return listaCanciones[i].file;
            }
            return null;
        }

        /// <summary>
        /// Deletes the temporary file only for cloud songs without a downloaded Path, so local
        /// files and permanent downloads are left alone. Delete failures are ignored.
        /// </summary>
        private void limpiarOnedrive(Cancion can, FileInfo fi)
        {
            if(!can.Origen.Equals("Local") && can.Path == null)
            {
                try
                {
                    fi.Delete();
                    fi = null;

                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// Removes the local copy of an entry that has both a file and a OneDrive item, clearing
        /// file so the entry refers only to the cloud.
        /// </summary>
        private void limpiarOnedrive(Archivo i)
        {
            if(i.file != null && i.fileOnedrive != null)
            {
                try
                {
                    new FileInfo(i.file).Delete();
                    i.file = null;
                }
                catch(Exception)
                {
                }
            }
        }

        /// <summary>
        /// Toggles playback: pauses while Playing, and otherwise resumes.
        /// </summary>
        internal void pause() { 
            if(CrossMediaManager.Current.State == MediaPlayerState.Playing)
            {
                CrossMediaManager.Current.Pause();
                return;
            }
            CrossMediaManager.Current.Play();
        }
        internal void pauseForce()
        {
            CrossMediaManager.Current.Pause();
        }
        internal void playForce()
        {
            CrossMediaManager.Current.Play();
        }
        /// <summary>
        /// Re-entrancy flags for the two queue processors and the one-time event registration in
        /// play.
        /// </summary>
        private bool on = false;
        private bool onSend = false;
        private bool register = false;

        /// <summary>
        /// Drains the download queue from its head while on blocks overlapping runs. A queued file
        /// missing from listaCanciones is dropped without downloading. After the queue empties, the
        /// sources are rescanned and the database is resynced. An exception stops the loop, and on
        /// is reset afterward.
        /// </summary>
        internal async Task ProcesarDescargas()
        {
            if(on)
                return;
            on = true;
            try
            {
                while(listaCancionesDescargar.Count != 0)
                {
                    listaCancionesDescargar[0].Status = Resx.AppResources.MusicDownloading;
                    int i = listaCanciones.IndexOf(listaCancionesDescargar[0].Archivo);
                    string s = i < 0 ? null : await descargarCancion(i);
                    if(s != null)
                    {
                        Cancion c = listaCancionesDescargar[0].Can;
                        c.Path = s;
                        await BBDD.Instance.UpdateCancion(c);
                    }
                    listaCancionesDescargar.Remove(listaCancionesDescargar[0]);
                }
                var ll = await Instance.getCanciones();
                await Instance.syncBBDD(ll);
            }
            catch (Exception)
            {

            }
            on = false;
        }
        /// <summary>
        /// Sends queued songs one at a time through the peer-to-peer transfer, pausing 1500 ms
        /// between items, with onSend preventing overlapping runs.
        /// </summary>
        internal async Task ProcesarSend()
        {
            if(onSend)
                return;
            onSend = true;
            try
            {
                while(listaCancionesEnviar.Count != 0)
                {
                    listaCancionesEnviar[0].Status = Resx.AppResources.MusicEnviando;
                    TV_Universal.RedP2P.conectarTransferencia(listaCancionesEnviar[0]);
                    listaCancionesEnviar.Remove(listaCancionesEnviar[0]);
                    await Task.Delay(1500);
                }                
            }
            catch (Exception)
            {

            }
            onSend = false;
        }
    }
}
