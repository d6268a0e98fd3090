using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    /// <summary>
    /// Eleccion de dispositivo: los de la red y la nube (DispositivosCloud) y los de la cuenta de Microsoft (DispositivosMS);
    /// cada uno, al elegir un dispositivo, le envia lo pendiente y vuelve.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllDevicesRemotes : TabbedPage
    {
        public AllDevicesRemotes()
        {
            InitializeComponent();
        }
    }
}
