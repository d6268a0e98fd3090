using System.Collections.Generic;
using PrineTor.PageXaml;
using PrineTor.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.ImageUniv.Views
{
    /// <summary>
    /// Seccion de fotos: la galeria (ImageHome) y un menu con sus paginas: la galeria, las fotos de otro dispositivo y la configuracion.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : FlyoutPage
    {
        internal static MainPage Instance { get; private set; }

        public MainPage()
        {
            Instance = this;
            InitializeComponent();
            menu.ItemsSource = new List<menuitem>
            {
                new menuitem { titulo = AppResources.ImageUniv, imagen = "btimageuniv.png" },
                new menuitem { titulo = AppResources.ImageRemoteAccess, imagen = "ea6c.png" },
                new menuitem { titulo = AppResources.Configuracion, imagen = "settings.png" }
            };
        }

        void Menu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            menuitem item = e.Item as menuitem;
            if (item == null)
                return;
            if (item.titulo.Equals(AppResources.ImageRemoteAccess))
            {
                App.mainNav.Navigation.PushAsync(new ImageHomeRemote());
            }
            else if (item.titulo.Equals(AppResources.Configuracion))
            {
                App.mainNav.Navigation.PushAsync(new ConfiguracionImage());
            }
            menu.SelectedItem = null;
            IsPresented = false;
        }
    }
}
