using System.ComponentModel;

namespace PrineTor.MusicUniv.ViewModels
{
    /// <summary>
    /// Base de los view models de musica y fotos: aviso de cambios y estado de carga (IsBusy).
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; OnPropertyChanged("IsBusy"); }
        }
    }
}
