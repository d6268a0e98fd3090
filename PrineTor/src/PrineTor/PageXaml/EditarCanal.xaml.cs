/*
 * Edits one stored channel record. The constructor fills the type picker and starts load without
 * awaiting it. load reads the record into the canal field, copies its values into the controls and
 * enables or disables the URL, category, country, EPG and logo fields depending on the list that
 * owns the channel. goSave copies edited values back onto that same object, writes it, refreshes
 * the shared data and hub view, then closes the page. goSave and Button_Clicked both rely on canal
 * having been set by load.
 */
using System;
using System.Collections.Generic;
using TV_Universal;
using TV_Universal.Data;
using TVOnlinePlatform.DataModel;
using PrineTor.Resx;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditarCanal : ContentPage
    {
        /// <summary>
        /// Record read by load and changed in place by goSave before being written back.
        /// </summary>
        private CanList canal;

        public EditarCanal(DatosCanal objeto)
        {
            InitializeComponent();
            this.Title = AppResources.Editar;

            string[] tipos = { "tv", "radio" };
            selectorTipo.ItemsSource = tipos;
            // "tv" is the default choice until load applies the channel's own Tipo.
            selectorTipo.SelectedItem = "tv";
            load(objeto);
        }

        private async void load(DatosCanal item)
        {
            if (item == null) return;

            try
            {
                // UniqueId must convert to an int; if it does not, the exception is caught at the
                // end of load and the page closes.
                canal = await DatosBBDD.getCanListas(Convert.ToInt32(item.UniqueId));


                Nombre.Text = canal.Nombre;
                Alias.Text = canal.Alias;
                visibilidad.IsToggled = canal.Visibilidad;
                favorito.IsToggled = canal.Favorito;
                cat.Text = canal.Categoria;
                pais.Text = canal.Pais;

                List<String> Lista = await Utilidades.ListaCanalesHub();
                Lista.Sort();
                // The blank entry at index 0 stands for "no EPG". The current EPG goes at index 1
                // so it can be selected even if the hub list lacks it. For example, hub ["B","A"]
                // with EPG "C" gives [" ","C","A","B"].
                Lista.Insert(0, " ");
                Lista.Insert(1, canal.EPG);
                selectorEPG.ItemsSource = Lista;
                selectorEPG.SelectedItem = canal.EPG;

                // The logo is filled only for IDLista of 0 or more, preferring UrlLogo over
                // Imagen.
                if (canal.IDLista > -1)
                {
                    if (canal.UrlLogo != null)
                    {
                        urllogo.Text = canal.UrlLogo;
                    }
                    else if (canal.Imagen != null)
                    {
                        urllogo.Text = canal.Imagen;
                    }

                    // The placeholder logo path is shown as an empty field.
                    if ("/logos/privadas.png".Equals(urllogo.Text))
                    {
                        urllogo.Text = "";
                    }
                }

                Listas listaObjeto = await DatosBBDD.getListas(canal.IDLista.ToString());
                // Fields are editable for IDLista 0, or for a positive list whose Url is "file"
                // when the setting allows editing file M3U lists. Short-circuiting means
                // listaObjeto.Url is read only in that last case. Every other IDLista disables
                // them.
                if (canal.IDLista == 0 || (canal.IDLista > 0 && Estadisticas.getEditListFileM3U() && listaObjeto.Url.Equals("file")))
                {
                    url.IsEnabled = true;
                    cat.IsEnabled = true;
                    pais.IsEnabled = true;
                    selectorEPG.IsEnabled = true;
                    baseLogo.IsEnabled = true;
                    urllogo.IsEnabled = true;
                    bturllogo.IsEnabled = true;
                }
                else if (canal.IDLista == -1)
                {

                    url.IsEnabled = false;
                    cat.IsEnabled = false;
                    pais.IsEnabled = false;
                    selectorEPG.IsEnabled = false;
                    baseLogo.IsEnabled = false;
                    urllogo.IsEnabled = false;
                    bturllogo.IsEnabled = false;
                }
                else
                {
                    url.IsEnabled = false;
                    cat.IsEnabled = false;
                    pais.IsEnabled = false;
                    selectorEPG.IsEnabled = false;
                    baseLogo.IsEnabled = false;
                    urllogo.IsEnabled = false;
                    bturllogo.IsEnabled = false;
                }

                try
                {
                    // Any exception here is swallowed, so the URL below is still filled.
                    selectorTipo.SelectedItem = canal.Tipo;
                }
                catch (Exception)
                {
                    //no tiene tipo,intenciadamente se deja vacío 
                }
                url.Text = canal.Url;

            }
            catch (Exception)
            {
                // Any failure while loading closes the page.
                await Navigation.PopAsync();
            }
        }

        async void goSave(object sender, EventArgs e)
        {
            barra.IsRunning = true;
            barra.IsVisible = true;

            // An empty alias stops the save and hides the spinner first.
            if (Alias.Text.ToString().Equals(""))
            {
                barra.IsRunning = false;
                barra.IsVisible = false;
                await Utilidades.ShowDialog(AppResources.RellenarAlias, "");
                return;
            }

            if (canal.Alias.Equals(Alias.Text.ToString()) == false)
            {
                canal.Alias = Alias.Text;
            }
            if (canal.Categoria.Equals(cat.Text.ToString()) == false)
            {
                canal.Categoria = cat.Text;
            }
            if (canal.Visibilidad != visibilidad.IsToggled)
            {
                canal.Visibilidad = visibilidad.IsToggled;
            }
            if (canal.Favorito != favorito.IsToggled)
            {
                canal.Favorito = favorito.IsToggled;
            }
            // An empty URL or country keeps the stored value, while the category can be cleared.
            if (canal.Url.Equals(url.Text.ToString()) == false && !url.Text.ToString().Equals(""))
            {
                canal.Url = url.Text;
            }
            if (canal.Pais.Equals(pais.Text.ToString()) == false && !pais.Text.ToString().Equals(""))
            {
                canal.Pais = pais.Text;
            }
            if (canal.EPG == null)
            {
                // A missing EPG is stored as the text "null", the same value the blank picker
                // entry maps to below.
                canal.EPG = "null";
            }
            if (selectorEPG.SelectedItem != null && (canal.EPG.Equals(selectorEPG.SelectedItem.ToString()) == false))
            {
                String epg = selectorEPG.SelectedItem.ToString();
                if (epg.Equals(" "))
                {
                    epg = "null";
                }
                canal.EPG = epg;
            }

            // A new logo is stored only when it is non-empty and differs from UrlLogo, or from
            // Imagen when UrlLogo is null. Otherwise Imagen is reloaded from storage.
            if (!string.IsNullOrEmpty(urllogo.Text) && urllogo.Text != (canal.UrlLogo ?? canal.Imagen))
            {
                canal.UrlLogo = urllogo.Text;
                canal.Imagen = urllogo.Text;
            }
            else
            {
                canal.Imagen = (await DatosBBDD.getCanListas(canal.ID)).Imagen;
            }
            // With no selection, Tipo becomes null.
            canal.Tipo = (String)selectorTipo.SelectedItem;
            // Save first, then refresh the data source and hub view, so the list shows the new
            // values when the page closes.
            await DatosBBDD.ActualizarCanalPrivado(canal);
            await SampleDataSource.Actualizar2();
            HubPage.actualizarVista();
            await Navigation.PopAsync();

            barra.IsRunning = false;
            barra.IsVisible = false;
        }

        void goCancel(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Opens the photo search for this channel, passing its ID as text.
            Navigation.PushAsync(new BuscarFotoParaCanal(canal.ID.ToString()));
        }
    }
}
