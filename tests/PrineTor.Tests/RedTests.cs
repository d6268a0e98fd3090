using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PrineTor.MusicUniv.Models;
using PrineTor.PageXaml;
using TV_Universal;
using Xamarin.DataModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>This device is 127.0.0.3 and sends to itself: what goes out over the LAN comes back in through the receiving side.</summary>
    public class RedTests : IDisposable
    {
        public RedTests() { Environment.SetEnvironmentVariable("PRINETOR_IP", "127.0.0.3"); }

        public void Dispose() { Environment.SetEnvironmentVariable("PRINETOR_IP", null); }

        static async Task<bool> Esperar(Func<bool> condicion)
        {
            for (int i = 0; i < 50 && !condicion(); i++) await Task.Delay(100);
            return condicion();
        }

        [Fact]
        public async Task A_channel_sent_to_a_device_is_read_back_there_and_played()
        {
            using var d = new Device();
            d.Start(() => new ContentPage());
            App.mainNav = (NavigationPage)Application.Current.MainPage;
            RedP2P.ActivarServidor();
            RedP2P.servidor = new mensajeAnuncio { NombreDispositivo = "tele", direccion = "127.0.0.3" };

            await RedP2P.conectar(new CanList { Alias = "Noticias", Url = "http://127.0.0.1:1/noticias.m3u8" });

            Assert.True(await Esperar(() => App.mainNav.CurrentPage is ItemPage));
            Assert.Equal("http://127.0.0.1:1/noticias.m3u8", RedP2P.paquete.canal.Url);
        }

        [Fact]
        public async Task A_song_sent_to_a_device_lands_whole_in_its_music_folder()
        {
            using var d = new Device();
            RedP2P.ActivarServidor();
            string origen = Path.Combine(FileSystem.AppDataDirectory, "origen.mp3");
            File.WriteAllBytes(origen, new byte[200_000]);

            await RedP2P.conectarTransferencia(new SendCancion { cancion = new Cancion { Path = origen, NombreArchivo = "tema.mp3", Titulo = "Tema" }, IP = "127.0.0.3" });

            string destino = Path.Combine(DependencyService.Get<PrineTor.Controls.dataphone>().GetMusicFolder(), "tema.mp3");
            Assert.True(await Esperar(() => File.Exists(destino)));
            Assert.Equal(200_000, new FileInfo(destino).Length);
            Assert.True(await Esperar(() => RedP2P.transferencias.Count == 0));
        }

        [Fact]
        public async Task The_web_server_lists_the_recordings_and_serves_a_recording_from_the_data_folder()
        {
            using var d = new Device();
            string grabaciones = Path.Combine(FileSystem.AppDataDirectory, "grabaciones");
            Directory.CreateDirectory(grabaciones);
            File.WriteAllText(Path.Combine(grabaciones, "noticias.ts"), "grabacion");
            var db = DependencyService.Get<ISQLite>().GetConnection("tvonline.bbdd");
            await db.CreateTableAsync<ArchivosVideo>();
            await db.InsertAsync(new ArchivosVideo { NameFile = "noticias.ts", Alias = "Noticias" });
            RedP2P.ActivarServidorHttp();
            var http = new HttpClient();

            string lista = null;
            await Esperar(() => { try { lista = http.GetStringAsync("http://127.0.0.3:11003/records").Result; return true; } catch (Exception) { return false; } });

            var grabacion = Assert.Single(JsonConvert.DeserializeObject<List<ArchivosVideo>>(lista));
            Assert.Equal("Noticias", grabacion.Alias);
            Assert.Equal("grabacion", await http.GetStringAsync("http://127.0.0.3:11003/records/item/" + grabacion.NameFile));
        }
    }
}
