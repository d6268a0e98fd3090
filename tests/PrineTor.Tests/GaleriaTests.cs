using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using PrineTor.ImageUniv.Models;
using PrineTor.ImageUniv.Services;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The photo gallery (ImageUniv), each run in a start of its own on photos and videos the test writes into the device's folder;
    /// two devices are two starts, 127.0.0.8 and 127.0.0.9.</summary>
    public class GaleriaTests : IDisposable
    {
        //un PNG valido de 1x1
        static readonly byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        // Home → Fotos; en la configuracion se elige la carpeta Album (la primera de la carpeta del dispositivo) y se vuelve a la galeria
        static readonly string[] ElegirAlbum = { "tap Aceptar", "row listado 1", "flyout", "row menu 2", "tap Añadir", "row ll 0", "tap Seleccionar" };

        // Home → TV → Configuracion → Conectividad: el codigo del otro dispositivo, y vuelta a Home
        static readonly string[] ElegirOtro = { "row listado 0", "Aceptar", "back", "flyout", "row listado 12", "row listado 0",
            "type \"Escriba el código\" tvonlineunivlocal127.0.0.9#vm", "tap Guardar", "Aceptar", "back", "back", "back" };

        // Home → TV → Configuracion → Conectividad: permite el control remoto (atiende a los demas)
        static readonly string[] Atender = { "row listado 0", "Aceptar", "back", "flyout", "row listado 12", "row listado 0", "toggle Permitir control remoto" };

        public void Dispose() { Environment.SetEnvironmentVariable("PRINETOR_IP", null); }

        static void Fotos(Device d, string carpeta, params string[] nombres)
        {
            Directory.CreateDirectory(Path.Combine(d.Home, carpeta));
            foreach (string nombre in nombres) File.WriteAllBytes(Path.Combine(d.Home, carpeta, nombre), png);
        }

        // hasta que el otro dispositivo atiende (su servidor web sirve ya su lista de fotos)
        static async Task Atiende(string ip)
        {
            using var http = new HttpClient();
            for (int i = 0; i < 60; i++)
            {
                try { await http.GetStringAsync("http://" + ip + ":11003/fotos"); return; }
                catch (HttpRequestException) { await Task.Delay(500); }
            }
        }

        static string Ultima(string printed, string pagina) { return printed.Substring(printed.LastIndexOf("(" + pagina + ")")); }

        [Fact]
        public async Task The_gallery_lists_the_photos_and_videos_of_the_chosen_folder_and_of_OneDrive_with_names_and_dates_and_those_available_offline()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            Fotos(d, "Album", "playa.png", "MONTE.JPG", "paseo.mp4", "nota.txt");
            Fotos(d, Path.Combine("servers", "onedrive", "Pictures", "Camera Roll"), "nube.PNG", "playa.png");

            string[] galerias = d.Run(ElegirAlbum.Concat(new[] { "toggle Usar música de OneDrive", "back", "wait 3", "show",
                "tap filter.png", "pick Origen 3", "wait 1", "show" }).ToArray()).Split("(ImageHome)");
            string galeria = galerias[1];

            Assert.Matches(@"playa\.png \| " + File.GetLastWriteTime(Path.Combine(d.Home, "Album", "playa.png")).ToString("dd/MM/yyyy") + @" \d+:\d\d:\d\d", galeria);//the phone's culture, es-ES: day first
            Assert.Contains("MONTE.JPG", galeria);
            Assert.Contains("paseo.mp4", galeria);
            Assert.Contains("nube.PNG", galeria);
            Assert.DoesNotContain("nota.txt", galeria);
            Assert.Contains("ItemsListView ListView (1 rows)\n  [0] playa.png", galerias[2]);//available offline: the OneDrive photo with a copy here
        }

        [Fact]
        public void The_pickers_filter_and_sort_and_pull_to_refresh_shows_the_photos_of_a_folder_added_and_rescans_the_folders()
        {
            using var d = new Device();
            Fotos(d, "Album", "b.png", "c.png", "a.png");
            Fotos(d, "Bosque", "nuevo.png");
            d.StartApp();

            string printed = string.Concat(ElegirAlbum.Skip(1).Concat(new[] { "back", "wait 2", "tap filter.png", "pick Ordenar por 1", "wait 1", "show", "pick Origen 2", "wait 1", "show", "pick Origen 0",
                "flyout", "row menu 2", "tap Añadir", "row ll 1", "tap Seleccionar", "back", "refresh ItemsListView", "wait 3", "show" }).Select(d.Do));
            Fotos(d, "Album", "d.png");
            File.Delete(Path.Combine(d.Home, "Album", "c.png"));
            string rescan = d.Do("refresh ItemsListView") + d.Do("wait 3") + d.Do("show");

            string[] vistas = printed.Split("== Mis fotos (ImageHome) ==");
            Assert.Contains("] d.png", rescan);
            Assert.DoesNotContain("c.png", rescan);
            Assert.Matches(@"\[0\] a\.png[^\n]*\n *\[1\] b\.png[^\n]*\n *\[2\] c\.png", vistas[1]);
            Assert.Contains("ItemsListView ListView (0 rows)", vistas[2]);
            Assert.Contains("[3] nuevo.png", vistas[3]);
        }

        [Fact]
        public void A_tap_opens_the_photo_next_and_previous_move_through_the_list_and_it_opens_again()
        {
            using var d = new Device();
            Fotos(d, "Album", "a.png", "b.mp4");

            string printed = d.Run(ElegirAlbum.Concat(new[] { "back", "wait 2", "tap filter.png", "pick Ordenar por 1",
                "row ItemsListView 0", "show", "tap Siguiente", "show", "tap Anterior", "back", "row ItemsListView 0", "show" }).ToArray());

            string[] visor = printed.Split(" (ViewImgVideos) ==");
            Assert.Equal(4, visor.Length);
            Assert.Contains("imagen Image: " + Path.Combine(d.Home, "Album", "a.png"), visor[1]);
            Assert.Contains("play: " + Path.Combine(d.Home, "Album", "b.mp4"), visor[1]);
            Assert.Contains("nombre Label: b.mp4", visor[2]);
            Assert.Contains("imagen Image: " + Path.Combine(d.Home, "Album", "a.png"), visor[3]);
            //not among the files found (none yet in this process)
            Assert.Null(CoreImage.Instance.GetArchivo(new Foto { Origen = "Local", ID = Path.Combine(d.Home, "Album", "a.png") }));
            Assert.Null(CoreImage.Instance.GetArchivo(new Foto { Origen = "OneDrive", ID = "nube" }));
        }

        [Fact]
        public async Task Play_on_shows_the_photo_on_the_other_device_and_the_viewer_follows_there_also_to_a_OneDrive_photo()
        {
            using var b = new Device();
            await using var sb = await b.Servers();
            using var a = new Device();
            await using var sa = await a.Servers();
            Fotos(a, "Album", "a.png", "b.png");
            Fotos(a, Path.Combine("servers", "onedrive", "Pictures", "Camera Roll"), "c.png");

            Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.9");
            var otro = Task.Run(() => b.Run(new[] { "tap Aceptar" }.Concat(Atender).Concat(new[] { "wait 40", "show" }).ToArray()));
            await Atiende("127.0.0.9");
            Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.8");
            a.Run(ElegirAlbum.Concat(new[] { "toggle Usar música de OneDrive", "back", "back" }).Concat(ElegirOtro).Concat(new[] { "row listado 1", "wait 3", "tap filter.png", "pick Ordenar por 1",
                "menu ItemsListView 0 Opciones", "Reproducir en...", "wait 2", "tap Siguiente", "wait 2", "tap Siguiente", "wait 3" }).ToArray());

            string alli = await otro;
            Assert.True(File.Exists(Path.Combine(b.Home, "files", "ImageUniv", "a.png")));
            Assert.True(File.Exists(Path.Combine(b.Home, "files", "ImageUniv", "b.png")));
            Assert.Contains("imagen Image: " + Path.Combine(b.Home, "files", "ImageUniv", "c.png"), Ultima(alli, "ViewImgVideos"));//a OneDrive photo, fetched here and sent
        }

        [Fact]
        public async Task The_other_devices_gallery_lists_its_photos_and_opens_them_from_it()
        {
            using var b = new Device();
            await using var sb = await b.Servers();
            using var a = new Device();
            await using var sa = await a.Servers();
            Fotos(b, "Album", "remota.png");

            Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.9");
            var otro = Task.Run(() => b.Run(ElegirAlbum.Concat(new[] { "back", "wait 2", "back" }).Concat(Atender).Concat(new[] { "wait 25" }).ToArray()));
            await Atiende("127.0.0.9");
            Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.8");
            string printed = a.Run(new[] { "tap Aceptar" }.Concat(ElegirOtro).Concat(new[] { "row listado 1", "flyout", "row menu 1", "wait 3", "show",
                "row ItemsListView 0", "wait 1", "show" }).ToArray());
            await otro;

            Assert.Contains("[0] remota.png", Ultima(printed, "ImageHomeRemote"));
            Assert.Contains("imagen Image: http://127.0.0.9:11003/fotos/item/" + Uri.EscapeDataString(Path.Combine(b.Home, "Album", "remota.png")), printed);
        }

        [Fact]
        public async Task Settings_store_the_switches_and_the_folders_and_the_gallery_follows_a_deleted_one()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            Fotos(d, "Album", "local.png");
            Fotos(d, Path.Combine("servers", "onedrive", "Viajes"), "viaje.jpeg");
            Directory.CreateDirectory(Path.Combine(d.Home, "servers", "onedrive", "TVOnlineUniv"));//the app's own folder, first in the drive

            string printed = d.Run(ElegirAlbum.Concat(new[] { "toggle Permitir duplicados", "toggle Usar música de OneDrive",
                "tap Añadir 1", "row ll 1", "tap Seleccionar", "tap Añadir 1", "row ll 1", "tap Seleccionar", "show", "back", "wait 3", "show",
                "flyout", "row menu 2", "row llocal 0", "Aceptar", "back", "refresh ItemsListView", "wait 3", "show" }).ToArray());

            Assert.DoesNotContain("crash", printed);
            Assert.Contains("llocal ListView (1 rows)\n  [0] " + Path.Combine(d.Home, "Album"), printed);
            Assert.Contains("ll ListView (1 rows)\n  [0] OneDrive://Viajes/", printed);
            string[] galerias = printed.Split("== Mis fotos (ImageHome) ==");
            Assert.Contains("local.png", galerias[^2]);
            Assert.Contains("viaje.jpeg", galerias[^2]);
            Assert.DoesNotContain("local.png", galerias[^1]);
            Assert.Contains("viaje.jpeg", galerias[^1]);
            string preferencias = File.ReadAllText(Path.Combine(d.Home, "preferences.json"));
            Assert.Contains("\"MusicDuplicados\": true", preferencias);
            Assert.Contains("\"ImageConectarOneDrive\": true", preferencias);
        }

        [Fact]
        public void A_photo_in_two_chosen_folders_leaves_the_gallery_whole()
        {
            using var d = new Device();
            Fotos(d, "Album", "playa.png");
            Fotos(d, Path.Combine("Album", "sub"), "rio.png");

            string galeria = Ultima(d.Run(ElegirAlbum.Concat(new[] { "tap Añadir", "row ll 0", "row ll 1", "tap Seleccionar", "back", "wait 3", "show" }).ToArray()), "ImageHome");

            Assert.Contains("ItemsListView ListView (2 rows)", galeria);
            Assert.Contains("rio.png", galeria);
        }
    }
}
