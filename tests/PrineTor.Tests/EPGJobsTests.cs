using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using PrineTor.Resx;
using TVOnlinePlatform.DataModel;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The EPG through the host: the daily refresh, the grid, a programme's detail, watching from it and the calendar reminder.</summary>
    public class EPGJobsTests
    {
        static readonly string[] Paises = { "tap Aceptar", "row listado 0", "Aceptar", "toggle listado 1", "tap Guardar", "Aceptar" };
        static readonly string[] Parrilla = { "tap menu.png", "row listado 3", "wait 1" };

        /// <summary>The back end's guide: RTP 1 (a channel of the chosen country) with one programme all day.</summary>
        static void GuiaServidor(Device d, string programa)
        {
            File.WriteAllText(Path.Combine(d.Home, "servers", "epg.xml"), "<epg><programa><canal>RTP 1</canal><nombre>" + programa
                + "</nombre><inicio>00:00</inicio><fin>24:00</fin><imagen>rtp1.png</imagen><descripcion>Todo el dia.</descripcion></programa></epg>");
        }

        /// <summary>An external XMLTV source on a local server: dos.es (in no list) airs "Cine" now; VECES counts its downloads.</summary>
        static HttpListener Xmltv(out string url, int[] veces)
        {
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)libre.LocalEndpoint).Port + "/guia.xml";
            libre.Stop();
            var ahora = DateTimeOffset.UtcNow;
            string xml = "<?xml version=\"1.0\"?><tv><channel id=\"dos.es\"><display-name>Canal Dos</display-name></channel>"
                + $"<programme start=\"{ahora.AddMinutes(-30):yyyyMMddHHmmss} +0000\" stop=\"{ahora.AddMinutes(60):yyyyMMddHHmmss} +0000\" channel=\"dos.es\"><title>Cine</title><desc>De dos</desc></programme></tv>";
            var http = new HttpListener();
            http.Prefixes.Add(url.Replace("guia.xml", ""));
            http.Start();
            _ = Task.Run(async () =>
            {
                while (http.IsListening)
                {
                    var ctx = await http.GetContextAsync();
                    veces[0]++;
                    await ctx.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(xml));
                    ctx.Response.Close();
                }
            });
            return http;
        }

        [Fact]
        public async Task The_guide_is_refreshed_at_most_once_a_day_from_the_server_and_each_external_source()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            var veces = new int[1];
            using var http = Xmltv(out string url, veces);
            Assert.True(await DatosBBDD.AddEPGExterno("Mi guia", url));
            GuiaServidor(d, "Programa de dia");

            Assert.Matches(@"RTP 1 \| menu.png \| \d+% \| Programa de dia", d.Run(Paises.Append("show").ToArray()));
            GuiaServidor(d, "Otro");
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
        }

        [Fact]
        public async Task A_first_tap_shows_the_programme_and_a_second_plays_its_channel_or_says_it_is_not_in_the_lists()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            using var http = Xmltv(out string url, new int[1]);
            Assert.True(await DatosBBDD.AddEPGExterno("Mi guia", url));
            GuiaServidor(d, "Programa de dia");

            string p = d.Run(Paises.Concat(Parrilla).Concat(new[] { "menu listamain 0 Programa de dia", "show", "menu listamain 1 Cine", "show",
                "menu listamain 1 Cine", "Aceptar", "menu listamain 0 Programa de dia", "menu listamain 0 Programa de dia", "wait 1", "show", "back", "show" }).ToArray());

            string[] pasos = p.Split("== EPG (EPGPage) ==");
            Assert.Contains("epgTitulo Label: Programa de dia(RTP 1)", pasos[1]);
            Assert.Contains("epgFecha Label: 00:00 - 00:00", pasos[1]);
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
            GuiaServidor(d, "Programa de dia");

            d.Run(Paises.Concat(Parrilla).Concat(new[] { "menu listamain 0 Programa de dia", "tap " + AppResources.btaddcalendar, "Aceptar", "wait 1",
                "back", "menu listado 0 menu.png", AppResources.GuiadeProgramacion, "wait 1", "row epgcanal 1", "Aceptar", "wait 1" }).ToArray());

            var citas = Directory.GetFiles(Path.Combine(d.Home, "calendar"), "*.ics").Select(File.ReadAllText).ToList();
            Assert.Equal(2, citas.Count);
            Assert.Contains(citas, c => c.Contains("DTSTART:" + DateTime.Today.ToString("yyyyMMdd") + "T000000") && c.Contains("LOCATION:RTP 1"));
            Assert.Contains(citas, c => c.Contains("DTSTART:" + DateTime.Today.AddDays(1).ToString("yyyyMMdd") + "T000000") && c.Contains("SUMMARY:Programa de dia"));
        }
    }
}
