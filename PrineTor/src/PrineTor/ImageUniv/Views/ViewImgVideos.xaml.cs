using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MediaManager;
using PrineTor.ImageUniv.Models;
using PrineTor.ImageUniv.Services;
using PrineTor.Resx;
using TV_Universal;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.ImageUniv.Views
{
    /// <summary>
    /// Muestra la foto (o el video) CoreImage.position de la galeria ("list") o de la lista remota ("viewremote"), con anterior y siguiente;
    /// con sendFoto, cada foto que muestra se envia tambien al dispositivo elegido.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewImgVideos : ContentPage
    {
        public ViewImgVideos()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            mostrar();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (video.IsVisible)
                CrossMediaManager.Current.Stop();
        }

        static IList<Foto> fotos()
        {
            if (CoreImage.Instance.origenPosition.Equals("viewremote"))
                return CoreImage.Instance.fotosRemote;
            return CoreImage.Instance.fotosBuscador;
        }

        async void mostrar()
        {
            try
            {
                Foto foto = fotos()[CoreImage.Instance.position];
                Title = foto.Titulo;
                nombre.Text = foto.NombreArchivo;
                string ruta;
                if (CoreImage.Instance.origenPosition.Equals("viewremote"))
                {
                    ruta = foto.Path;
                }
                else
                {
                    Archivo archivo = CoreImage.Instance.GetArchivo(foto);
                    ruta = archivo.file != null ? archivo.file.FullName : await NubeOneDrive.Instance.getItem(archivo.fileOnedrive);
                }
                bool esVideo = CoreImage.videoExtensions.Contains(Path.GetExtension(foto.NombreArchivo).ToLower());
                imagen.IsVisible = !esVideo;
                video.IsVisible = esVideo;
                if (esVideo)
                    await CrossMediaManager.Current.Play(ruta);
                else
                    imagen.Source = ruta;
                if (CoreImage.Instance.sendFoto && RedP2P.servidor != null)
                    await RedP2P.conectarFoto(foto, ruta);//el archivo ya esta en el dispositivo, tambien el de OneDrive
            }
            catch (Exception)
            {
                await Utilidades.ShowDialog(AppResources.ErrorAbrirImagen, "");
            }
        }

        void mover(int paso)
        {
            int nueva = CoreImage.Instance.position + paso;
            if (nueva < 0 || nueva >= fotos().Count)
                return;
            if (video.IsVisible)
                CrossMediaManager.Current.Stop();
            CoreImage.Instance.position = nueva;
            mostrar();
        }

        void Anterior_Clicked(object sender, EventArgs e)
        {
            mover(-1);
        }

        void Siguiente_Clicked(object sender, EventArgs e)
        {
            mover(1);
        }
    }
}
