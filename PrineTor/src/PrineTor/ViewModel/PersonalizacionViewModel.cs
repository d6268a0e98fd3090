using System.Collections.Generic;
using TVOnlinePlatform.ViewModel;

namespace PrineTor.ViewModel
{
    public class PersonalizacionViewModel : viewModelBase
    {
        List<string> modosMain = new List<string>
        {
            Resx.AppResources.modomain0,
            Resx.AppResources.modomain1,
            Resx.AppResources.modomain2,
            Resx.AppResources.modomain3,
            Resx.AppResources.modomain4,
            Resx.AppResources.modomain5,
            Resx.AppResources.modomain6,
            Resx.AppResources.modomain7,
            Resx.AppResources.modomain8,
            Resx.AppResources.modomain9
        };

        public PersonalizacionViewModel()
        {
        }

        public bool BTHablar
        {
            get
            {
                return Helpers.Settings.Hablar;
            }
            set
            {
                Helpers.Settings.Hablar = value;
                OnPropertyChanged("BTHablar");
            }
        }

        public bool BTEPGCompleto
        {
            get
            {
                return Helpers.Settings.EPGCompletoPais;
            }
            set
            {
                Helpers.Settings.EPGCompletoPais = value;
                OnPropertyChanged("BTEPGCompleto");
            }
        }

        public bool BTOcultarURL
        {
            get
            {
                return Helpers.Settings.OcultarURLPrivadas;
            }
            set
            {
                Helpers.Settings.OcultarURLPrivadas = value;
                OnPropertyChanged("BTOcultarURL");
            }
        }

        public bool BTDefaultLogo
        {
            get
            {
                return Helpers.Settings.DefaultLogo;
            }
            set
            {
                Helpers.Settings.DefaultLogo = value;
                OnPropertyChanged("BTDefaultLogo");
            }
        }

        public bool BTEditListM3U
        {
            get
            {
                return Helpers.Settings.EditListFileM3U;
            }
            set
            {
                Helpers.Settings.EditListFileM3U = value;
                OnPropertyChanged("BTEditListM3U");
            }
        }

        public List<string> ModosMain
        {
            get
            {
                return this.modosMain;
            }
        }

        //Modo de la pantalla principal (Settings.Organizacion)
        public int OptionMain
        {
            get
            {
                return Helpers.Settings.Organizacion;
            }
            set
            {
                Helpers.Settings.Organizacion = value;
                OnPropertyChanged("OptionMain");
            }
        }
    }
}
