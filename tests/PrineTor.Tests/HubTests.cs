using System.Threading.Tasks;
using PrineTor.Resx;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The TV section against the back end, each run in a start of its own: countries, the channel grid with what is on now, the player.</summary>
    public class HubTests
    {
        [Fact]
        public async Task First_visit_asks_for_countries_and_the_grid_shows_their_channels_with_what_is_on_now()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            d.Guide(("RTP 1", "Telejornal"));
            string printed = d.Run("tap Aceptar", "row listado 0", "Aceptar", "toggle listado 1", "tap Guardar", "Aceptar", "show");
            Assert.Contains(AppResources.DialogoPaisesContenido, printed);
            string grid = printed.Substring(printed.LastIndexOf("(HubPage)"));
            Assert.Contains("RTP 1 | menu.png", grid);
            Assert.Contains("| Telejornal", grid);
            Assert.Contains("RTP 2 | menu.png", grid);
            Assert.DoesNotContain("La 1", grid);
        }

        [Fact]
        public async Task Tapping_a_tile_plays_its_channel_and_shows_what_is_on_now()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            d.Guide(("RTP 1", "Telejornal"));
            d.Run("tap Aceptar", "row listado 0", "Aceptar", "toggle listado 1", "tap Guardar", "Aceptar");
            string printed = d.Run("row listado 0", "row listado 0", "show");
            Assert.Contains("play: https://tv.example/pt/rtp1.m3u8", printed);
            Assert.Contains("canal Label: RTP 1", printed);
            Assert.Contains("Ahora: Telejornal", printed);
        }

        [Fact]
        public async Task A_failed_download_on_a_later_start_says_so_and_the_grid_shows_the_stored_channels()
        {
            using var d = new Device();
            await using (var s = await d.Servers())
            {
                d.Run("tap Aceptar", "row listado 0", "Aceptar", "toggle listado 1", "tap Guardar", "Aceptar");
            }
            string printed = d.Run("row listado 0", "Aceptar", "show");
            Assert.Contains(AppResources.HubpageDescarga, printed);
            Assert.Contains("RTP 1 | menu.png", printed.Substring(printed.LastIndexOf("(HubPage)")));
        }
    }
}
