using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    /// <summary>
    /// Seccion de TV (App.main): el menu lateral y la parrilla de canales.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeMaster : FlyoutPage
    {
        public HomeMaster()
        {
            InitializeComponent();
        }
    }
}
