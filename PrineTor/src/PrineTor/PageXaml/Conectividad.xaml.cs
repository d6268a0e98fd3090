/*
 * Connectivity page: it binds a new view model to its XAML and sets a localized title, and every
 * time the page disappears it calls RedP2P.DesactivarServidorHttp.
 */
using Microsoft.AppCenter.Analytics;
using System.Net.NetworkInformation;
using TV_Universal;
using PrineTor.Resx;
using PrineTor.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace PrineTor.PageXaml
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class Conectividad : global::Xamarin.Forms.ContentPage
    {
        private ConectividadViewModel viewModel;
        public Conectividad()
        {
            InitializeComponent();
            // The controls created by InitializeComponent bind to this same view model instance,
            // which the field also holds.
            BindingContext = viewModel = new ConectividadViewModel();
            Title = AppResources.conectividad;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This runs after the base handling, on each disappearance.
            RedP2P.DesactivarServidorHttp();
        }
    }
}
