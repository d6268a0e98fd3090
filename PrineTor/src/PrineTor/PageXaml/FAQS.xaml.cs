/*
 * Page that sets a localized title and fills its XAML-declared list with FAQ entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQS : ContentPage
    {
        public FAQS()
        {
            // Runs first because lista stays null until the XAML loads.
            InitializeComponent();
            Title = Resx.AppResources.faq;
            lista.ItemsSource = TV_Universal.DataModel.listafaqs.ListadoFAQS();
        }
    }
}
