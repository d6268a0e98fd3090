/*
 * Drives playback on a remote device by sending named text requests through controlRemotoNube, one
 * command per button. Each transport method sets Busy, awaits its request and then clears Busy, so
 * a tap made while a request is pending is dropped. Repeat and shuffle are tracked locally in repe
 * and alea, and each is flipped before the matching on or off request is sent. Picking a device
 * opens a separate page, and Ready and NameDevice are re-raised when that page closes.
 */
using System;
using System.Windows.Input;
using PrineTor.MusicUniv.Services;
using PrineTor.PageXaml;
using PrineTor.Resx;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;

namespace PrineTor.MusicUniv.ViewModels
{
    public class DispositivoRemotoViewModel : BaseViewModel
    {
        /// <summary>
        /// Local toggle state that starts off. It is never read back from the device, so the first
        /// tap always sends the on request.
        /// </summary>
        internal bool repe = false;
        internal bool alea = false;
        /// <summary>
        /// Guards the playback requests. It is separate from the inherited IsBusy used by goDevice,
        /// so a device pick and a request can overlap.
        /// </summary>
        internal bool busy = false;
        public bool Busy
        {
            get
            {
                return busy;
            }
            set
            {
                busy = value;
                OnPropertyChanged("Busy");
            }
        }
        /// <summary>
        /// Computed from the shared device id, so the UI only sees a new value when refresh raises
        /// its change.
        /// </summary>
        public bool Ready
        {
            get
            {
                return Xamarin.controlRemotoNube.deviceId != null;
            }
        }
        public string NameDevice
        {
            get
            {
                // With no device chosen, the localized prompt to pick one is shown instead of a
                // device name.
                if (Xamarin.controlRemotoNube.deviceId == null)
                {
                    return AppResources.Musicbtselecremoto;
                }
                return Xamarin.controlRemotoNube.deviceName;
            }
        }
        public ICommand BTDevice { get; }
        public ICommand BTatras { get; }
        public ICommand BTplaybt { get; }
        public ICommand BTpause { get; }
        public ICommand BTnext { get; }
        public ICommand BTaleatorio { get; }
        public ICommand BTrepetir { get; }

        public DispositivoRemotoViewModel()
        {
            BTDevice = new Command(() =>
            {
                goDevice();
            });
            BTpause = new Command(() =>
            {
                pause();
            });
            BTatras = new Command(() =>
            {
                atras();
            });
            BTnext = new Command(() =>
            {
                siguientes();
            });
            BTplaybt = new Command(() =>
            {
                play();
            });
            BTrepetir = new Command(() =>
            {
                repetir();
            });
            BTaleatorio = new Command(() =>
            {
                aleatorio();
            });

        }
        internal void refresh()
        {
            OnPropertyChanged(nameof(NameDevice));
            OnPropertyChanged(nameof(Ready));
        }
        private async void goDevice()
        {
            // IsBusy is cleared as soon as PushAsync returns, which happens once the page is
            // shown, not when it closes.
            if (IsBusy) return;
            IsBusy = true;
            var elegir = new AllDevicesRemotes();
            // The chosen device is only surfaced through Ready and NameDevice, so both are
            // re-raised when the picker page disappears.
            elegir.Disappearing += (s, e) => refresh();
            await App.mainNav.Navigation.PushAsync(elegir);
            IsBusy = false;
        }
        internal async void pause()
        {
            if (Busy) return;
            Busy = true;
            await Xamarin.controlRemotoNube.sendRequest("pausa");

            Busy = false;
        }
        internal async void atras()
        {
            if (Busy) return;
            Busy = true;
            await Xamarin.controlRemotoNube.sendRequest("atras");

            Busy = false;
        }

        internal async void siguientes()
        {
            if (Busy) return;
            Busy = true;
            await Xamarin.controlRemotoNube.sendRequest("siguiente");

            Busy = false;
        }

        internal async void play()
        {
            if (Busy) return;
            Busy = true;
            await Xamarin.controlRemotoNube.sendRequest("play");

            Busy = false;
        }

        internal async void repetir()
        {
            if (Busy) return;
            Busy = true;
            // The flag is flipped before sending: starting from off, the first call sends
            // repetiron and the next sends repetiroff.
            repe = !repe;
            if (repe)
            {
                await Xamarin.controlRemotoNube.sendRequest("repetiron");
            }
            else
            {
                await Xamarin.controlRemotoNube.sendRequest("repetiroff");
            }
            Busy = false;
        }

        internal async void aleatorio()
        {
            if (Busy) return;
            Busy = true;
            alea = !alea;
            if (alea)
            {
                await Xamarin.controlRemotoNube.sendRequest("aleatorioon");
            }
            else
            {
                await Xamarin.controlRemotoNube.sendRequest("aleatoriooff");
            }

            Busy = false;
        }
    }
}
