using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using PrineTor.Resx;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The EPG through the host: the daily refresh, the grid, a programme's detail, watching from it and the calendar reminder.</summary>
    public class EPGJobsTests
    {
        static readonly string[] Paises = { "tap Aceptar", "row listado 0", "Aceptar", "toggle listado 1", "tap Guardar", "Aceptar" };
        static readonly string[] Parrilla = { "tap menu.png", "row listado 3", "wait 1" };

        /// <summary>An external XMLTV source on a local server: dos.es (in no list) airs "Cine" now; VECES counts its downloads.</summary>
        static HttpListener Xmltv(out string url, int[] veces)
        {
            var ahora = DateTimeOffset.UtcNow;
            string xml = "<?xml version=\"1.0\"?><tv><channel id=\"dos.es\"><display-name>Canal Dos</display-name></channel>"
                + $"<programme start=\"{Device.Xmltv(ahora.AddMinutes(-30))}\" stop=\"{Device.Xmltv(ahora.AddMinutes(60))}\" channel=\"dos.es\"><title>Cine</title><desc>De dos</desc></programme></tv>";
            var http = Device.Serve(out url, ruta =>
            {
                veces[0]++;
                return xml;
            });
            url += "guia.xml";
            return http;
        }

        [Fact]
        public async Task The_guide_is_refreshed_at_most_once_a_day_from_the_server_and_each_external_source_a_dead_one_passed_over()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            var veces = new int[1];
            using var http = Xmltv(out string url, veces);
            using var rota = Device.Serve(out string muerta, ruta => null);
            var epg = DependencyService.Get<ISQLite>().GetConnection("epg.bbdd");
            await epg.CreateTableAsync<EPGExterno>();
            await epg.InsertAsync(new EPGExterno { Name = "Rota", Url = muerta + "guia.xml" });//a source that answers 404, read first
            Assert.True(await DatosBBDD.AddEPGExterno("Mi guia", url));
            d.Guide(("RTP 1", "Programa de dia"));

            Assert.Matches(@"RTP 1 \| menu.png \| \d+% \| Programa de dia", d.Run(Paises.Append("show").ToArray()));
            d.Guide(("RTP 1", "Otro"));
            string grid = d.Run(new[] { "row listado 0", "wait 1" }.Concat(Parrilla).Append("show").ToArray());

            Assert.Contains("RTP 1 | https://127.0.0.1:", grid);
            Assert.Contains("| Programa de dia |", grid);
            Assert.Contains("| Cine |", grid);
            Assert.DoesNotContain("Otro", grid);
            Assert.Equal(2, veces[0]);
        }

        [Fact]
        public async Task With_no_channel_in_the_guide_the_grid_says_so()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            File.WriteAllText(Path.Combine(d.Home, "servers", "epg.xml"), "<epg></epg>");

            Assert.Contains("alert: TV Online Univ - " + AppResources.SinCanalesConEPGTxt, d.Run(Paises.Concat(Parrilla).ToArray()));

            d.Start(() => new PrineTor.PageXaml.EPGPage());
            Assert.DoesNotContain("unknown command", d.Do("Aceptar"));//the alert of its first appearance
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.Navigation.PushAsync(new ContentPage()));
            Assert.DoesNotContain(AppResources.SinCanalesConEPGTxt, d.Do("back"));//back on it, the guide is not loaded again
        }

        [Fact]
        public async Task A_first_tap_shows_the_programme_and_a_second_plays_its_channel_or_says_it_is_not_in_the_lists()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            using var http = Xmltv(out string url, new int[1]);
            Assert.True(await DatosBBDD.AddEPGExterno("Mi guia", url));
            d.Guide(("RTP 1", "Programa de dia"));

            string p = d.Run(Paises.Concat(Parrilla).Concat(new[] { "menu listamain 0 Programa de dia", "show", "menu listamain 1 Cine", "show",
                "menu listamain 1 Cine", "Aceptar", "menu listamain 0 Programa de dia", "menu listamain 0 Programa de dia", "wait 1", "show", "back", "show" }).ToArray());

            string[] pasos = p.Split("== EPG (EPGPage) ==");
            Assert.Contains("epgTitulo Label: Programa de dia(RTP 1)", pasos[1]);
            Assert.Contains("epgFecha Label: 0:00 - 0:00", pasos[1]);
            Assert.Contains("epgDescripcion Label: Todo el dia.", pasos[1]);
            Assert.Contains("epgTitulo Label: Cine(dos.es)", pasos[2]);
            Assert.Contains("epgDescripcion Label: De dos", pasos[2]);
            Assert.Contains("alert: TV Online Univ - " + AppResources.canalnodisponible, pasos[2]);
            Assert.Contains("play: https://tv.example/pt/rtp1.m3u8", pasos[2]);
            Assert.Contains("listamain ListView", pasos[3]);
        }

        [Fact]
        public async Task The_calendar_button_and_a_channel_schedule_write_the_programme_to_the_calendar()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            d.Guide(("RTP 1", "Programa de dia"));
            Environment.SetEnvironmentVariable("TZ", "Europe/Madrid");//the phone's time is not UTC
            DateTime Hoy() => TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Europe/Madrid").Date;
            var dias = new[] { Hoy(), Hoy() };

            d.Run(Paises.Concat(Parrilla).Concat(new[] { "menu listamain 0 Programa de dia", "tap " + AppResources.btaddcalendar, "Aceptar", "wait 1",
                "back", "menu listado 0 menu.png", AppResources.GuiadeProgramacion, "wait 1", "row epgcanal 1", "Aceptar", "wait 1" }).ToArray());
            Environment.SetEnvironmentVariable("TZ", null);
            dias[1] = Hoy();//the run may have crossed midnight

            var citas = Directory.GetFiles(Path.Combine(d.Home, "calendar"), "*.ics").Select(File.ReadAllText).ToList();
            Assert.Equal(2, citas.Count);
            Assert.Contains(citas, c => dias.Any(dia => c.Contains("DTSTART:" + dia.ToString("yyyyMMdd") + "T000000")) && c.Contains("LOCATION:RTP 1"));
            Assert.Contains(citas, c => dias.Any(dia => c.Contains("DTSTART:" + dia.AddDays(1).ToString("yyyyMMdd") + "T000000")) && c.Contains("SUMMARY:Programa de dia"));
        }
    }
}
