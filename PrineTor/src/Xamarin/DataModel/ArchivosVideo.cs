using System.ComponentModel;
using SQLite;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Grabacion guardada en la carpeta de grabaciones (tabla ArchivosVideo).
    /// </summary>
    public class ArchivosVideo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        [PrimaryKey]
        public string NameFile { get; set; }

        private string alias;
        public string Alias
        {
            get { return alias; }
            set
            {
                if (alias == value) return;
                alias = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Alias)));
            }
        }

        public bool isLive { get; set; }
    }
}
