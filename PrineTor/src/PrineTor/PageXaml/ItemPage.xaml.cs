using System;
using System.IO;
using System.Threading.Tasks;
using MediaManager;
using MediaManager.Playback;
using MediaManager.Player;
using MediaManager.Video;
using PrineTor.Helpers;
using PrineTor.Resx;
using TV_Universal;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    /// <summary>
    /// Reproductor: el canal con ese id, la grabacion, el video a la carta o, si no hay ninguno, el canal recibido de otro dispositivo (RedP2P.paquete).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemPage : ContentPage
    {
        readonly string uniqueId;
        readonly ArchivosVideo grabacion;
        readonly VoDGeneric vod;
        bool completa;

        public ItemPage(string uniqueId) : this(uniqueId, null, null)
        {
        }

        public ItemPage(string uniqueId, ArchivosVideo grabacion, VoDGeneric vod)
        {
            InitializeComponent();
            this.uniqueId = uniqueId;
            this.grabacion = grabacion;
            this.vod = vod;
            pantallaCompleta(Settings.startFullScreen);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            CrossMediaManager.Current.StateChanged += Current_StateChanged;
            try
            {
                if (uniqueId != null)
                {
                    await reproducirCanal(await DatosBBDD.ProcesadoCanalID(uniqueId));
                }
                else if (grabacion != null)
                {
                    mostrar(grabacion.Alias, null);
                    await CrossMediaManager.Current.Play(new FileInfo(Path.Combine(FileSystem.AppDataDirectory, "grabaciones", grabacion.NameFile)));
                }
                else if (vod != null)
                {
                    mostrar(vod.Title, vod.Imagen);
                    ahora.Text = vod.Description;
                    await CrossMediaManager.Current.Play(vod.Url);
                }
                else
                {
                    await reproducirCanal(RedP2P.paquete.canal);
                }
            }
            catch (Exception)
            {
                await Utilidades.ShowDialog(AppResources.ErrorVideo, "");
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CrossMediaManager.Current.StateChanged -= Current_StateChanged;
            CrossMediaManager.Current.Stop();
        }

        async Task reproducirCanal(CanList item)
        {
            if (item == null)
            {
                await Utilidades.ShowDialog(AppResources.canalnodisponible, "");
                return;
            }
            if (string.IsNullOrEmpty(item.Url))
            {
                await Utilidades.ShowDialog(AppResources.ItemPageURLNada, "");
                return;
            }
            mostrar(string.IsNullOrEmpty(item.Alias) ? item.Nombre : item.Alias, item.Imagen);
            //modo radio: los canales de radio solo se escuchan, con su logo en lugar del video
            bool radio = Settings.ModoRadio && "radio".Equals(item.Tipo);
            video.IsVisible = !radio;
            logo.IsVisible = radio;
            await CrossMediaManager.Current.Play(item.Url);

            if (item.EPG == null || item.EPG.Equals("null"))
                return;
            EPG programa = await DatosBBDD.ProgramaEPGReproductor(item.EPG);
            if (programa != null)
                ahora.Text = AppResources.ahora + ": " + programa.NombrePrograma + " (" + hora(programa.HoraInicio) + " - " + hora(programa.HoraFin) + ")";
        }

        void mostrar(string titulo, string imagen)
        {
            Title = titulo;
            canal.Text = titulo;
            logo.Source = imagen;
        }

        static string hora(long segundos)
        {
            return DateTimeOffset.FromUnixTimeSeconds(segundos).ToLocalTime().ToString("HH:mm");
        }

        /// <summary>
        /// Pantalla completa: sin barra ni datos del canal, y estirada si asi se eligio; si no, el zoom elegido (0 ajustar, 1 rellenar).
        /// </summary>
        void pantallaCompleta(bool valor)
        {
            completa = valor;
            info.IsVisible = !valor;
            NavigationPage.SetHasNavigationBar(this, !valor);
            if (valor && Estadisticas.leerEstirarPantallaCompleta())
                video.VideoAspect = VideoAspectMode.Fill;
            else if (Estadisticas.leerZoomPlay() == 1)
                video.VideoAspect = VideoAspectMode.AspectFill;
            else
                video.VideoAspect = VideoAspectMode.AspectFit;
        }

        void Video_Tapped(object sender, EventArgs e)
        {
            pantallaCompleta(!completa);
        }

        void Current_StateChanged(object sender, StateChangedEventArgs e)
        {
            if (e.State == MediaPlayerState.Failed)
                Device.BeginInvokeOnMainThread(() => Utilidades.ShowDialog(AppResources.ErrorVideo, ""));
        }
    }
}
