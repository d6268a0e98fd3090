using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Identity.Client.Extensibility;
using PrineTor.Droid.Services;
using PrineTor.Helpers;
using PrineTor.MusicUniv.ViewModels;
using PrineTor.Resx;
using TVOnlinePlatform.DataModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>OneDrive in Sincronizacion, the Smart TV pairing and the music remote through the account, each device a start of its own.</summary>
    public class NubeJobsTests : IDisposable
    {
        // a fresh start to the TV section (the first-start country question put aside), then Configuración
        static readonly string[] Inicio = { "tap Aceptar", "row listado 0", "Aceptar", "tap Cancelar", "flyout", "row listado 12" };
        static readonly string[] Sincronizacion = Inicio.Concat(new[] { "row listado 1", "tap Iniciar sesión en OneDrive", "wait 2" }).ToArray();

        public void Dispose() { Environment.SetEnvironmentVariable("PRINETOR_IP", null); Xamarin.controlRemotoNube.deviceId = null; }

        // the second device, on the same servers as the first
        static Device Otro()
        {
            string servidor = Settings.ServidorApp, graph = Settings.UrlGraph, login = Settings.UrlLogin;
            var b = new Device();
            Settings.ServidorApp = servidor;
            Settings.UrlGraph = graph;
            Settings.UrlLogin = login;
            return b;
        }

        static string[] Con(string[] inicio, params string[] mas) { return inicio.Concat(mas).ToArray(); }

        [Fact]
        public async Task OneDrive_backup_icons_and_shared_links_reach_another_device()
        {
            using var a = new Device();
            await using var s = await a.Servers();
            string icono = Path.Combine(a.Home, "icono.png");
            File.WriteAllText(icono, "img");
            using var b = Otro();

            string enviado = a.Run(Con(new[] { "tap Aceptar", "row listado 0", "Aceptar", "tap Cancelar" },
                "flyout", "row listado 0", "pick asunto 0", "type Nombre Mio", "type URI http://tv/mio", "pick selectorEPG 0", "tap Guardar", "wait 1",
                "flyout", "row listado 0", "pick asunto 5", icono, "wait 1",
                "flyout", "row listado 12", "row listado 1", "tap Iniciar sesión en OneDrive", "wait 2", "tap Subir a OneDrive", "Aceptar",
                "tap Sincronizar logos", "Aceptar", "toggle Compartir canales", "wait 2", "tap Compartir enlace público", "wait 2",
                "tap Compartir con contraseña", "type Entry clave", "tap Recibir con contraseña", "wait 2"));
            string[] enlaces = enviado.Split('\n').Where(l => l.StartsWith("share: ")).Select(l => l.Substring(7).Trim()).ToArray();
            Assert.Equal(2, enlaces.Length);
            string add = "flyout\nrow listado 0\npick asunto 4\ntype Nombre ";

            string recibido = b.Run(Con(Sincronizacion, "tap Bajar de OneDrive", "Aceptar", "tap Sincronizar logos", "Aceptar", "tap Cerrar sesión", "show", "back", "back", "show",
                add + "Publica", "type URI " + enlaces[0], "tap Guardar", "wait 2",
                add + "Privada", "type URI " + enlaces[1], "tap Guardar", "Aceptar",
                add + "Privada", "type URI " + enlaces[1], "type pass clave", "tap Guardar", "wait 2"));

            Assert.Contains("alert: OneDrive - " + AppResources.NubesyncFotosOk, recibido);
            Assert.Contains("Button: " + AppResources.btinitnube, recibido.Substring(recibido.LastIndexOf("(Sincronizacion)")));//signed out
            Assert.Contains("| Mio |", recibido.Substring(recibido.IndexOf("(HubPage)")));//the grid follows the backup brought down
            Assert.True(File.Exists(Path.Combine(b.Home, "iconos", "icono.png")));
            Assert.Single(await DatosBBDD.getCanListas(), c => c.Nombre == "Mio" && c.IDLista == 0);
            Assert.Contains(AppResources.urlrequierepass, recibido);
            var listas = await DatosBBDD.getListas();
            Assert.Equal(new[] { "Privada", "Publica" }, listas.Select(l => l.Nombre).OrderBy(n => n));
            var canales = await DatosBBDD.getCanListas();
            Assert.All(listas, l => Assert.Single(canales, c => c.Nombre == "Mio" && c.IDLista == l.ID));
        }

        [Fact]
        public async Task Sharing_turned_on_with_OneDrive_gone_leaves_the_page_working()
        {
            using var d = new Device();
            var s = await d.Servers();
            d.Run(Sincronizacion);
            await s.DisposeAsync();//signed in, then the cloud can't be reached

            string printed = d.Run("row listado 0", "tap Cancelar", "flyout", "row listado 12", "row listado 1", "toggle Compartir canales", "wait 2", "show");

            Assert.DoesNotContain("crash", printed);
            Assert.Contains("Button: " + AppResources.btSharePublic, printed);
        }

        [Fact]
        public async Task Smart_TV_pairing_without_a_licence_sends_to_the_store()
        {
            using var d = new Device();
            await using var s = await d.Servers();

            string printed = d.Run(Con(Inicio, "row listado 1", "tap " + AppResources.btiniTV, "Aceptar", "show"));

            Assert.Contains("alert: " + AppResources.Tienda + " - " + AppResources.getDaysTV, printed);
            Assert.DoesNotContain(AppResources.DescSmartTV, printed);
        }

        [Fact]
        public async Task Music_remote_through_the_account_acts_on_the_other_player()
        {
            using var a = new Device();
            await using var s = await a.Servers();
            using var b = Otro();
            Settings.IdRemoto = "0";//listed first
            Directory.CreateDirectory(Path.Combine(b.Home, "Music"));
            foreach (string tema in new[] { "uno", "dos", "tres" }) File.WriteAllText(Path.Combine(b.Home, "Music", tema + ".mp3"), "x");
            Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.5");
            b.Run(Con(Sincronizacion, "back", "back", "back"));

            var reproductor = Task.Run(() => b.Run("row listado 2", "wait 2", "row ItemsListView 0", "wait 40"));
            await Task.Delay(5000);
            Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.4");
            string mando = a.Run(Con(Sincronizacion, "back", "back", "back", "row listado 2", "wait 1", "flyout", "row ListViewMenu 3",
                "tap " + AppResources.Musicbtselecremoto, "tap " + AppResources.cuentaMicrosoft, "wait 2", "row listado2 0", "show",
                "tap " + AppResources.MusicNext, "wait 4", "tap " + AppResources.MusicPause, "wait 4", "tap " + AppResources.MusicAleatorio, "wait 4"));
            string reproducido = await reproductor;

            Assert.DoesNotContain("disabled:", mando);
            Assert.Equal(2, reproducido.Split('\n').Where(l => l.StartsWith("play: ")).Distinct().Count());
            Assert.Contains("pause: ", reproducido);
            Assert.True(Preferences.Get("MusicAleatorio", false));
        }

        [Fact]
        public async Task Remote_buttons_wait_for_the_request_and_shuffle_turns_on_then_off()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            DependencyService.Register<ICustomWebUi, MicrosoftAccount>();
            App.PCA = MicrosoftAccount.Build();
            Xamarin.controlRemotoNube.deviceId = "otro";
            var mando = new DispositivoRemotoViewModel();

            mando.BTaleatorio.Execute(null);
            mando.BTaleatorio.Execute(null);//still busy sending the first: ignored
            for (int i = 0; i < 100 && mando.Busy; i++) await Task.Delay(100);
            string peticiones = Path.Combine(d.Home, "servers", "onedrive", "TVOnlineUniv", "remotos", "otro");
            Assert.Equal(new[] { "aleatorioon" }, Directory.GetFiles(peticiones).Select(File.ReadAllText));
            mando.BTaleatorio.Execute(null);
            for (int i = 0; i < 100 && Directory.GetFiles(peticiones).Length < 2; i++) await Task.Delay(100);
            Assert.Equal(new[] { "aleatorioon", "aleatoriooff" }, Directory.GetFiles(peticiones).OrderBy(f => f).Select(File.ReadAllText));
        }
    }
}
