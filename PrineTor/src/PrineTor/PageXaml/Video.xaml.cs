/*
 * Builds the video page from its compiled XAML, gives it a localized title, and binds it to a new
 * view model.
 */
using PrineTor.Controls;
using PrineTor.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Video : ContentPage
    {
        public Video()
        {
            InitializeComponent();

            Title = Resx.AppResources.video;
            // The field and the bindings share one view model instance.
            BindingContext = viewModel = new VideoViewModel();
        }
        VideoViewModel viewModel;
    }
}
