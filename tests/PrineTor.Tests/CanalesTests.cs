using System.Linq;
using System.Threading.Tasks;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>What the user does with channels: a tile's menu, the search and the favourites.</summary>
    public class CanalesTests
    {
        static CanList Guardado(string nombre)
        {
            var db = DependencyService.Get<ISQLite>().GetConnection("tvonline.bbdd");
            return db.Table<CanList>().ToListAsync().Result.FirstOrDefault(c => c.Nombre == nombre);
        }

        /// <summary>Home → the grid, its first-visit country choice answered with Spain.</summary>
        static void GridDeEspaña(Device d)
        {
            d.StartApp();
            d.Do("row listado 0");
            d.Do("Aceptar");
            d.Do("toggle listado 0");
            d.Do("tap Guardar");
            d.Do("Aceptar");
        }

        [Fact]
        public async Task A_hand_added_channels_menu_marks_it_favourite_and_deletes_it()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            GridDeEspaña(d);
            d.Do("flyout");
            d.Do("row listado 0");
            d.Do("pick asunto 0");
            d.Do("type Nombre Mi Canal");
            d.Do("type URI https://tv.example/mio.m3u8");
            d.Do("tap Guardar");
            d.Do("menu listado 3 menu.png");
            d.Do("Añadir a favoritos");
            Assert.True(Guardado("Mi Canal").Favorito);
            d.Do("menu listado 3 menu.png");
            Assert.Contains("Mi Canal se ha eliminado", d.Do("Eliminar"));
            d.Do("Aceptar");
            Assert.DoesNotContain("Mi Canal", d.Do("show"));
            Assert.Null(Guardado("Mi Canal"));
        }

        [Fact]
        public async Task Typing_in_the_search_filters_channels_by_name_and_a_result_plays()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            GridDeEspaña(d);
            d.Do("flyout");
            d.Do("row listado 6");
            d.Do("type Buscar radio");
            string hallados = d.Do("show");
            Assert.Contains("listado ListView (1 rows)", hallados);
            Assert.Contains("| Radio Nacional", hallados);
            Assert.Contains("play: https://tv.example/es/rne.mp3", d.Do("row listado 0"));
        }

        [Fact]
        public async Task Favourites_lists_the_marked_channel_and_its_context_action_removes_it()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            GridDeEspaña(d);
            d.Do("menu listado 0 menu.png");
            d.Do("Añadir a favoritos");
            d.Do("flyout");
            d.Do("row listado 1");
            string favoritos = d.Do("show");
            Assert.Contains("listado ListView (1 rows)", favoritos);
            Assert.Contains("| La 1 |", favoritos);
            d.Do("menu listado 0 Eliminar");
            Assert.Contains("listado ListView (0 rows)", d.Do("show"));
            Assert.False(Guardado("La 1").Favorito);
        }
    }
}
