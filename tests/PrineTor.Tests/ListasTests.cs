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
        static string Canales(List<CanList> l) =>
            string.Join("\n", l.Select(c => $"{c.ID}|{c.IDLista}|{c.Nombre}|{c.Url}|{c.Categoria}|{c.Imagen}|{c.EPG}|{c.Visibilidad}"));

        [Fact]
        public async Task M3U_file_becomes_a_file_list_with_its_channels()
        {
            using var d = new Device();
            await DatosBBDD.guardarListaM3UFile("mi.m3u", Device.M3u);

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
        public async Task Backup_restored_in_a_fresh_data_folder_gives_the_same_channels()
        {
            string copia, antes;
            using (new Device())
            {
                await DatosBBDD.guardarListaM3UFile("mi.m3u", Device.M3u);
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
    }
}
