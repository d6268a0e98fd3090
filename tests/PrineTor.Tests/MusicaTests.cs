using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PrineTor.Droid.Services;
using PrineTor.Helpers;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Services;
using PrineTor.MusicUniv.Views;
using PrineTor.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The music player (Home → Music) on this device, 127.0.0.6, with songs the test writes: the player is the MediaManager stand-in.</summary>
    public class MusicaTests : IDisposable
    {
        public MusicaTests() { Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.6"); }

        public void Dispose() { Environment.SetEnvironmentVariable("PRINETOR_IP", null); }

        static readonly string[] AMusica = { "tap Aceptar", "row listado 2", "wait 6" };

        // A small MP3 (silent 128 kbit/s frames) with the tags the app reads.
        static string Tema(string archivo, string titulo, string artista = "Artista A", string album = "Album X", string genero = "Rock", double segundos = 3)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(archivo));
            var trama = new byte[417];
            trama[0] = 0xFF; trama[1] = 0xFB; trama[2] = 0x90;
            File.WriteAllBytes(archivo, Enumerable.Repeat(trama, (int)(segundos * 44100 / 1152)).SelectMany(t => t).ToArray());
            using (var tags = TagLib.File.Create(archivo))
            {
                tags.Tag.Title = titulo; tags.Tag.Performers = new[] { artista }; tags.Tag.Album = album; tags.Tag.Genres = new[] { genero };
                tags.Save();
            }
            return archivo;
        }

        static string Musica(Device d, string nombre) { return Path.Combine(d.Home, "Music", nombre); }

        static string Nube(Device d, string nombre) { return Path.Combine(d.Home, "servers", "onedrive", "Music", nombre); }

        // What the player was told, in order: "play dos.mp3", "pause dos.mp3"...
        static string[] Reproductor(string salida)
        {
            return Regex.Matches(salida, @"^(play|pause): \S*/([^/\s]+)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
        }

        static async Task<Cancion> Guardada(Device d, string nombre, string titulo)
        {
            string archivo = Tema(Musica(d, nombre), titulo);
            var c = new Cancion { ID = archivo, NombreArchivo = nombre, Titulo = titulo, Artista = "Artista A", Album = "Album X", Genero = "Rock", Origen = "Local", isLocal = true, Path = archivo };
            var db = DependencyService.Get<ISQLite>().GetConnection("musica.bbdd");
            await db.CreateTableAsync<Cancion>();
            await db.InsertAsync(c);
            return c;
        }

        [Fact]
        public void Music_opens_on_the_library_of_its_own_music_folder_even_with_OneDrive_offline()
        {
            using var d = new Device();
            Tema(Musica(d, "uno.mp3"), "Uno");
            Preferences.Set("MusicConectarOneDrive", true);
            Settings.UrlGraph = "https://127.0.0.1:9/v1.0";
            Settings.UrlLogin = "https://127.0.0.1:9/common";

            string vista = d.Run(AMusica.Append("show").ToArray());

            Assert.Contains("(HomePlayer)", vista);
            Assert.Contains("BrowseItemsPage MiMusica", vista);
            Assert.Contains("[0] Uno | Artista A | - | Album X", vista);
        }

        [Fact]
        public void Side_menu_opens_each_music_section()
        {
            using var d = new Device();
            Tema(Musica(d, "uno.mp3"), "Uno");

            string vista = d.Run(AMusica.Concat(new[] { "row ItemsListView 0", "flyout", "show",
                "row ListViewMenu 1", "show", "flyout", "row ListViewMenu 2", "show", "flyout", "row ListViewMenu 3", "show",
                "flyout", "row ListViewMenu 0", "wait 2", "show", "flyout", "row ListViewMenu 4", "show", "back", "flyout", "row ListViewMenu 5", "show" }).ToArray());

            foreach (string seccion in new[] { AppResources.MusicMiMusica, AppResources.MusicListasReproduccion, AppResources.MusicReproducciendoAhora,
                AppResources.MusicDispositivosRemotos, AppResources.Configuracion, AppResources.Sobre })
                Assert.Contains("| " + seccion, vista);
            string[] paginas = vista.Split("== ");
            Assert.Contains(paginas, p => p.StartsWith("test (HomePlayer)") && p.Contains("Button: " + AppResources.MusicCreate));
            Assert.Contains(paginas, p => p.StartsWith("test (HomePlayer)") && p.Contains("  ItemsListView ListView (1 rows)\n    [0] Uno | Artista A\n"));
            Assert.Contains(paginas, p => p.StartsWith("test (HomePlayer)") && p.Contains("Button: " + AppResources.MusicAtras));
            Assert.Contains(paginas, p => p.StartsWith("test (HomePlayer)") && p.Contains("BrowseItemsPage MiMusica"));
            Assert.Contains("(Configuracion) ==", vista);
            Assert.Contains("(Sobre) ==", vista);
        }

        [Fact]
        public async Task Library_holds_local_and_OneDrive_songs_filters_sorts_and_rescans_on_refresh()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            App.PCA = MicrosoftAccount.Build();
            Preferences.Set("MusicConectarOneDrive", true);
            Tema(Musica(d, "uno.mp3"), "Uno");
            Tema(Musica(d, "DOS.MP3"), "Dos", "Artista B", "Album Y", "Pop");//upper-case extensions
            Tema(Nube(d, "NUBE.Mp3"), "Nube", "Artista N", "Album N", "Jazz");
            d.StartApp();
            foreach (string c in AMusica.Skip(1)) d.Do(c);
            d.Do("tap filter.png");

            string enNube = d.Do("pick Origen 2") + d.Do("wait 2") + d.Do("show");
            string pop = d.Do("pick Origen 0") + d.Do("wait 2") + d.Do("pick Género 2") + d.Do("wait 2") + d.Do("show");
            string az = d.Do("pick Género 0") + d.Do("wait 2") + d.Do("pick Ordenar por 1") + d.Do("wait 2") + d.Do("show");
            Tema(Musica(d, "tres.mp3"), "Tres");
            string nueva = d.Do("refresh ItemsListView") + d.Do("wait 4") + d.Do("show");

            Assert.Contains("(1 rows)\n      [0] Nube | Artista N", enNube);
            Assert.Contains("(1 rows)\n      [0] Dos | Artista B", pop);
            Assert.Contains("(3 rows)\n      [0] Dos | Artista B | - | Album Y  (menu: Opciones)\n      [1] Nube | Artista N | - | Album N  (menu: Opciones)\n      [2] Uno |", az);
            Assert.Contains("(4 rows)", nueva);
            Assert.Contains("] Tres | Artista A", nueva);
            var enOneDrive = (await BBDD.Instance.getListarCanciones()).Single(c => c.Origen == "OneDrive");
            Assert.InRange(enOneDrive.Duration, 1, 5);//seconds, as the local ones
        }

        [Fact]
        public async Task A_picked_song_plays_pauses_goes_back_forward_seeks_and_the_next_one_follows_fetched_from_OneDrive()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            Preferences.Set("MusicConectarOneDrive", true);
            Tema(Musica(d, "uno.mp3"), "Uno");
            Tema(Musica(d, "dos.mp3"), "Dos");
            Tema(Nube(d, "nube.mp3"), "Nube", "Artista N");

            string salida = d.Run(AMusica.Concat(new[] { "row ItemsListView 1", "tap btPause", "tap btPlay", "tap first.png", "slide slider 0.8",
                "tap first.png 1", "wait 10", "show" }).ToArray());

            Assert.Equal(new[] { "play dos.mp3", "pause dos.mp3", "play dos.mp3", "play uno.mp3", "play dos.mp3", "play nube.mp3" }, Reproductor(salida));
            Assert.Contains("seek: " + new Uri(Musica(d, "uno.mp3")).AbsoluteUri, salida);
            Assert.Contains("play: " + new Uri(Path.Combine(d.Home, "files", "MusicUniv", "nube.mp3")).AbsoluteUri, salida);
            Assert.Contains("Titulo Label: Nube", salida);
        }

        [Fact]
        public void Shuffle_never_repeats_the_song_playing_repeat_starts_the_list_over_and_previous_on_the_last_song_goes_back()
        {
            using var d = new Device();
            Tema(Musica(d, "uno.mp3"), "Uno", segundos: 2);
            Tema(Musica(d, "dos.mp3"), "Dos", segundos: 2);
            Preferences.Set("MusicRepetir", true);

            string repetir = d.Run(AMusica.Concat(new[] { "row ItemsListView 1", "wait 4" }).ToArray());
            Preferences.Set("MusicAleatorio", true);
            string aleatorio = d.Run(AMusica.Concat(new[] { "row ItemsListView 0", "wait 7" }).ToArray());
            Preferences.Set("MusicRepetir", false);
            Preferences.Set("MusicAleatorio", false);
            string atras = d.Run(AMusica.Concat(new[] { "row ItemsListView 1", "tap first.png", "wait 1" }).ToArray());

            Assert.Equal(new[] { "play dos.mp3", "play uno.mp3" }, Reproductor(repetir).Take(2));
            string[] seguidas = Reproductor(aleatorio);
            Assert.True(seguidas.Length >= 3);
            Assert.Equal(seguidas.Select((c, i) => i % 2 == 0 ? "play uno.mp3" : "play dos.mp3"), seguidas);
            Assert.DoesNotContain("crash", atras);
            Assert.Equal(new[] { "play dos.mp3", "play uno.mp3" }, Reproductor(atras));
        }

        [Fact]
        public async Task Song_options_download_from_OneDrive_add_to_a_playlist_once_and_send_to_another_device()
        {
            using var b = new Device();
            Settings.controlRemoto = true;
            using var d = new Device();
            await using var s = await d.Servers();
            App.PCA = MicrosoftAccount.Build();
            Preferences.Set("MusicConectarOneDrive", true);
            Tema(Musica(d, "uno.mp3"), "Uno");
            Tema(Nube(d, "nube.mp3"), "Nube", "Artista N");
            var fiesta = new Lista { ID = "fiesta", NombreLista = "Fiesta" };
            await BBDD.Instance.addNuevoListaReproduccion(fiesta);
            Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.7");
            var otro = Task.Run(() => b.Run("tap Aceptar", "row listado 0", "wait 3", "Aceptar", "wait 25"));
            await Task.Delay(3000);
            Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.6");
            d.StartApp();
            foreach (string c in AMusica.Skip(1)) d.Do(c);

            string enNube = d.Do("menu ItemsListView 1 " + AppResources.MusicOptions);//not on the device: nothing to send yet
            foreach (string c in new[] { AppResources.MusicDownload, "wait 3" }) d.Do(c);
            for (int i = 0; i < 2; i++)
                foreach (string c in new[] { "menu ItemsListView 0 " + AppResources.MusicOptions, AppResources.MusicListasReproduccion, "Fiesta", "wait 1" }) d.Do(c);
            d.Do("menu ItemsListView 0 " + AppResources.MusicOptions);
            d.Do(AppResources.MusicTransfer);
            string dispositivos = "";
            for (int i = 0; i < 20 && !dispositivos.Contains("| 127.0.0.7"); i++) dispositivos = d.Do("wait 1") + d.Do("show");
            d.Do("row listado " + Regex.Match(dispositivos, @"\[(\d+)\] [^\n]*\| 127\.0\.0\.7").Groups[1].Value);
            string recibida = Path.Combine(b.Home, "Music", "uno.mp3");
            for (int i = 0; i < 50 && !(File.Exists(recibida) && new FileInfo(recibida).Length == new FileInfo(Musica(d, "uno.mp3")).Length); i++) await Task.Delay(100);
            await otro;
            await BBDD.Instance.addListarItemListaReproduccion(fiesta, (await BBDD.Instance.getListarCanciones()).Single(c => c.Titulo == "Uno"));//once more: already there

            Assert.Contains(AppResources.MusicDownload, enNube);
            Assert.DoesNotContain(AppResources.MusicTransfer, enNube);
            Assert.True(File.Exists(Musica(d, "nube.mp3")));
            Assert.Equal(Musica(d, "nube.mp3"), (await BBDD.Instance.getListarCanciones()).Single(c => c.Origen == "OneDrive").Path);
            Assert.Equal("Uno", Assert.Single(await BBDD.Instance.getListaReproducirCanciones("fiesta")).Titulo);
            Assert.Equal(File.ReadAllBytes(Musica(d, "uno.mp3")), File.ReadAllBytes(recibida));
            Assert.Null(CoreMusic.Instance.GetArchivo(new Cancion { Origen = "OneDrive", ID = "borrada" }));//not among the files found
        }

        [Fact]
        public void A_pending_download_is_kept_when_the_sheet_is_dismissed_and_cancelled_from_Descargas()
        {
            using var d = new Device();
            CoreMusic.Instance.listaCancionesDescargar.Add(new DescargarArchivo { Can = new Cancion { Titulo = "Nube" }, Archivo = new Archivo { Name = "nube.mp3" }, Status = AppResources.MusicPending });
            d.Start(() => new Descargas());

            Assert.Contains("[0] nube.mp3 | " + AppResources.MusicPending, d.Do("show"));
            d.Do("row lista 0");
            Assert.DoesNotContain("crash", d.Do("fuera"));//the sheet dismissed: nothing changes
            Assert.Single(CoreMusic.Instance.listaCancionesDescargar);
            d.Do("row lista 0");
            d.Do(AppResources.si);

            Assert.Empty(CoreMusic.Instance.listaCancionesDescargar);
        }

        [Fact]
        public void Playlists_are_created_played_opened_to_edit_and_deleted()
        {
            using var d = new Device();
            Tema(Musica(d, "uno.mp3"), "Uno");
            Tema(Musica(d, "dos.mp3"), "Dos");

            string vista = d.Run(AMusica.Concat(new[] { "flyout", "row ListViewMenu 1", "wait 1", "tap " + AppResources.MusicCreate, "type " + AppResources.MusicName + " Fiesta",
                "tap " + AppResources.MusicCreate + " 1", "wait 1", "flyout", "row ListViewMenu 0", "wait 3",
                "menu ItemsListView 1 " + AppResources.MusicOptions, AppResources.MusicListasReproduccion, "Fiesta", "wait 1",
                "flyout", "row ListViewMenu 1", "wait 1", "show", "row ItemsListView 0", "wait 1", "menu ItemsListView 0 " + AppResources.MusicEditar, "wait 1", "show",
                "back", "menu ItemsListView 0 " + AppResources.MusicDelete, "wait 1", "show" }).ToArray());

            string[] paginas = vista.Split("== ");
            Assert.Contains(paginas, p => p.Contains("ItemsListView ListView (1 rows)\n    [0] Fiesta"));
            Assert.Equal(new[] { "play dos.mp3" }, Reproductor(vista));
            Assert.Contains(paginas, p => p.StartsWith("Fiesta (EditarListaReproduccion)") && p.Contains("(1 rows)\n  [0] Dos | Artista A"));
            Assert.Contains("Button: " + AppResources.MusicCreate + "\n  ItemsListView ListView (0 rows)", paginas.Last());
        }

        [Fact]
        public async Task Editing_a_playlist_keeps_the_order_moved_removes_a_song_and_passes_over_one_gone()
        {
            using var d = new Device();
            var fiesta = new Lista { ID = "fiesta", NombreLista = "Fiesta" };
            await BBDD.Instance.addNuevoListaReproduccion(fiesta);
            foreach (var (nombre, titulo) in new[] { ("uno.mp3", "Uno"), ("dos.mp3", "Dos"), ("ido.mp3", "Ido"), ("tres.mp3", "Tres") })
                await BBDD.Instance.addListarItemListaReproduccion(fiesta, await Guardada(d, nombre, titulo));
            File.Delete(Musica(d, "ido.mp3"));//gone from the device: the scan forgets it, the playlist still names it

            string vista = d.Run(AMusica.Concat(new[] { "flyout", "row ListViewMenu 1", "wait 1", "menu ItemsListView 0 " + AppResources.MusicEditar, "wait 1",
                "menu ItemsListView 0 " + AppResources.MusicOptions, "fuera", "menu ItemsListView 0 " + AppResources.MusicOptions, AppResources.MusicBajar, "wait 1", "back",
                "menu ItemsListView 0 " + AppResources.MusicEditar, "wait 1", "show", "menu ItemsListView 2 " + AppResources.MusicOptions, AppResources.MusicBorrar, "wait 1",
                "back", "row ItemsListView 0", "wait 1" }).ToArray());

            Assert.Contains("(3 rows)\n  [0] Dos | Artista A | - | Album X  (menu: Opciones)\n  [1] Uno |", vista);
            Assert.DoesNotContain("crash", vista);
            Assert.Equal(new[] { "Dos", "Uno" }, (await BBDD.Instance.getListaReproducirCanciones("fiesta")).Select(c => c.Titulo));
            Assert.Equal("play dos.mp3", Reproductor(vista).Last());//the list plays
        }

        [Fact]
        public async Task Music_settings_store_the_switches_and_the_library_follows_the_folders_added_twice_overlapping_and_deleted()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            Tema(Musica(d, "uno.mp3"), "Uno");
            Tema(Path.Combine(d.Home, "Aparte", "otra.mp3"), "Otra", "Artista E");
            Tema(Path.Combine(d.Home, "servers", "onedrive", "Otros", "lejos.mp3"), "Lejos", "Artista L");
            Tema(Nube(d, "nube.mp3"), "Nube", "Artista N");
            Directory.CreateDirectory(Path.Combine(d.Home, "servers", "onedrive", "TVOnlineUniv"));//the app's own folder, last in the drive
            string[] ajustes = { "flyout", "row ListViewMenu 4", "row listado 11", "wait 2" };
            string[] biblioteca = { "back", "back", "flyout", "row ListViewMenu 0", "wait 6", "show" };

            string vista = d.Run(AMusica.Concat(ajustes).Concat(new[] { "toggle " + AppResources.MusicOnlywifi, "toggle " + AppResources.MusicDuplicados,
                "toggle " + AppResources.MusicAleatorios, "toggle " + AppResources.MusicRepeat, "toggle " + AppResources.MusictOnedrive, "wait 3",
                "tap " + AppResources.MusicAdd, "wait 1", "tap " + AppResources.MusicSeleccionar, "wait 1", "tap " + AppResources.MusicAdd, "wait 1", "tap " + AppResources.MusicSeleccionar, "wait 1",
                "tap " + AppResources.MusicAdd + " 1", "wait 3", "row ll 1", "wait 2", "tap " + AppResources.MusicSeleccionar, "wait 2",
                "tap " + AppResources.MusicAdd + " 1", "wait 3", "row ll 1", "wait 2", "tap " + AppResources.MusicSeleccionar, "wait 2", "show" })
                .Concat(biblioteca).ToArray());
            Directory.Delete(Path.Combine(d.Home, "servers", "onedrive", "Otros"), true);//gone from OneDrive: only its own songs go
            string sinOtros = d.Run(AMusica.Concat(ajustes).Concat(new[] { "row llocal 0", "yes", "wait 1", "row ll 0", "yes", "wait 1" }).Concat(biblioteca).ToArray());

            string[] paginas = vista.Split("== ");
            Assert.DoesNotContain("crash", vista);
            Assert.Contains(paginas, p => p.Contains("llocal ListView (1 rows)\n  [0] " + d.Home) && p.Contains("ll ListView (1 rows)\n  [0] OneDrive://Otros/"));//each chosen twice
            Assert.Contains(paginas, p => p.Contains("BrowseItemsPage MiMusica") && p.Contains("] Otra | Artista E") && p.Contains("] Lejos | Artista L"));
            Assert.DoesNotContain("Lejos", sinOtros);
            Assert.Contains("ItemsListView ListView (3 rows)\n      [0] Uno | Artista A | - | Album X  (menu: Opciones)\n      [1] Nube | Artista N", sinOtros.Split("== ").Last());//Nube from OneDrive, and the stand-in's copy once found in the chosen data folder (kept by its name)
            foreach (string ajuste in new[] { "MusicSoloWifi", "MusicDuplicados", "MusicAleatorio", "MusicRepetir", "MusicConectarOneDrive" })
                Assert.True(Preferences.Get(ajuste, false), ajuste);
        }
    }
}
