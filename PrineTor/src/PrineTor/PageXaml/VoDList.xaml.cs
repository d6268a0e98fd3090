/*
 * Lists the channels that carry a VoD value, built once on construction from SampleDataSource, and
 * shows a message in place of the list when none qualify; picking a channel loads its data by
 * UniqueId into RedP2P.ChannelVoD and then opens VoDView.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrineTor.Controls;
using PrineTor.PageXaml;
using TV_Universal;
using PrineTor.Resx;
using TV_Universal.Data;
using TVOnlinePlatform.DataModel;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoDList : ContentPage
    {
        public VoDList()
        {
            InitializeComponent();
            Title = AppResources.VoD;
            load();
        }

        async void load()
        {
            barra.IsRunning = true;
            barra.IsVisible = true;

            var items = SampleDataSource.GetItemsList();
            List<DatosCanal> fil = new List<DatosCanal>();
            foreach (DatosCanal ramo in items)
            {
                // Keeps only channels whose VOD is neither null nor empty; items with VOD "a",
                // null and "" leave one entry in fil.
                if (ramo.VOD != null && !ramo.VOD.Equals(""))
                {
                    fil.Add(ramo);
                }
            }
            listado.ItemsSource = fil;
            if (fil.Count == 0)
            {
                listado.IsVisible = false;
                msg.IsVisible = true;
            }
            else
            {
                listado.IsVisible = true;
                msg.IsVisible = false;
            }
            barra.IsRunning = false;
            barra.IsVisible = false;
        }

        async void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            DatosCanal item = (DatosCanal)e.SelectedItem;
            if (item == null)
                return;

            // Clearing the selection lets the same row be picked again; the resulting null
            // selection event is caught by the check above.
            listado.SelectedItem = null;

            // VoDView is pushed only after this await finishes and ChannelVoD holds the loaded
            // channel.
            RedP2P.ChannelVoD = await DatosBBDD.ProcesadoCanalID(item.UniqueId);
            Navigation.PushAsync(new PageXaml.VoDView());
        }
    }
}
