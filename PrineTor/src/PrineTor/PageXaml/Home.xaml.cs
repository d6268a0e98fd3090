/*
 * Home screen of the app: it shows a three-entry menu of localized titles and images and opens the
 * matching section when an entry is tapped. At construction it stores the device name in
 * TV_Universal.RedP2P.minombre and calls DatosBBDD.updateWebStateIP(false). On its first
 * appearance it tries a OneDrive sign-in, and on Android the back button closes the app.
 */
using PrineTor.ImageUniv.Views;
using PrineTor.MusicUniv.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrineTor.Controls;
using PrineTor.Resx;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home : ContentPage
    {
        public Home()
        {
            // Hides the back arrow on this page.
            Xamarin.Forms.NavigationPage.SetHasBackButton(this,false);
            InitializeComponent();

            this.Title = AppResources.Titulo;


            List<PrineTor.PageXaml.menuitem> mn = new List<menuitem>();
            PrineTor.PageXaml.menuitem mt;
            mt = new menuitem();
            mt.titulo = AppResources.HomeTitleVideo;
            mt.imagen = "bttvonline.png";
            mn.Add(mt);

            mt = new menuitem();
            mt.titulo = AppResources.HomeTitlePhotos;
            mt.imagen = "btimageuniv.png";
            mn.Add(mt);

            mt = new menuitem();
            mt.titulo = AppResources.HomeTitleMusic;
            mt.imagen = "btmusicuniv.png";
            mn.Add(mt);

            // Listado_ItemTapped finds the tapped entry by comparing its titulo with these same
            // resource strings, so the three titles must stay distinct.
            this.listado.ItemsSource = mn;

            TV_Universal.RedP2P.minombre = DependencyService.Get<dataphone>().deviceName();
            DatosBBDD.updateWebStateIP(false);
        }

        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get<dataphone>().closeApp();
            }

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Guards OnAppearing so the sign-in starts only on the first appearance, not each time a
        /// pushed page is popped back to this one.
        /// </summary>
        bool isRegistered = false;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (isRegistered) return;
            isRegistered = true;
            //cuando este toda la entrada de la pagina cargamos...
            loadOneDrive();
        }

        async Task loadOneDrive()
        {
            try
            {
                // Login is tried only when the licence check returns true and no user id is held
                // yet. Any exception from either step is discarded, which leaves the user signed
                // out.
                if (await TV_Universal.gestionLicencia.iniciado())
                {
                    if (NubeOneDrive.Instance.userId == null) await NubeOneDrive.Instance.login();
                }
                
            
            }
            catch (Exception) { }
        }

        private async void Listado_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            menuitem item = (menuitem)e.Item;
            if (item == null) return;
            if (item.titulo.Equals(AppResources.HomeTitleVideo))
            {
                // One HomeMaster is created and kept in App.main, so later taps push that same
                // instance. Setting IsPresented to false keeps its master pane closed.
                if (App.main == null) App.main = new HomeMaster();
                App.mainNav.Navigation.PushAsync(App.main);
                App.main.IsPresented = false;
                
            }
            else if (item.titulo.Equals(AppResources.HomeTitlePhotos))
            {

                try
                {
                    // The photo page is pushed whether the permission is granted or the request
                    // throws.
                    if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                    {
                        await Permissions.RequestAsync<Permissions.StorageWrite>();
                    }
                }
                catch (Exception) { }

                App.mainNav.Navigation.PushAsync(new ImageUniv.Views.MainPage());
            }
            else if (item.titulo.Equals(AppResources.HomeTitleMusic))
            {
                try {
                // Same permission step as the photo entry; the music page opens regardless of the
                // result.
                if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                {
                    await Permissions.RequestAsync<Permissions.StorageWrite>();
                }
            }
                catch (Exception) { }
                    App.mainNav.Navigation.PushAsync(new MusicUniv.Views.MainPage());
            }
        
            // Clearing the selection removes the highlight from the tapped entry when the user
            // comes back.
            listado.SelectedItem = null;

        }
    }
}
