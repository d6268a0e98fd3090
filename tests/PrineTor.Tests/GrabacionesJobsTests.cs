using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net;
using System.Threading.Tasks;
using PrineTor.Resx;
using TV_Universal.Data;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>Recording from the EPG grid, the timers, the local recordings and the transfers, through the host.</summary>
    public class GrabacionesJobsTests
    {
        /// <summary>A local server: the XMLTV guide at /guia.xml (programmes given in minutes from now), and an endless stream anywhere else.</summary>
        static HttpListener Emisora(out string url, params (string titulo, int desde, int hasta)[] programas)
        {
            var ahora = DateTimeOffset.UtcNow;
            ahora = ahora.AddTicks(-(ahora.Ticks % TimeSpan.TicksPerMinute));//on the minute, as the grid's record dialog counts
            string xml = "<?xml version=\"1.0\"?><tv><channel id=\"uno.es\"><display-name>Canal Uno</display-name></channel>"
                + string.Concat(programas.Select(p => $"<programme start=\"{Device.Xmltv(ahora.AddMinutes(p.desde))}\" stop=\"{Device.Xmltv(ahora.AddMinutes(p.hasta))}\" channel=\"uno.es\"><title>{p.titulo}</title></programme>"))
                + "</tv>";
            return Device.Serve(out url, ruta => ruta == "/guia.xml" ? xml : null, "TS;");
        }

        // Home → TV (its first-visit country question dismissed) → flyout → Grabaciones
        static readonly string[] AGrabaciones = { "tap Aceptar", "row listado 0", "Aceptar", "tap Cancelar", "flyout", "row listado 13", "wait 1" };

        [Fact]
        public async Task From_the_grid_a_programme_on_air_records_what_remains_and_a_future_one_becomes_a_timer_that_records_at_its_start()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            using var http = Emisora(out string url, ("Noticias", -1, 2), ("Deportes", 2, 4));//on air, 60-120 s left; then the next, recorded at its start
            await DatosBBDD.GuardarCanal("Canal Uno", url + "uno.ts", "Noticias", "ES", "uno.es", "tv", null);
            Assert.True(await DatosBBDD.AddEPGExterno("Mi guia", url + "guia.xml"));
            string p = d.Run("tap Aceptar", "row listado 0", "Aceptar", "tap Cancelar", "flyout", "row listado 3", "wait 1",
                "menu listamain 3 Noticias", "tap Añadir temporizador", "tap Grabar", "menu listamain 3 Deportes", "tap Añadir temporizador", "tap Grabar", "Aceptar",
                "back", "flyout", "row listado 13", "wait 126", "refresh listado", "wait 1", "show", "row listado 0");
            Assert.Contains(AppResources.timerlisto, p);
            Assert.Contains("| Deportes - ", p);//the timer recorded at its start
            Assert.Contains("play: file://", p);//the programme on air was recorded only until its end, so it plays
            Assert.DoesNotContain(AppResources.IsRecording, p);
            Assert.Contains(Directory.GetFiles(TV_Universal.grabar.GestorGrabaciones.carpeta), f => File.ReadAllText(f).StartsWith("TS;TS;"));//what the channel sent
        }

        [Fact]
        public async Task Timers_are_listed_and_one_is_deleted_after_confirming()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            await DatosBBDD.addTimer(new TimerGrabacionFutura { Id = "t1", Titulo = "Cine - mañana", Url = "http://127.0.0.1:9/cine.ts", Start = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds(), Duracion = 60 });
            string p = d.Run(AGrabaciones.Concat(new[] { "tap Temporizadores", "show", "row listado 0", "yes", "wait 1", "show" }).ToArray());
            Assert.Contains("| Cine - mañana", p);
            Assert.Contains(AppResources.seguroBorrarGrabacion, p);
            Assert.EndsWith(AppResources.SinListas, p.Substring(0, p.LastIndexOf("publi")).Trim());
            Assert.Empty(await DatosBBDD.getTimers());
        }

        [Fact]
        public async Task Local_recordings_are_listed_renamed_measured_shared_played_deleted_and_one_recording_is_stopped()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            using var http = Emisora(out string url);
            Directory.CreateDirectory(TV_Universal.grabar.GestorGrabaciones.carpeta);
            File.WriteAllBytes(Path.Combine(TV_Universal.grabar.GestorGrabaciones.carpeta, "noticias.ts"), new byte[3 * 1024 * 1024]);
            await DatosBBDD.ActualizarGrabacion(new ArchivosVideo { NameFile = "noticias.ts", Alias = "Noticias" });
            var db = DatosBBDD.getDb();//the timer is left for the app's start to run: a recording with no end
            await db.CreateTableAsync<TimerGrabacionFutura>();
            await db.InsertAsync(new TimerGrabacionFutura { Id = "t1", Titulo = "Directo", Url = url + "uno.ts", Start = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Duracion = 0 });
            string p = d.Run(AGrabaciones.Concat(new[] { "row listado 1", "Aceptar", "Sí", "wait 1", "row listado 1", "back", "show",
                "menu listado 1 Cambiar nombre", "Parado", "wait 1", "show", "row listado 1", "back", "menu listado 0 Cambiar nombre", "Cancelar", "show",
                "menu listado 0 Cambiar nombre", "Telediario", "show", "menu listado 1 Propiedades", "Aceptar", "menu listado 1 Exportar", "row listado 1", "back",
                "menu listado 0 Eliminar", "Sí", "show" }).ToArray());

            string[] vistas = p.Split("(ListadoGrabaciones) ==");
            Assert.Equal(2, p.Split(AppResources.seguroPararGrabacion).Length);//asked once
            Assert.Equal(2, Regex.Matches(p, @"play: file://\S+/grabaciones/\d{8}_\d{6}_\w{6}\.ts").Count);//stopped, it plays, and so it does once renamed
            Assert.Contains("[1] grabacion.png | Parado", vistas[2]);
            Assert.Contains("[0] grabacion.png | Noticias", vistas[3]);//a cancelled rename keeps the name
            Assert.Contains("[1] grabacion.png | Telediario", p);
            Assert.Contains("Grabación: Telediario - Tamaño: 3MB", p);
            Assert.Contains("grabaciones/noticias.ts (Telediario)", p);
            Assert.Contains("play: file://" + TV_Universal.grabar.GestorGrabaciones.carpeta + "/noticias.ts", p);
            Assert.Equal(new[] { "noticias.ts" }, Directory.GetFiles(TV_Universal.grabar.GestorGrabaciones.carpeta).Select(Path.GetFileName));
            Assert.EndsWith("[0] grabacion.png | Telediario  (menu: Exportar, Transferir, Cambiar nombre, Eliminar, Propiedades)", p.Substring(0, p.LastIndexOf("publi")).Trim());
        }

        [Fact]
        public async Task A_running_transfer_is_listed_and_cancelled()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            var transferencia = new Transferencias { Alias = "Peli", token = new System.Threading.CancellationTokenSource() };
            TV_Universal.RedP2P.transferencias.Add(transferencia);
            d.StartApp();
            foreach (var c in AGrabaciones.Skip(1)) d.Do(c);
            d.Do("tap Transferencias de grabaciones");
            Assert.Contains("| Peli", d.Do("show"));
            d.Do("row listado 0");
            d.Do("no");
            Assert.False(transferencia.token.IsCancellationRequested);
            d.Do("row listado 0");//the same row again
            d.Do("yes");
            Assert.True(transferencia.token.IsCancellationRequested);
        }
    }
}
