using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using PrineTor.Droid.Services;
using PrineTor.Helpers;
using PrineTor.ImageUniv.Models;
using PrineTor.ImageUniv.Services;
using PrineTor.ImageUniv.Views;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Services;
using PrineTor.MusicUniv.Views;
using PrineTor.PageXaml;
using PrineTor.Resx;
using TV_Universal;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>Devices: this one (A) is 127.0.0.2; the other (B, "tele") is 127.0.0.3, a start of its own with remote control on, kept alive by its waits.</summary>
    public class DispositivosTests : IDisposable
    {
        static readonly string[] Canales = { "tap Aceptar", "row listado 0", "Aceptar", "toggle listado 1", "tap Guardar", "Aceptar" };

        public DispositivosTests() { Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.2"); }

        public void Dispose() { Environment.SetEnvironmentVariable("PRINETOR_IP", null); }

        static void En(Device d) { Environment.SetEnvironmentVariable("PRINETOR_HOME", d.Home); }

        // B on the same servers as A, answering requests once its TV section has started; with CUENTA, signed in to OneDrive in an earlier start
        static async Task<Task<string>> Tele(Device b, Device a, int segundos, bool cuenta = false)
        {
            En(a);
            string servidor = Settings.ServidorApp, graph = Settings.UrlGraph, login = Settings.UrlLogin;
            En(b);
            Settings.ServidorApp = servidor;
            Settings.UrlGraph = graph;
            Settings.UrlLogin = login;
            Settings.controlRemoto = true;
            Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.3");
            if (cuenta) b.Run("tap Aceptar", "row listado 0", "Aceptar", "tap Cancelar", "flyout", "row listado 12", "row listado 1", "tap Iniciar sesión en OneDrive", "wait 2");
            var tele = Task.Run(() => b.Run("tap Aceptar", "row listado 0", "Aceptar", "tap Cancelar", "wait " + segundos, "show"));
            for (int i = 0; i < 100 && !Atiende("127.0.0.3"); i++) await Task.Delay(200);
            Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.2");
            En(a);
            return tele;
        }

        static bool Atiende(string ip)
        {
            try
            {
                using (var prueba = new TcpClient()) prueba.Connect(ip, 11001);
                return true;
            }
            catch (SocketException) { return false; }
        }

        [Fact]
        public async Task Conectividad_stores_its_switches_shows_this_code_and_its_QR_takes_requests_only_while_allowed_and_a_typed_code_becomes_a_known_device()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            d.StartApp();
            string Hacer(params string[] ordenes) => string.Concat(ordenes.Select(d.Do));
            string printed = Hacer(Canales.Skip(1).Concat(new[] { "flyout", "row listado 12", "row listado 0", "toggle Permitir control remoto", "toggle Usar datos móviles", "show",
                "tap " + AppResources.qrcode, "show", "back" }).ToArray());
            bool atendia = Atiende("127.0.0.2");
            printed += Hacer("toggle Permitir control remoto", "type \"Escriba el código\" tvonlineunivlocal127.0.0.3#tele", "tap Guardar", "Aceptar",
                "tap Dispositivos conocidos", "show", "row listado 0", "Aceptar", "wait 1", "show");
            Assert.True(atendia);
            Assert.False(Atiende("127.0.0.2"));//switched off: no more requests
            Assert.Contains("Label: tvonlineunivlocal127.0.0.2#", printed);
            Assert.Contains("ZXingBarcodeImageView: qr:tvonlineunivlocal127.0.0.2#", printed);
            Assert.Contains("] icon.png | tele", printed);
            Assert.EndsWith("listado ListView (0 rows)", printed.Substring(0, printed.LastIndexOf("publi")).Trim());
            Assert.False(Settings.controlRemoto);
            Assert.False(Settings.Conexion);
            Assert.Equal("127.0.0.3", Settings.RecordarUltimoRemotoD);
        }

        [Fact]
        public async Task The_device_picker_lists_the_account_and_LAN_devices_and_a_channel_sent_to_one_plays_there()
        {
            using var b = new Device();
            using var a = new Device();
            await using var s = await a.Servers();
            App.PCA = MicrosoftAccount.Build();
            var tele = await Tele(b, a, 15, cuenta: true);
            a.StartApp();
            foreach (string orden in Canales.Skip(1)) a.Do(orden);
            a.Do("menu listado 0 menu.png");
            a.Do(AppResources.playremote);
            string lista = "";
            for (int i = 0; i < 100 && !(lista.Contains("| 127.0.0.2") && lista.Contains("| 127.0.0.3")); i++) { await Task.Delay(100); lista = a.Do("show"); }
            string fila = lista.Split('\n').First(l => l.Contains("| 127.0.0.3"));
            a.Do("row listado " + fila.Substring(fila.IndexOf('[') + 1, fila.IndexOf(']') - fila.IndexOf('[') - 1));

            Assert.Contains("play: https://tv.example/pt/rtp1.m3u8", await tele);
            Assert.Equal("127.0.0.3", Settings.RecordarUltimoRemotoD);
            Assert.Contains("| 127.0.0.2", lista);//this device, listed only through the account
            string cuenta = File.ReadAllText(Path.Combine(a.Home, "servers", "onedrive", "TVOnlineUniv", "devices.prinetor"));
            Assert.Contains("<ip>127.0.0.2</ip>", cuenta);
            Assert.Contains("<ip>127.0.0.3</ip>", cuenta);
        }

        [Fact]
        public async Task Play_on_another_device_from_the_tile_menu_goes_to_the_remembered_device()
        {
            using var b = new Device();
            using var a = new Device();
            await using var s = await a.Servers();
            Settings.RecordarUltimoRemotoN = "tele";
            Settings.RecordarUltimoRemotoD = "127.0.0.3";
            var tele = await Tele(b, a, 12);
            string printed = a.Run(Canales.Concat(new[] { "menu listado 1 menu.png", AppResources.playremote, "wait 2" }).ToArray());

            Assert.DoesNotContain("(DispositivosCloud)", printed);
            Assert.Contains("play: https://tv.example/pt/rtp2.m3u8", await tele);
        }

        [Fact]
        public async Task A_recording_sent_to_a_device_shows_its_progress_and_lands_in_its_recordings()
        {
            using var b = new Device();
            using var a = new Device();
            await using var s = await a.Servers();
            Directory.CreateDirectory(Path.Combine(a.Home, "files", "grabaciones"));
            using (var grabacion = File.Create(Path.Combine(a.Home, "files", "grabaciones", "noticias.ts"))) grabacion.SetLength(400_000_000);
            await DatosBBDD.ActualizarGrabacion(new ArchivosVideo { NameFile = "noticias.ts", Alias = "Noticias" });
            var tele = await Tele(b, a, 20);
            string printed = a.Run(Canales.Concat(new[] { "flyout", "row listado 12", "row listado 0", "type \"Escriba el código\" tvonlineunivlocal127.0.0.3#tele", "tap Guardar", "Aceptar",
                "back", "back", "flyout", "row listado 13", "menu listado 0 Transferir", "tap Transferencias de grabaciones", "show", "wait 5" }).ToArray());
            await tele;

            Assert.Matches(@"\| Noticias \d+%", printed);
            Assert.Equal(400_000_000, new FileInfo(Path.Combine(b.Home, "files", "grabaciones", "noticias.ts")).Length);
            En(b);
            Assert.Single(await DatosBBDD.getDb().Table<ArchivosVideo>().ToListAsync(), g => g.Alias == "Noticias");
        }

        [Fact]
        public async Task Backup_sent_to_the_remembered_device_and_its_backup_brought_back()
        {
            using var b = new Device();
            await DatosBBDD.GuardarCanal("Canal de B", "http://127.0.0.1:9/b.m3u8", "Private", "Unknown", "null", "tv", "Private");
            using var a = new Device();
            await using var s = await a.Servers();
            Settings.RecordarUltimoRemotoN = "tele";
            Settings.RecordarUltimoRemotoD = "127.0.0.3";
            var tele = await Tele(b, a, 25);
            string printed = a.Run(Canales.Concat(new[] { "flyout", "row listado 12", "row listado 1", "tap Recibir copia de seguridad", "Aceptar", "back", "back", "show" }).ToArray());
            Assert.Contains(AppResources.OperacionCorrecta, printed);
            Assert.Contains("| Canal de B |", printed.Substring(printed.LastIndexOf("(HubPage)")));
            Assert.Contains(await DatosBBDD.getCanListas(), c => c.Nombre == "Canal de B");

            await DatosBBDD.GuardarCanal("Canal de A", "http://127.0.0.1:9/a.m3u8", "Private", "Unknown", "null", "tv", "Private");
            printed = a.Run("row listado 0", "flyout", "row listado 12", "row listado 1", "tap Enviar copia de seguridad", "Aceptar");
            Assert.Contains(AppResources.OperacionCorrecta, printed);
            string recibido = await tele;
            En(b);
            Assert.Contains(await DatosBBDD.getCanListas(), c => c.Nombre == "Canal de A");
            Assert.Contains("| Canal de A |", recibido.Substring(recibido.LastIndexOf("(HubPage)")));
        }

        [Fact]
        public async Task A_backup_sent_to_a_device_that_takes_no_requests_leaves_its_channels()
        {
            using var a = new Device();
            await DatosBBDD.GuardarCanal("Canal de A", "http://127.0.0.1:9/a.m3u8", "Private", "Unknown", "null", "tv", "Private");
            string copia = (await DatosBBDD.crearXMLBackup()).OuterXml;
            using var b = new Device();//127.0.0.2, remote control off
            RedP2P.ActivarServidorHttp();
            using var http = new HttpClient();
            HttpResponseMessage respuesta = null;
            for (int i = 0; i < 50 && respuesta == null; i++)
            {
                try { respuesta = await http.PostAsync("http://127.0.0.2:11003/backup", new StringContent(copia)); }
                catch (HttpRequestException) { await Task.Delay(100); }
            }

            Assert.False(respuesta.IsSuccessStatusCode);
            Assert.Empty(await DatosBBDD.getCanListas());
        }

        [Fact]
        public async Task Songs_queued_for_a_device_are_sent_in_turn_and_a_pending_one_can_be_cancelled()
        {
            Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.3");
            using var d = new Device();
            RedP2P.ActivarServidor();
            foreach (string tema in new[] { "uno", "dos" })
            {
                File.WriteAllBytes(Path.Combine(d.Home, tema + ".mp3"), new byte[100_000]);
                CoreMusic.Instance.listaCancionesEnviar.Add(new SendCancion { cancion = new Cancion { Path = Path.Combine(d.Home, tema + ".mp3"), NombreArchivo = tema + ".mp3", Titulo = tema }, IP = "127.0.0.3", Status = AppResources.MusicPending });
            }
            var elegida = new List<Cancion> { new Cancion { Titulo = "tres" } };
            RedP2P.cancionesSendShare = elegida;//chosen meanwhile, for the device picker
            d.Start(() => new SendSong());
            Assert.Contains("dos | " + AppResources.MusicPending, d.Do("show"));

            Assert.DoesNotContain("crash", d.Do("row lista 1") + d.Do("fuera"));//the sheet dismissed: nothing changes
            _ = CoreMusic.Instance.ProcesarSend();
            d.Do("row lista 0");
            d.Do(AppResources.si);
            await Task.Delay(2500);

            string musica = DependencyService.Get<PrineTor.Controls.dataphone>().GetMusicFolder();
            Assert.Equal(100_000, new FileInfo(Path.Combine(musica, "uno.mp3")).Length);
            Assert.False(File.Exists(Path.Combine(musica, "dos.mp3")));
            Assert.Empty(CoreMusic.Instance.listaCancionesEnviar);
            Assert.Empty(RedP2P.transferencias);
            Assert.Same(elegida, RedP2P.cancionesSendShare);//sending does not drop it
        }

        [Fact]
        public void A_photo_sent_through_the_device_picker_stays_shown_here()
        {
            using var d = new Device();
            d.Start(() => new ContentPage());
            App.mainNav = (NavigationPage)Application.Current.MainPage;
            var foto = new Foto { ID = "1", NombreArchivo = "foto.png", Path = Path.Combine(d.Home, "foto.png") };
            CoreImage.Instance.fotosBuscador.Clear();
            CoreImage.Instance.fotosBuscador.Add(foto);
            RedP2P.fotoSendShare = foto;
            App.mainNav.PushAsync(new AllDevicesRemotes());
            RedP2P.listado.Insert(0, new mensajeAnuncio { NombreDispositivo = "tele", direccion = "127.0.0.2" });

            d.Do("row listado 0");

            Assert.IsType<ViewImgVideos>(App.mainNav.CurrentPage);
        }
    }
}
