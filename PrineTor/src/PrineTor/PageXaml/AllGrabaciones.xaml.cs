using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    /// <summary>
    /// Grabaciones: las de este dispositivo, las del dispositivo remoto y las transferencias en curso.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllGrabaciones : TabbedPage
    {
        public AllGrabaciones()
        {
            InitializeComponent();
        }
    }
}
