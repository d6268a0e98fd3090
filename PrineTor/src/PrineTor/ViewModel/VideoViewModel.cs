/*
 * Exposes video playback options for binding: zoom mode, stretching to full screen, radio mode and
 * starting in full screen. Each getter reads straight from TV_Universal.Estadisticas,
 * Helpers.Settings or a platform service, and each setter writes there before notifying, so the
 * view model caches no option values itself.
 */
using System.Collections.Generic;
using System.Windows.Input;
using TVOnlinePlatform.ViewModel;
using PrineTor.Controls;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Server;

namespace PrineTor.ViewModel
{
    public class VideoViewModel : viewModelBase
    {
        /// <summary>
        /// Built from resource strings when the instance is created, so it uses the language that
        /// is loaded at that moment.
        /// </summary>
        public List<string> modosZoom = new List<string>
        {
            Resx.AppResources.zoom0,
            Resx.AppResources.zoom1
        };
 

        public VideoViewModel()
        {
        }
        

        public List<string> ModosZoom
        {
            get
            {
                return this.modosZoom;
            }
        }

        public int OptionZoom
        {
            get
            {
                // Read from the statistics store on every get, so a change made elsewhere shows up
                // on the next binding read.
                return TV_Universal.Estadisticas.leerZoomPlay();
            }
            set
            {
                TV_Universal.Estadisticas.updateZoomPlay(value);
                OnPropertyChanged("OptionZoom");
            }           
        }

        public bool BTEstirarPantallaCompleta
        {
            get
            {
                return TV_Universal.Estadisticas.leerEstirarPantallaCompleta();
            }
            set
            {
                TV_Universal.Estadisticas.updateEstirarPantallaCompleta(value);
                OnPropertyChanged("BTEstirarPantallaCompleta");
            }
        }

        public bool ModoRadio
        {
            get
            {
                return Helpers.Settings.ModoRadio;
            }
            set
            {
                Helpers.Settings.ModoRadio = value;
                OnPropertyChanged("ModoRadio");
            }
        }

        public bool ModoRadioVisible
        {
            get
            {
                // Asked of the platform dataphone service on every read; there is no setter and no
                // change notification.
                return DependencyService.Get<dataphone>().modeTVRadio();
            }   
        }

        public bool BTAutomaticFullScreen
        {
            get
            {
                return Helpers.Settings.startFullScreen;
            }
            set
            {
                Helpers.Settings.startFullScreen = value;
                OnPropertyChanged("BTAutomaticFullScreen");
            }
        }

        public ICommand BTbackupremote { get; }
        public ICommand BTInitTV { get; }
    }
}
