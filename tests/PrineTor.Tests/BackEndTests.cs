using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using PrineTor.Helpers;
using PrineTor.MusicUniv.Models;
using Servers;
using TV_Universal;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The app against its back end (the Servers stand-in, started here on a free port with its own data files).</summary>
    public class BackEndTests
    {
        static async Task<WebApplication> BackEnd()
        {
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Settings.ServidorApp = "https://127.0.0.1:" + puerto + "/";
            return await Servidor.Start(puerto, System.IO.Path.Combine(AppContext.BaseDirectory, "data"));
        }

        [Fact]
        public async Task Public_list_holds_the_channels_of_the_chosen_countries_only()
        {
            using var d = new Device();
            await using var servidor = await BackEnd();
            var paises = await DatosBBDD.getPaises();
            Assert.Equal(new[] { "ES", "PT" }, paises.Select(p => p.Pais));
            paises.Single(p => p.Pais == "PT").Visibilidad = true;
            await DatosBBDD.updatePaises(paises);

            Assert.True(await DatosBBDD.ActualizarListaPublica());

            var canales = await DatosBBDD.getDb().QueryAsync<CanList>("select * from CanList where IDLista=-1 order by Nombre");
            Assert.Equal(new[] { "RTP 1", "RTP 2" }, canales.Select(c => c.Nombre));
            Assert.All(canales, c => Assert.True(c.Public && c.Visibilidad && c.Pais == "PT"));
        }

        [Fact]
        public async Task A_video_for_a_web_TV_reaches_the_back_end_whatever_this_devices_web_server_does()
        {
            using var d = new Device();
            await using var servidor = await BackEnd();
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
            await using var servidor = await BackEnd();
            await DatosBBDD.InicializarApp();

            await DatosBBDD.ActualizarBBDDEPG();

            var ahora = await DatosBBDD.LeerEPGAhora();
            Assert.Equal(new[] { "La 1", "La 2", "RTP 1" }, ahora.Select(p => p.NombreCanal).OrderBy(n => n));
            Assert.Equal(DateTime.Now.Hour < 12 ? "Documentales" : "Cine clasico", ahora.Single(p => p.NombreCanal == "La 2").NombrePrograma);
        }

        [Fact]
        public async Task Licences_are_refused_and_none_are_read()
        {
            using var d = new Device();
            await using var servidor = await BackEnd();

            await Assert.ThrowsAsync<HttpRequestException>(() => Utilidades.WebAddLicencia(new CuentaUsuario { Nombre = "SmartTV", UserId = "u1" }));
            Assert.Empty(await DatosBBDD.ProcesarLicencias("u1", ""));
        }
    }
}
