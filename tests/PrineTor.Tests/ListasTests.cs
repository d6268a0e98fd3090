using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xunit;

namespace PrineTor.Tests
{
    // Calls the data layer directly: needs [assembly: InternalsVisibleTo("PrineTor.Tests")] in PrineTor (DatosBBDD is internal).
    public class ListasTests
    {
        const string M3u = "#EXTM3U\n#EXTINF:-1 tvg-logo=\"http://logos/uno.png\" group-title=\"Noticias\",Canal Uno\nhttp://tv/uno.m3u8\n#EXTINF:-1,Canal Dos\nhttp://tv/dos.m3u8\n";
        const string W3u = "{\"name\":\"Radios\",\"groups\":[{\"name\":\"Musica\",\"stations\":[{\"name\":\"Radio A\",\"url\":\"http://radio/a\",\"image\":\"\"}]}]}";

        static string Canales(List<CanList> l) =>
            string.Join("\n", l.Select(c => $"{c.ID}|{c.IDLista}|{c.Nombre}|{c.Url}|{c.Categoria}|{c.Imagen}|{c.EPG}|{c.Visibilidad}"));

        [Fact]
        public async Task M3U_file_becomes_a_file_list_with_its_channels()
        {
            using var d = new Device();
            await DatosBBDD.guardarListaM3UFile("mi.m3u", M3u);

            Listas lista = Assert.Single(await DatosBBDD.getListas());
            Assert.Equal("file", lista.Url);
            List<CanList> canales = await DatosBBDD.getCanListas();
            Assert.Equal(new[] { "Canal Uno", "Canal Dos" }, canales.Select(c => c.Nombre));
            Assert.All(canales, c => Assert.Equal(lista.ID, c.IDLista));
            Assert.Equal("http://tv/dos.m3u8", canales[1].Url);
            Assert.Equal("Noticias", canales[0].Categoria);
            Assert.Equal("http://logos/uno.png", canales[0].Imagen);
        }

        [Fact]
        public async Task W3U_file_stations_become_channels_of_their_group()
        {
            using var d = new Device();
            await DatosBBDD.guardarListaW3UFile("radios.w3u", W3u);

            CanList canal = Assert.Single(await DatosBBDD.getCanListas());
            Assert.Equal(("Radio A", "http://radio/a", "Musica"), (canal.Nombre, canal.Url, canal.Categoria));
            Assert.Equal(canal.IDLista, Assert.Single(await DatosBBDD.getListas()).ID);
        }

        [Fact]
        public async Task GuardarLista_with_a_bad_url_returns_false_and_stores_nothing()
        {
            using var d = new Device();
            Assert.False(await DatosBBDD.GuardarLista("rota", "esto no es una url"));
            Assert.Empty(await DatosBBDD.getListas());
        }

        [Fact]
        public async Task Backup_restored_in_a_fresh_data_folder_gives_the_same_channels()
        {
            string copia, antes;
            using (new Device())
            {
                await DatosBBDD.guardarListaM3UFile("mi.m3u", M3u);
                await DatosBBDD.GuardarCanal("Mio", "http://tv/mio", "Cine", "Spain", "null", "tv", "");
                await DatosBBDD.backup();
                copia = File.ReadAllText(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "backup.prinetor"));
                antes = Canales(await DatosBBDD.getCanListas());
            }
            using (new Device())
            {
                await DatosBBDD.saveXMLBackup(copia);
                Assert.Equal(antes, Canales(await DatosBBDD.getCanListas()));
                Assert.Equal("mi.m3u", Assert.Single(await DatosBBDD.getListas()).Nombre);
            }
        }

        [Fact]
        public async Task A_bad_backup_is_refused_and_leaves_the_channels_alone()
        {
            using var d = new Device();
            await DatosBBDD.GuardarCanal("Mio", "http://tv/mio", "Cine", "Spain", "null", "tv", "");

            Assert.False(await DatosBBDD.cargarCopia("esto no es una copia"));
            Assert.Equal("Mio", Assert.Single(await DatosBBDD.getCanListas()).Nombre);
        }
    }
}
