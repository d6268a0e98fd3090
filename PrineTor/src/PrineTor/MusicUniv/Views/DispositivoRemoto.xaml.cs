/*
 * A Xamarin.Forms view that creates and binds its own view model, then has it refresh whenever
 * OnLoad is called; unloading does nothing.
 */
using PrineTor.MusicUniv.Native;
using PrineTor.MusicUniv.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.MusicUniv.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispositivoRemoto : ContentView, NewContentView
    {
        DispositivoRemotoViewModel viewModel;

        public DispositivoRemoto()
		{
            InitializeComponent();
            // Keeping the bound instance in the field lets OnLoad refresh the object the bindings
            // read.
            this.BindingContext = viewModel = new DispositivoRemotoViewModel();
        }

        public void OnLoad()
        {
            viewModel.refresh();
        }

        public void OnUnLoad()
        {            
        }
    }
}
