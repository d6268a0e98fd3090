/*
 * Loads a remote image view model's items the first time this page appears without any, then shows
 * them in the list.
 */
using Microsoft.AppCenter.Analytics;
using System;
using PrineTor.ImageUniv.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.ImageUniv.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageHomeRemote : ContentPage
    {
        ViewModelImageHomeRemote viewmodel;
        public ImageHomeRemote()
        {
            InitializeComponent();
            // One view model instance serves as both binding context and the field that
            // OnAppearing checks.
            this.BindingContext = viewmodel = new ViewModelImageHomeRemote();
        }


        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Skips reloading once items exist; if a load returns nothing, the next appearance
            // tries again.
            if (viewmodel.Items.Count == 0)
            {
                await viewmodel.load();
                ItemsListView.ItemsSource = viewmodel.Items;
            }
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            
        }


    }
}
