using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Native;
using PrineTor.MusicUniv.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.MusicUniv.Views
{
    /// <summary>
    /// Cola de reproduccion actual del reproductor de musica; al pulsar una cancion se reproduce desde ella.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReproduccionActual : ContentView, NewContentView
    {
        public ReproduccionActual()
        {
            InitializeComponent();
        }

        public void OnLoad()
        {
            ItemsListView.ItemsSource = CoreMusic.Instance.canciones;
        }

        public void OnUnLoad()
        {
        }

        void ItemsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Cancion cancion = e.Item as Cancion;
            if (cancion == null)
                return;
            CoreMusic.Instance.play(CoreMusic.Instance.canciones.IndexOf(cancion), cancion);
        }
    }
}
