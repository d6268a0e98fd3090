using System;
using System.IO;
using System.Threading.Tasks;
using MediaManager;
using MediaManager.Forms;
using MediaManager.Player;
using MediaManager.Video;
using PrineTor.PageXaml;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    public class PagesTests
    {
        static async Task<CanList> Canal(string epg)
        {
            var canal = new CanList { Nombre = "La 1", Url = "http://127.0.0.1:9/la1.m3u8", EPG = epg, Tipo = "tv" };
            var db = DependencyService.Get<ISQLite>().GetConnection("tvonline.bbdd");
            await db.CreateTableAsync<CanList>();
            await db.InsertAsync(canal);
            return canal;
        }

        [Fact]
        public async Task ItemPage_plays_the_channel_url_and_shows_what_is_on_now()
        {
            using (var device = new Device())
            {
                var canal = await Canal("la1");
                var epg = DependencyService.Get<ISQLite>().GetConnection("epg.bbdd");
                await epg.CreateTableAsync<EPG>();
                long ahora = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                await epg.InsertAsync(new EPG { NombreCanal = "la1", NombrePrograma = "Telediario", HoraInicio = ahora - 600, HoraFin = ahora + 600 });
                var printed = new StringWriter();
                TextHost.Out = printed;

                device.Start(() => new ItemPage(canal.ID.ToString()));
                var shown = device.Do("show");

                Assert.Contains("play: http://127.0.0.1:9/la1.m3u8", printed.ToString());
                Assert.Contains("canal Label: La 1", shown);
                Assert.Contains("ahora Label: Ahora: Telediario", shown);
            }
        }

        [Fact]
        public async Task ItemPage_starts_full_screen_stretched_and_stops_playing_when_left()
        {
            using (var device = new Device())
            {
                var canal = await Canal("null");
                Helpers.Settings.startFullScreen = true;
                TV_Universal.Estadisticas.updateEstirarPantallaCompleta(true);
                device.Start(() => new ContentPage { Title = "Inicio" });
                var player = new ItemPage(canal.ID.ToString());
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.Navigation.PushAsync(player));

                var shown = device.Do("show");
                Assert.Contains("(ItemPage)", shown);
                Assert.DoesNotContain("canal Label", shown);
                Assert.Equal(VideoAspectMode.Fill, player.FindByName<VideoView>("video").VideoAspect);
                Assert.Equal(MediaPlayerState.Playing, CrossMediaManager.Current.State);

                device.Do("back");
                Assert.Equal(MediaPlayerState.Stopped, CrossMediaManager.Current.State);
            }
        }
    }
}
