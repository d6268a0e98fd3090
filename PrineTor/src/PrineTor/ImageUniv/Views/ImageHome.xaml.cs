/*
 * Page that shows the image list, bound to a ViewModelImageHome that it creates once in its
 * constructor and keeps for later calls. Each time it appears it clears the shared remote photo
 * list on CoreImage, asks for storage-write permission if needed, and loads items only when the
 * view model holds none. Menu item taps pass the item's Foto to the view model, and a tap gesture
 * toggles the main page's flyout.
 */
using System;
using PrineTor.Resx;
using PrineTor.ImageUniv.ViewModel;
using PrineTor.ImageUniv.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace PrineTor.ImageUniv.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageHome : ContentPage
    {
        /// <summary>
        /// The same instance is the binding context, so loaded items show in the bound view.
        /// </summary>
        ViewModelImageHome viewmodel;
       
  
        public ImageHome()
        {
            InitializeComponent();
            this.Title = AppResources.ImageUniv;
            BindingContext = viewmodel = new ViewModelImageHome();
            
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Services.CoreImage.Instance.fotosRemote = null;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Cleared both here and on disappearing, so the page starts each visit without remote
            // photos.
            Services.CoreImage.Instance.fotosRemote = null;
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

                // A request is made only when the check does not report Granted, and any exception
                // is swallowed, so loading below still runs.
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                }
            }
            catch (Exception exx)
            {

            }
            // An empty list triggers loading, so returning to the page keeps items already loaded.
            if (viewmodel.Items.Count==0)
            {

                try
                {
                    await viewmodel.load();
                }
                catch (Exception ex)
                {
                }
            }
            

        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
           
        }

        private void MenuItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A parameter that is not a Foto gives null to OpenMenu, while a sender that is
                // not a MenuItem throws and is caught.
                var mi = ((MenuItem)sender).CommandParameter as Foto;
                viewmodel.OpenMenu(mi);
            }
            catch (Exception ex)
            {

            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Flips the flyout state, so repeated taps open and close it.
            MainPage.Instance.IsPresented = !MainPage.Instance.IsPresented;
            }
    }
}
