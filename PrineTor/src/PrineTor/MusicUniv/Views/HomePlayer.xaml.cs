/*
 * Mirrors the shared CrossMediaManager player on a music screen. The constructor subscribes to the
 * player's position and state events and fills the page's frame with a MiMusica view. From then on
 * the page keeps the title, artist, duration labels, the play/pause buttons and a slider running
 * from 0 to 1 in step with playback. State changes swap which button is visible and, on Playing,
 * reread the current queue item. Position changes turn elapsed time into a fraction of
 * TotalSeconds, and slider_ValueChanged turns that fraction back into a seek. The buttons forward
 * to the media manager or CoreMusic and ignore any exception.
 */
using MediaManager.Playback;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System;
using MediaManager;
using MediaManager.Player;
using PrineTor.MusicUniv.Services;

namespace PrineTor.MusicUniv.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePlayer : ContentPage
    {
        /// <summary>
        /// Duration of the current item in seconds, set by updateUI. A value of 0 means unknown and
        /// disables both the progress fraction and seeking.
        /// </summary>
        double TotalSeconds = 0;

       
        /// <summary>
        /// Holds the frame of the most recently constructed page.
        /// </summary>
        internal static Frame Instance { get; set; }
        public HomePlayer()
        {
            InitializeComponent();
         
            CrossMediaManager.Current.PositionChanged += Current_PositionChanged;
            CrossMediaManager.Current.StateChanged += Current_StateChanged;
          
            Instance = frame;
            MiMusica mm = new MiMusica();
            mm.OnLoad();
            frame.Content = mm;

            try
            {
                // Any failure while setting the title is ignored so construction still finishes.
                MainPage.Instance.Title = Resx.AppResources.MusicMiMusica;
            }
            catch (Exception)
            {
              
            }
            try
            {
                // The advertised name joins the device name, model and manufacturer with spaces;
                // errors here are ignored as well.
                TV_Universal.RedP2P.minombre = DeviceInfo.Name +" " + DeviceInfo.Model + " "  + DeviceInfo.Manufacturer;
                TV_Universal.RedP2P.ActivarAnuncio();
                Xamarin.controlRemotoNube.escuchar();
            }
            catch (Exception)
            {
              
            }
        }

        private void updateUI()
        {

            try
            {
                var medi = CrossMediaManager.Current.Queue.Current;
                Titulo.Text = medi.DisplayTitle;
                Artista.Text = medi.Artist;

                // A 1:05:30 item shows "1:05:30" with an unpadded hour, while a 3:07 item shows
                // "03:07".
                if (medi.Duration.TotalHours >= 1)
                {
                    MaxDur.Text = medi.Duration.ToString("h\\:mm\\:ss");
                }
                else
                {
                    MaxDur.Text = medi.Duration.ToString("mm\\:ss");
                }
                TotalSeconds = medi.Duration.TotalSeconds;
            }
            catch (Exception)
            {
                // Reached when there is no current item or reading it throws; the labels are
                // cleared and TotalSeconds is reset to 0, which blocks seeking.
                Titulo.Text = "";
                Artista.Text = "";
                MaxDur.Text = "--:--";
                TotalSeconds = 0;
            }
           
        }
        private void Current_StateChanged(object sender, StateChangedEventArgs e)
        {
            
            // Events may arrive off the UI thread, so control changes are posted to the main
            // thread. Buffering, Loading and Playing show pause; Paused, Stopped and Failed show
            // play. Only Playing refreshes the track details.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                switch (e.State)
                {
                    case MediaPlayerState.Buffering:
                        btPlay.IsVisible = false;
                        btPause.IsVisible = true;
                        break;
                    case MediaPlayerState.Loading:

                        btPlay.IsVisible = false;
                        btPause.IsVisible = true;
                       
                        break;
                    case MediaPlayerState.Paused:
                        btPlay.IsVisible = true;
                        btPause.IsVisible = false;
                        break;
                    case MediaPlayerState.Stopped:
                        btPlay.IsVisible = true;
                        btPause.IsVisible = false;
                        break;
                    case MediaPlayerState.Playing:
                        btPlay.IsVisible = false;
                        btPause.IsVisible = true;
                        updateUI();

                        break;
                    case MediaPlayerState.Failed:
                        btPlay.IsVisible = true;
                        btPause.IsVisible = false;
                        break;
                    default:
                        break;
                }
            });


        }
        private void Current_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            try
            {
                TimeSpan dd = e.Position;
                double porcentage = 0;
                // Guards against dividing by zero while the duration is unknown. For example, 90 s
                // into a 240 s track gives 0.375.
                if (TotalSeconds > 0)
                {
                     
                    porcentage = dd.TotalSeconds / TotalSeconds;
                }
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (dd.TotalHours >= 1)
                        {
                            // Here the hours are padded, for example "01:02:03".
                            Dur.Text = dd.ToString("hh\\:mm\\:ss");
                        }
                        else
                        {
                            Dur.Text = dd.ToString("mm\\:ss");
                        }
                        slider.Value = porcentage;

                    }
                    catch (Exception)
                    {
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        private void slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {

            // Ordinary position updates move the slider by small steps, so only a jump larger than
            // 0.1, a tenth of the track, to a nonzero value triggers a seek. For example, 0.5 on a
            // 240 s track seeks to 120 s.
            if (e.NewValue != 0 && TotalSeconds != 0 && Math.Abs(e.NewValue - e.OldValue) > 0.1)
            {
                // The target is rounded to whole seconds.
                CrossMediaManager.Current.SeekTo(new TimeSpan(0, 0, Convert.ToInt32(Math.Round(TotalSeconds * e.NewValue))));
            }
     
        }

        private void BTNext(object sender, EventArgs e)
        {
            try
            {
                CoreMusic.Instance.siguientes();
            }
            catch (Exception)
            {
            }
        }

        private void BTPause(object sender, EventArgs e)
        {
            try
            {
                CrossMediaManager.Current.Pause();
            }
            catch (Exception)
            {
            }
        }

        private void BTPlay(object sender, EventArgs e)
        {
            try
            {
                CrossMediaManager.Current.Play();
            }
            catch (Exception)
            {
            }
        }

        private void BTPrev(object sender, EventArgs e)
        {
            try
            {
                CoreMusic.Instance.atras();
            }
            catch (Exception)
            {
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Each tap reverses the current IsPresented value.
            MainPage.Instance.IsPresented = !MainPage.Instance.IsPresented;
        }
    }
}
