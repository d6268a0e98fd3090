using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using PrineTor.Helpers;
using TV_Universal;
using TVOnlinePlatform.DataModel;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The app against its back end (the Servers stand-in, started here on a free port with its own data files).</summary>
    public class BackEndTests
    {
        [Fact]
        public async Task A_video_for_a_web_TV_reaches_the_back_end_whatever_this_devices_web_server_does()
        {
            using var d = new Device();
            await using var servidor = await d.Servers();
            await DatosBBDD.InicializarApp();
            DatosBBDD.updateWebStateIP(false);//as Home does at each start

            Utilidades.enviarVideo("tele1", "https://tv.example/es/la1.m3u8");

            string url = null;
            using var http = new HttpClient();
            for (int i = 0; i < 50 && url == null; i++) try { url = await http.GetStringAsync(Settings.ServidorApp + "webtv/tele1"); } catch (HttpRequestException) { await Task.Delay(100); }
            Assert.Equal("https://tv.example/es/la1.m3u8", url);
        }

        [Fact]
        public async Task Guide_from_the_back_end_tells_what_is_on_now()
        {
            using var d = new Device();
            await using var servidor = await d.Servers();
            d.Guide(("La 1", "Cine de tarde"), ("La 2", "Cine clasico"), ("RTP 1", "Telejornal"));
            await DatosBBDD.InicializarApp();

            await DatosBBDD.ActualizarBBDDEPG();

            var ahora = await DatosBBDD.LeerEPGAhora();
            Assert.Equal(new[] { "La 1", "La 2", "RTP 1" }, ahora.Select(p => p.NombreCanal).OrderBy(n => n));
            Assert.Equal("Cine clasico", ahora.Single(p => p.NombreCanal == "La 2").NombrePrograma);
        }
    }
}
