using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PrineTor.Resx;
using TVOnlinePlatform.DataModel;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The Add page as a user runs it from the TV section's menu, in a start of its own.</summary>
    public class AddTests
    {
        [Fact]
        public async Task Each_option_adds_to_the_grid_and_a_bad_url_or_file_says_so()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            using var http = Device.Serve(out string web, ruta => ruta == "/l.m3u" ? Device.M3u
                : "<tv><channel id=\"uno.es\"><display-name>Canal Uno</display-name></channel><programme start=\"20200101000000 +0000\" stop=\"20991231000000 +0000\" channel=\"uno.es\"><title>Noticias</title></programme></tv>");
            string w3u = Path.Combine(d.Home, "radios.w3u"), copia = Path.Combine(d.Home, "copia.prinetor"), mala = Path.Combine(d.Home, "mala.prinetor"), icono = Path.Combine(d.Home, "icono.png");
            File.WriteAllText(w3u, Device.W3u);
            File.WriteAllText(mala, "nada");
            File.WriteAllText(icono, "img");
            await DatosBBDD.GuardarCanal("Copia", "http://tv/copia", "Cine", "Spain", "null", "tv", "");
            await DatosBBDD.backup();
            File.Move(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "backup.prinetor"), copia);
            await DatosBBDD.DeleteCanPrivada(Assert.Single(await DatosBBDD.getCanListas()));
            string add = "flyout\nrow listado 0\npick asunto ";

            string printed = d.Run("tap Aceptar", "row listado 0", "Aceptar", "tap Guardar", "Aceptar",
                add + "3", copia, "wait 1", add + "3", mala, "Aceptar", "back", add + "5", icono, "wait 1",
                add + "0", "type Nombre Mio", "type URI http://tv/mio", "pick selectorEPG 0", "pick selectorModo 1", "tap Guardar", "wait 1",
                add + "1", "type Nombre Red", "type URI " + web + "l.m3u", "tap Guardar", "wait 1",
                add + "1", "type Nombre Mala", "type URI esto-no", "tap Guardar", "Aceptar", "back",
                add + "2", w3u, "wait 1",
                add + "7", "type Nombre Guia", "type URI " + web + "guia.xml", "tap Guardar", "wait 2", "show");

            Assert.Contains(AppResources.DialogoFormatoIncorrecto2, printed);
            Assert.DoesNotContain(await DatosBBDD.getListas(), l => l.Nombre == "Mala");
            Assert.Contains(AppResources.errorFile, printed);
            string grid = printed.Substring(printed.LastIndexOf("== "));
            Assert.StartsWith("== TV Online Univ (HubPage) ==", grid);//the EPG's save pops the Add page only
            foreach (string canal in new[] { "| Copia |", "| Mio |", "| Canal Uno |", "| Radio A |" }) Assert.Contains(canal, grid);
            Assert.Equal(("null", "tvonlineunivweb://http://tv/mio"), (await DatosBBDD.getCanListas()).Where(c => c.Nombre == "Mio").Select(c => (c.EPG, c.Url)).Single());//searched in the web
            Assert.Equal("Noticias", (await DatosBBDD.ProgramaEPGReproductor("uno.es")).NombrePrograma);
            Assert.True(File.Exists(DependencyService.Get<IFile>().rutaIconPrivado("icono.png")));
        }
    }
}
