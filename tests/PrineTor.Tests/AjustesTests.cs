using System.IO;
using System.Threading.Tasks;
using MediaManager;
using MediaManager.Forms;
using MediaManager.Player;
using MediaManager.Video;
using PrineTor.Helpers;
using PrineTor.PageXaml;
using TV_Universal;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The settings hub and its Personalización, Mantenimiento and Vídeo pages.</summary>
    public class AjustesTests
    {
        /// <summary>From Home to the grid (no list server here: its download fails) and through the side menu to Configuración.</summary>
        static void AbrirConfiguracion(Device d)
        {
            d.StartApp();
            d.Do("row listado 0");
            d.Do("Aceptar");
            d.Do("flyout");
            d.Do("row listado 12");
        }

        [Fact]
        public void Each_settings_entry_opens_its_page()
        {
            using var d = new Device();
            AbrirConfiguracion(d);
            var paginas = new[] { "Conectividad", "Sincronizacion", "Video", "Personalizacion", "Tienda", "Mantenimiento", "PreferencesDVBI",
                "GestorFotos", "GestorEPG", "Descargas", "SendSong", "ConfiguracionMusic", "ConfiguracionImage" };
            Assert.Contains("listado ListView (13 rows)", d.Do("show"));
            for (int i = 0; i < paginas.Length; i++)
            {
                d.Do("row listado " + i);
                Assert.Contains("(" + paginas[i] + ") ==", d.Do("show"));
                d.Do("back");
            }
        }

        [Fact]
        public async Task Personalizacion_switches_and_main_mode_are_stored_and_shown_and_the_grid_speaks_when_asked()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            d.Start(() => new Personalizacion());
            foreach (var ajuste in new[] { "Avisos por voz", "Mostrar EPG completa", "Ocultar URL de canales privados", "Usar logo por defecto", "Permitir editar listas M3U" })
                d.Do("toggle " + ajuste);
            d.Do("pick btzoom 3");

            d.Start(() => new Personalizacion());
            var shown = d.Do("show");
            Assert.DoesNotContain("Switch: off", shown);
            Assert.Contains("btzoom Picker: Pantalla de inicio = Guía de programación", shown);
            d.StartApp();
            Assert.Contains("speak: Listas actualizadas", d.Do("row listado 0"));
        }

        [Fact]
        public void Mantenimiento_logs_the_app_errors_once_started_and_mails_them_with_the_support_code()
        {
            using var d = new Device();
            AbrirConfiguracion(d);
            d.Do("row listado 5");
            d.Do("tap Iniciar registro");
            d.Do("back");
            Assert.Contains("No se han podido descargar los canales.", d.Do("back"));//the grid tries again, and fails again
            d.Do("Aceptar");
            d.Do("flyout");
            d.Do("row listado 12");
            d.Do("row listado 5");
            d.Do("type Entry ABC123");
            var sent = d.Do("tap Enviar registro");

            Assert.Contains("mail: to=soporte@tvapp.example subject=TV Online debug ABC123", sent);
            Assert.Contains("HttpRequestException: No se han podido descargar los canales.", sent);
            Assert.Contains("Registro enviado correctamente", sent);
            Assert.False(File.Exists(Path.Combine(d.Home, "files", "debug.log")));
        }

        [Fact]
        public async Task Video_settings_are_stored_and_the_player_honours_them()
        {
            using var d = new Device();
            var db = DependencyService.Get<ISQLite>().GetConnection("tvonline.bbdd");
            await db.CreateTableAsync<CanList>();
            var tv = new CanList { Nombre = "La 1", Url = "http://127.0.0.1:9/la1.m3u8", Tipo = "tv" };
            var radio = new CanList { Nombre = "RNE", Url = "http://127.0.0.1:9/rne.mp3", Tipo = "radio", Imagen = "rne.png" };
            await db.InsertAllAsync(new[] { tv, radio });
            d.Start(() => new Video());
            d.Do("pick btzoom 1");
            d.Do("toggle Estirar a pantalla completa");
            d.Do("toggle Modo radio");
            d.Do("toggle bt12");
            Assert.True(Estadisticas.leerZoomPlay() == 1 && Estadisticas.leerEstirarPantallaCompleta() && !Settings.ModoRadio && Settings.startFullScreen);

            var player = new ItemPage(tv.ID.ToString());
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.Navigation.PushAsync(player));
            Assert.DoesNotContain("canal Label", d.Do("show"));//full screen on start
            Assert.Equal(VideoAspectMode.Fill, player.FindByName<VideoView>("video").VideoAspect);
            d.Do("tap video");
            Assert.Equal(VideoAspectMode.AspectFill, player.FindByName<VideoView>("video").VideoAspect);
            d.Do("back");
            Assert.Equal(MediaPlayerState.Stopped, CrossMediaManager.Current.State);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.Navigation.PushAsync(new ItemPage(radio.ID.ToString())));
            var shown = d.Do("show");
            Assert.Contains("video VideoView", shown);
            Assert.DoesNotContain("logo Image", shown);
        }
    }
}
