/*
 * Backs a form for adding a channel. It holds the picker lists for type, playback mode and EPG
 * channel, plus the entered URI, name, category and country. The constructor fills Tipos and Modos
 * at once and starts loadEPG, which fills EPG asynchronously after the constructor returns.
 * GoCancel leaves the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TVOnlinePlatform.DataModel;
using TVOnlinePlatform.ViewModel;
using PrineTor.Resx;
using Xamarin.Forms;

namespace PrineTor.ViewModel
{
    public class viewModelAdd : viewModelBase
    {
        public viewModelAdd()
        {
            // Tipos holds literal strings, while Modos takes localized resource strings.
            Tipos.Add("tv");
            Tipos.Add("radio");

            Modos.Add(AppResources.Reproductor);
            Modos.Add(AppResources.buscarEnWeb);

            loadEPG();
        }

        #region Propiedades

        /// <summary>
        /// The list properties have setters that replace the whole collection and notify, while the
        /// constructor and loadEPG add to the existing instance instead.
        /// </summary>
        ObservableCollection<string> tipos = new ObservableCollection<string>();
        public ObservableCollection<string> Tipos
        {
            get { return tipos; }
            set { tipos = value; OnPropertyChanged("Tipos"); }
        }

        string _tipoSeleccionado;
        public string TipoSeleccionado
        {
            get { return _tipoSeleccionado; }
            set { _tipoSeleccionado = value; OnPropertyChanged("TipoSeleccionado"); }
        }

        ObservableCollection<string> modos = new ObservableCollection<string>();
        public ObservableCollection<string> Modos
        {
            get { return modos; }
            set { modos = value; OnPropertyChanged("Modos"); }
        }

        string _modoSeleccionado;
        public string ModoSeleccionado
        {
            get { return _modoSeleccionado; }
            set { _modoSeleccionado = value; OnPropertyChanged("ModoSeleccionado"); }
        }

        ObservableCollection<string> epg = new ObservableCollection<string>();
        public ObservableCollection<string> EPG
        {
            get { return epg; }
            set { epg = value; OnPropertyChanged("EPG"); }
        }

        string _epgSeleccionado;
        public string EPGSeleccionado
        {
            get { return _epgSeleccionado; }
            set { _epgSeleccionado = value; OnPropertyChanged("EPGSeleccionado"); }
        }

        string _uri;
        public string URI
        {
            get { return _uri; }
            set { _uri = value; OnPropertyChanged("URI"); }
        }

        string _nombre;
        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; OnPropertyChanged("Nombre"); }
        }

        string _categoria;
        public string Categoria
        {
            get { return _categoria; }
            set { _categoria = value; OnPropertyChanged("Categoria"); }
        }

        string _pais;
        public string Pais
        {
            get { return _pais; }
            set { _pais = value; OnPropertyChanged("Pais"); }
        }

        bool _progresoON;
        public bool ProgresoON
        {
            get { return _progresoON; }
            set { _progresoON = value; OnPropertyChanged("ProgresoON"); }
        }
        #endregion

        #region Comandos
        /// <summary>
        /// A new Command is created on every read of the property.
        /// </summary>
        public ICommand GoSave
        {
            get
            {
                return new Command<object>(goSave);
            }
        }
        public ICommand GoCancel
        {
            get
            {
                return new Command<object>(goCancel);
            }
        }
        #endregion

        /*------- COMANDOS ------*/
        private async void loadEPG()
        {
            // The channel names are sorted, and then a single space is put first as a blank
            // choice; for example, ["B","A"] becomes [" ","A","B"]. EPG is cleared and refilled in
            // place, so bindings keep the same collection.
            var epgs = await TV_Universal.Utilidades.ListaCanalesHub();
            epgs.Sort();
            epgs.Insert(0, " ");

            EPG.Clear();
            foreach (var epg in epgs)
            {
                EPG.Add(epg);
            }
            // Selects the blank entry added above, so no channel is chosen by default.
            EPGSeleccionado = " ";
        }

        private void goSave(object obj)
        {
        }

        private void goCancel(object obj)
        {
            // Returns to the previous page on the main page's navigation stack.
            App.Instance.MainPage.Navigation.PopAsync();
        }
    }
}
