/*
 * Lets the user pick a local folder: when the page appears the view model loads storage and its
 * Rutas fill the list, a tapped entry is passed on for browsing, and confirming saves the folder,
 * raises the sync flag and closes the page.
 */
using System;
using DLToolkit.Forms.Controls;
using PrineTor.Controls;
using PrineTor.MusicUniv.Services;
using PrineTor.MusicUniv.ViewModel;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.MusicUniv.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarpetasLocal : ContentPage
    {
        ViewModelCarpetasLocal viewmodel;

        public CarpetasLocal()
        {
            InitializeComponent();
            // One instance is both binding context and the field the handlers call, so they share
            // its state.
            this.BindingContext = viewmodel = new ViewModelCarpetasLocal();
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await viewmodel.loadStorage();
            // Assigned only after loadStorage completes, and reassigned on every appearance.
            ll.ItemsSource = viewmodel.Rutas;
        }

        void ListView_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            ArchivosLocales ds = e.SelectedItem as ArchivosLocales;
            // When the selection is cleared or is not an ArchivosLocales, ds is null and is passed
            // on as such.
            viewmodel.loadCarpetaLocalNext(ds);
        }

        async void Selec(System.Object sender, System.EventArgs e)
        {
            await viewmodel.guardarCarpeta();
            // Set only after the save has finished.
            CoreMusic.Instance.Sincronizar = true;
            Navigation.PopAsync();
        }
        void Cancelar(System.Object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
