using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PrineTor.Resx;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The managers of lists, channels and icons, each run in a start of its own on the channel grid.</summary>
    public class GestoresTests
    {
        static readonly string[] ToHub = { "tap Aceptar", "row listado 0", "Aceptar", "back" };

        static string Grid(string printed) => printed.Substring(printed.LastIndexOf("(HubPage)"));

        static async Task Pack(string name, params string[] icons)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var icon in icons)
                    using (var w = new StreamWriter(zip.CreateEntry(icon).Open())) w.Write("img");
            ms.Position = 0;
            await DatosBBDD.SaveNewPackageFotos(new ZipArchive(ms), name);
        }

        [Fact]
        public async Task GestorListas_shares_hides_converts_and_deletes_a_list_with_its_channels()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            await DatosBBDD.guardarListaM3UFile("mi.m3u", Device.M3u);
            await DatosBBDD.GuardarShare(new List<CanList> { new CanList { Nombre = "Canal Web", Alias = "Canal Web", Url = "http://tv/web", Categoria = "Web", EPG = "null", Visibilidad = true } }, "web", "http://127.0.0.1:9/web.m3u");

            string printed = d.Run(ToHub.Concat(new[] { "flyout", "row listado 10", "row listado 0", AppResources.MenuFlyOcultarLista, "back", "show",
                "flyout", "row listado 10", "row listado 0", AppResources.MenuFlyMostrarLista, "back", "show",
                "flyout", "row listado 10", "row listado 1", AppResources.MenuFlyConvert2LocalList, "show",
                "row listado 0", AppResources.CompartirCorreo, "row listado 0", AppResources.BotonEliminar, "Aceptar", "back", "show" }).ToArray());

            string[] grids = printed.Split("(HubPage)");
            Assert.DoesNotContain("Canal Uno", grids[1]);//hidden
            Assert.Contains("| Canal Uno |", grids[2]);//shown again
            Assert.Contains("| web | file", printed.Substring(printed.IndexOf("(GestorListas)")));//converted
            Assert.Contains(AppResources.Compartir3 + "mi.m3u", printed);
            Assert.DoesNotContain("Canal", Grid(printed));
            Listas web = Assert.Single(await DatosBBDD.getListas());
            Assert.Equal(("web", "file"), (web.Nombre, web.Url));
        }

        [Fact]
        public async Task EditarCanal_saves_the_fields_no_guide_as_null_the_icon_picked_and_a_logo_url()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            await DatosBBDD.GuardarCanal("Mio", "http://tv/mio", "Cine", "Spain", "la1", "tv", "");
            await Pack("espana", "icono.png");
            string[] editar = { "menu listado 0 menu.png", AppResources.Editar };

            string printed = d.Run(ToHub.Concat(editar).Concat(new[] { "type Alias Mi canal", "type cat Noticias", "pick selectorEPG 0",
                "tap " + AppResources.BTLogo, "row listado 0", "tap " + AppResources.save, "show" }).ToArray());

            Assert.Contains("icono.png | Mi canal", Grid(printed));
            CanList canal = Assert.Single(await DatosBBDD.getCanListas());
            Assert.Equal(("Mi canal", "Noticias", "null", "icono.png"), (canal.Alias, canal.Categoria, canal.EPG, canal.Imagen));

            Assert.Contains("http://logos/mio.png | Mi canal", Grid(d.Run(new[] { "row listado 0" }.Concat(editar).Concat(new[] { "type urllogo http://logos/mio.png", "tap " + AppResources.save, "show" }).ToArray())));

            await Xamarin.Forms.DependencyService.Get<ISQLite>().GetConnection("tvonline.bbdd").InsertAsync(new CanList { Nombre = "Viejo", Alias = "Viejo", Url = "http://tv/viejo", Categoria = "Cine", Pais = "Spain", Tipo = "tv", Visibilidad = true });//no logo and no guide
            string viejo = d.Run(new[] { "row listado 0", "menu listado 1 menu.png", AppResources.Editar, "type Alias Antiguo", "tap " + AppResources.save, "show" });
            Assert.DoesNotContain("crash", viejo);
            Assert.Equal(("Antiguo", "null"), (await DatosBBDD.getCanListas()).Where(c => c.Nombre == "Viejo").Select(c => (c.Alias, c.EPG)).Single());
        }

        [Fact]
        public async Task GestorPrivadas_moves_a_channel_hides_one_then_all_and_the_grid_follows()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            await DatosBBDD.guardarListaM3UFile("vieja.m3u", Device.M3u);
            await DatosBBDD.guardarListaM3UFile("mi.m3u", Device.M3u);
            await DatosBBDD.deleteListas((await DatosBBDD.getListas())[0].ID);//the channels' IDs are no longer their positions
            await DatosBBDD.guardarListaM3UFile("otra.m3u", Device.M3u);//the same channels twice
            string[] gestor = { "menu listado 0 menu.png", AppResources.GestorCanalesPrivados };

            string printed = d.Run(ToHub.Concat(gestor).Concat(new[] { "row ListView 1", "1", AppResources.OK, "toggle ListView 1", "tap " + AppResources.save, "show" }).ToArray());

            Assert.Contains("Canal Dos", Grid(printed));
            Assert.Single(Regex.Matches(Grid(printed), "Canal Uno"));
            Assert.Equal(new[] { "Canal Dos|True", "Canal Uno|False", "Canal Uno|True", "Canal Dos|True" }, (await DatosBBDD.getCanListas()).Select(c => c.Nombre + "|" + c.Visibilidad));

            printed = d.Run(new[] { "row listado 0" }.Concat(gestor).Concat(new[] { "tap " + AppResources.BotonDesactivarTodos, "show", "tap " + AppResources.save, "show" }).ToArray());
            Assert.DoesNotContain("| on", printed.Substring(0, printed.LastIndexOf("(HubPage)")));//the rows show them off
            Assert.Contains("FlowListView (0 rows)", Grid(printed));
        }

        [Fact]
        public async Task GestorFotos_lists_packs_and_their_icons_and_deletes_an_icon_then_the_pack()
        {
            using var d = new Device();
            await Pack("espana", "la1.png", "la2.png");

            string printed = d.Run("tap Aceptar", "row listado 0", "Aceptar", "flyout", "row listado 12", "row listado 7", "show", "row listado 0", "fuera",
                "row listado 0", AppResources.MenuDetalle, "show", "row listado 0", AppResources.MenuEliminar, "Aceptar", "show",
                "back", "row listado 0", AppResources.MenuEliminar, "Aceptar", "show");

            Assert.Contains("[0] privadas.png | espana", printed);
            Assert.DoesNotContain("crash", printed);//the sheet dismissed
            Assert.Contains("| la2.png | espana", printed);
            Assert.Contains(AppResources.Eliminarfotos1 + ": la1.png", printed);
            Assert.Contains(AppResources.Eliminarpackfotos1 + ": espana", printed);
            Assert.Empty(await DatosBBDD.ReadPacksFotos());
            Assert.False(File.Exists(Xamarin.Forms.DependencyService.Get<IFile>().rutaIconPrivado("la2.png")));
        }
    }
}
