/*
 * Shows a video-on-demand list for the channel held in TV_Universal.RedP2P.ChannelVoD. The
 * constructor binds the list view to VoDs and starts load, which decodes the channel's UrlCarta
 * and chooses a source: YoutubeVoD for youtube.com/user/ or youtube.com/channel/ addresses,
 * otherwise DatosBBDD.ParseDataVOD with a page number. Each fetch runs through Task.Run, and its
 * results are added to VoDs on the main thread. When the list nears its end, the threshold handler
 * fetches more from the same source, with isRunning preventing overlapping requests. Selecting an
 * item stores it on YoutubeVoD.Instance and pushes an ItemPage for it.
 */
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Net.NetworkInformation;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using PrineTor.DataModel;
using Xamarin.Forms.Xaml;
using System.Linq;
using Xamarin.DataModel;
using TVOnlinePlatform.DataModel;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoDView : ContentPage
    {

        /// <summary>
        /// Zero-based page index sent as a string to ParseDataVOD; it goes up by one after each
        /// non-null result from that source.
        /// </summary>
        int page = 0;
        /// <summary>
        /// Bound as listado's ItemsSource, so every item added here appears in the list.
        /// </summary>
        ObservableCollection<VoDGeneric> VoDs = new ObservableCollection<VoDGeneric>();
        /// <summary>
        /// Decoded catalogue address, set by load and read again by the threshold handler so that
        /// both pick the same source.
        /// </summary>
        string url = "";
        /// <summary>
        /// True while a load-more fetch is in progress; it is cleared on the main thread when that
        /// fetch adds items or returns null.
        /// </summary>
        bool isRunning = false;

        public VoDView()
        {

            InitializeComponent();
            Title = Resx.AppResources.VoDSeccion;
            // The binding is set before load runs, so the items load adds show up in the list.
            listado.ItemsSource = VoDs;
            load();

        }

        private async void load()
        {

            barra.IsRunning = true;
            barra.IsVisible = true;

            // Without a catalogue address there is nothing to list, so the page removes itself
            // from the navigation stack.
            if (TV_Universal.RedP2P.ChannelVoD.UrlCarta == null)
            {
                Navigation.PopAsync();
                return;
            }

            Title = Resx.AppResources.VoDSeccion + " - " + TV_Universal.RedP2P.ChannelVoD.Alias;

            // The description line is filled only when the text is non-empty and the channel is
            // Public.
            if (TV_Universal.RedP2P.ChannelVoD.DescCarta != null && !TV_Universal.RedP2P.ChannelVoD.DescCarta.Equals("") && TV_Universal.RedP2P.ChannelVoD.Public)
            {
                DescCarta.Text = Resx.AppResources.DescCartavod + " " + TV_Universal.RedP2P.ChannelVoD.DescCarta;
            }

            int count = 0;
            // The stored address is Base64-decoded and then matched with Contains: an address with
            // youtube.com/user/ takes the first branch, youtube.com/channel/ the second, and
            // anything else goes to ParseDataVOD.
            url = TV_Universal.Utilidades.Base64Decode(TV_Universal.RedP2P.ChannelVoD.UrlCarta);
            if (url.Contains("youtube") && url.Contains("youtube.com/user/"))
            {
                await Task.Run(async () =>
                {
                    // The last argument is true only when Tipo equals "tv" exactly.
                    List<VoDGeneric> lvod = await YoutubeVoD.Instance.GetByUser(url, TV_Universal.RedP2P.ChannelVoD.Public, TV_Universal.RedP2P.ChannelVoD.Tipo.Equals("tv"));
                    if (lvod == null)
                    {
                        return;
                    }
                    // count is set on the worker and read after the await to choose between the
                    // list and the message.
                    count = lvod.Count;
                    // VoDs is bound to the UI, so items are added on the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            foreach (VoDGeneric vod in lvod)
                            {
                                VoDs.Add(vod);

                            }
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                    });
                });

            }
            else if (url.Contains("youtube") && url.Contains("youtube.com/channel/"))
            {
                await Task.Run(async () =>
                {
                    // Channel addresses use the same GetByUser call as user addresses.
                    List<VoDGeneric> lvod = await YoutubeVoD.Instance.GetByUser(url, TV_Universal.RedP2P.ChannelVoD.Public, TV_Universal.RedP2P.ChannelVoD.Tipo.Equals("tv"));
                    if (lvod == null)
                    {
                        return;
                    }
                    count = lvod.Count;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foreach (VoDGeneric vod in lvod)
                        {
                            VoDs.Add(vod);

                        }
                    });
                });

            }
            else
            {
                await Task.Run(async () =>
                {
                    // The first request is sent with page "0".
                    List<VoDGeneric> lvod = await DatosBBDD.ParseDataVOD(url, page.ToString());
                    if (lvod == null)
                    {
                        return;
                    }
                    count = lvod.Count;
                    page++;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foreach (VoDGeneric vod in lvod)
                        {
                            VoDs.Add(vod);

                        }
                    });
                });

            }

            // A null result returns before count is set, so it stays 0 and the message is shown in
            // place of the list.
            if (count == 0)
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
            VoDGeneric vod = e.SelectedItem as VoDGeneric;
            if (vod == null)
                return;
            listado.SelectedItem = null; //limpiamos el tap...
            // The chosen item is stored on the YoutubeVoD singleton and also passed to ItemPage as
            // its third argument.
            YoutubeVoD.Instance.VoDGeneric = vod;
            Navigation.PushAsync(new ItemPage(null, null, vod));

        }

        private async void listado_RemainingItemsThresholdReached(object sender, EventArgs e)
        {

            // Threshold events that arrive while a fetch is already running are ignored.
            if (isRunning)
            {
                return;
            }

            isRunning = true;

            barra.IsRunning = true;
            barra.IsVisible = true;

            if (url.Contains("youtube") && (url.Contains("youtube.com/user/") || url.Contains("youtube.com/channel/")))
            {
                await Task.Run(async () =>
                {
                    // GetByUserMore receives no address, only the Public flag and the tv flag.
                    List<VoDGeneric> lvod = await YoutubeVoD.Instance.GetByUserMore(TV_Universal.RedP2P.ChannelVoD.Public, TV_Universal.RedP2P.ChannelVoD.Tipo.Equals("tv"));
                    if (lvod == null)
                    {
                        // A null result still hides the bar and clears isRunning, so a later
                        // threshold event can try again.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            barra.IsRunning = false;
                            barra.IsVisible = false;
                            isRunning = false;
                        });
                        return;
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foreach (VoDGeneric vod in lvod)
                        {
                            VoDs.Add(vod);

                        }
                        barra.IsRunning = false;
                        barra.IsVisible = false;
                        isRunning = false;

                    });
                });

            }
            else
            {
                await Task.Run(async () =>
                {
                    // page already holds the next index: after the first load returns results it
                    // is 1, so this request sends "1".
                    List<VoDGeneric> lvod = await DatosBBDD.ParseDataVOD(url, page.ToString());
                    if (lvod == null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            barra.IsRunning = false;
                            barra.IsVisible = false;
                            isRunning = false;
                        });
                        return;
                    }
                    page++;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foreach (VoDGeneric vod in lvod)
                        {
                            VoDs.Add(vod);
                        }
                        barra.IsRunning = false;
                        barra.IsVisible = false;
                        isRunning = false;
                    });
                });

            }

        }

        /// <summary>
        /// Ignores the event unless exactly one item is selected and that item is a VoDGeneric.
        /// </summary>
        private void listado_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (e.CurrentSelection == null)
            {
                return;
            }
            if (e.CurrentSelection.Count != 1)
            {
                return;
            }
            VoDGeneric vod = e.CurrentSelection[0] as VoDGeneric;
            if (vod == null)
            {
                return;
            }
            listado.SelectedItem = null; //limpiamos el tap...
            YoutubeVoD.Instance.VoDGeneric = vod;
            Navigation.PushAsync(new ItemPage(null, null, vod));
        }
    }
}
