using MarcTron.Plugin.Controls;
using Xamarin.Forms;

namespace PrineTor.Controls
{
    /// <summary>
    /// El banner de anuncios al pie de las paginas.
    /// </summary>
    public class AddRotator : ContentView
    {
        readonly MTAdView banner = new MTAdView();

        public AddRotator()
        {
            Content = banner;
            activar();
        }

        public void activar()
        {
            banner.AdsId = DependencyService.Get<dataphone>()?.admobGeneral();
            banner.IsVisible = true;
        }

        public void desactivar()
        {
            banner.IsVisible = false;
        }
    }
}
