using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PrineTor.Helpers;
using PrineTor.PageXaml;
using PrineTor.Resx;
using TV_Universal;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The EPG lists (channels, a channel's schedule, on air now), the external guides' manager and another device's recordings.</summary>
    public class EPGListasTests
    {
        /// <summary>What the page shows once it shows TEXT (its load goes to the network), within 10 s.</summary>
        static string Ver(Device d, string text)
        {
            string shown = d.Do("show");
            for (int i = 0; i < 50 && !shown.Contains(text); i++) shown = d.Do("wait 0.2") + d.Do("show");
            return shown;
        }

        static async Task CanalConGuia(string nombre)
        {
            await DatosBBDD.InicializarApp();
            await DatosBBDD.GuardarCanal(nombre, "https://tv.example/es/la1.m3u8", "Generalista", "ES", nombre, "tv", "");
        }

        [Fact]
        public async Task The_EPG_channels_and_a_tiles_guide_open_a_schedule_only_with_EPG_days_and_the_toolbar_opens_on_air_now()
        {
            string sin;
            using (var gastado = new Device())
            {
                await using var servidores = await gastado.Servers();
                await CanalConGuia("La 1");
                Settings.dias_epg = 0;//where the app is once its free days are spent, on a later day
                sin = gastado.Run("tap Aceptar", "row listado 0", "Cancelar", "flyout", "row listado 15", "wait 5", "show", "row listado 0", "Aceptar",
                    "back", "menu listado 0 menu.png", AppResources.GuiadeProgramacion, "show");
            }
            using var d = new Device();//a new install, with the free days the app grants
            await using var s = await d.Servers();
            await CanalConGuia("La 1");
            string con = d.Run("tap Aceptar", "row listado 0", "Cancelar", "flyout", "row listado 15", "wait 5", "row listado 0", "wait 3", "show", "back", "tap " + AppResources.ahora, "show");

            Assert.Contains("| La 1", sin);
            Assert.Equal(2, sin.Split(AppResources.AccesoEPGCanal).Length - 1);//from the EPG list and from the tile's menu
            Assert.DoesNotContain("(ListaEPGCanal)", sin);
            Assert.Contains("== La 1 (ListaEPGCanal) ==", con);
            Assert.Contains("Telediario 1", con);
            Assert.Contains("== " + AppResources.ahora + " (ListaEPGCanal) ==", con);
        }

        [Fact]
        public async Task On_air_now_lists_every_channel_and_a_tap_plays_it()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            await CanalConGuia("La 1");
            d.Start(() => new ListaEPGCanal(string.Empty));
            string ahora = Ver(d, "| La 2 |");

            string fila = ahora.Split('\n').Single(l => l.Contains("| La 1 |")).Trim();
            string jugado = d.Do("row epgahora " + fila.Substring(1, fila.IndexOf(']') - 1));

            Assert.Contains("| La 2 |", ahora);
            Assert.Contains("play: https://tv.example/es/la1.m3u8", jugado + d.Do("show"));
        }

        [Fact]
        public async Task The_EPG_manager_lists_the_external_guides_keeps_one_on_dismiss_and_deletes_one()
        {
            using var d = new Device();
            var db = DependencyService.Get<ISQLite>().GetConnection("epg.bbdd");
            await db.CreateTableAsync<EPGExterno>();
            await db.InsertAsync(new EPGExterno { Name = "Mi guia", Url = "http://127.0.0.1:1/guia.xml" });
            await db.InsertAsync(new EPGExterno { Name = "Otra", Url = "http://127.0.0.1:1/otra.xml" });
            d.Start(() => new GestorEPG());
            Assert.Contains("Mi guia | http://127.0.0.1:1/guia.xml", Ver(d, "Mi guia"));

            d.Do("row listado 0");
            Assert.DoesNotContain("crash", d.Do("back"));//dismissed: both stay
            d.Do("row listado 0");
            d.Do(AppResources.BotonEliminar);
            d.Do("Aceptar");
            string despues = d.Do("show");
            for (int i = 0; i < 50 && despues.Contains("Mi guia"); i++) despues = d.Do("wait 0.2") + d.Do("show");

            Assert.DoesNotContain("Mi guia", despues);
            Assert.Equal("Otra", Assert.Single(await DatosBBDD.ReadEPGExterno()).Name);
        }

        [Fact]
        public async Task Another_devices_recordings_are_listed_and_one_is_played_streamed_from_it()
        {
            Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.10");
            try
            {
                using var d = new Device();
                bool Refrescando(GrabacionesRemotas p) => ((Grid)p.Content).Children.OfType<ListView>().Single().IsRefreshing;
                var sinDispositivo = new GrabacionesRemotas();
                d.Start(() => sinDispositivo);
                d.Do("Aceptar");
                Assert.Contains(AppResources.seleccionarDispositivo, d.Do("refresh listado"));
                d.Do("Aceptar");
                Assert.False(Refrescando(sinDispositivo));//no device: the pull stops
                string grabaciones = Path.Combine(FileSystem.AppDataDirectory, "grabaciones");
                Directory.CreateDirectory(grabaciones);
                File.WriteAllText(Path.Combine(grabaciones, "noticias.ts"), "grabacion");
                var db = DependencyService.Get<ISQLite>().GetConnection("tvonline.bbdd");
                await db.CreateTableAsync<ArchivosVideo>();
                await db.InsertAsync(new ArchivosVideo { NameFile = "noticias.ts", Alias = "Noticias" });
                await DatosBBDD.getListaEPGExternCompleto();//the guide's tables, as the Home's EPG refresh leaves them
                RedP2P.ActivarServidorHttp();
                RedP2P.servidor = new mensajeAnuncio { NombreDispositivo = "tele", direccion = "127.0.0.10" };
                var http = new System.Net.Http.HttpClient();
                for (int i = 0; i < 50; i++) try { await http.GetStringAsync("http://127.0.0.10:11003/records"); break; } catch (Exception) { await Task.Delay(100); }
                var pagina = new GrabacionesRemotas();
                d.Start(() => pagina);
                Assert.Contains("[0] grabacion.png | Noticias", Ver(d, "Noticias"));
                d.Do("refresh listado");
                Assert.Contains("[0] grabacion.png | Noticias", Ver(d, "Noticias"));
                Assert.False(Refrescando(pagina));

                string jugado = d.Do("row listado 0") + d.Do("show") + d.Do("back") + d.Do("row listado 0") + d.Do("show");

                Assert.Equal(2, jugado.Split("play: http://127.0.0.10:11003/records/item/noticias.ts").Length - 1);//the same row twice
            }
            finally
            {
                var web = typeof(RedP2P).GetField("web", BindingFlags.NonPublic | BindingFlags.Static);
                ((ServerWeb)web.GetValue(null))?.parar.Cancel();
                web.SetValue(null, null);
                Environment.SetEnvironmentVariable("PRINETOR_IP", null);
            }
        }
    }
}
