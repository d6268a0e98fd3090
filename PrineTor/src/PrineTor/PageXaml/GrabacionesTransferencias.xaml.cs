/*
 * Shows the transfers held in TV_Universal.RedP2P.transferencias and, when one is tapped and the
 * user confirms the dialog, cancels it through its token.
 */
using System;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrineTor.Resx;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GrabacionesTransferencias : ContentPage
    {
        public GrabacionesTransferencias()
        {
            InitializeComponent();
            listado.ItemsSource = TV_Universal.RedP2P.transferencias;
        }
        private async void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = (Transferencias)e.SelectedItem;
            if (item == null)
            {
                return;
            }
            // Resetting the selection re-fires this handler with a null item, which the check
            // above ignores, and lets the same row be tapped again.
            listado.SelectedItem = null;
            bool opcion = await TV_Universal.Utilidades.ShowDialog(AppResources.seguroPararTransferencia, "TV Online Univ", AppResources.si, AppResources.no);
            if (opcion)
            {
                item.token.Cancel();
            }
        }

    }
}
