using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.MusicUniv.Views
{
    /// <summary>
    /// Seccion de musica: el menu (MenuPage) y el reproductor (HomePlayer), que muestra la vista elegida en el menu.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : FlyoutPage
    {
        internal static MainPage Instance { get; private set; }

        public MainPage()
        {
            Instance = this;
            InitializeComponent();
        }
    }
}
