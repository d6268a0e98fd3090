using System.ComponentModel;

namespace PrineTor.MusicUniv.Models
{
    /// <summary>
    /// Cancion de OneDrive en la cola de descargas.
    /// </summary>
    public class DescargarArchivo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Archivo Archivo { get; set; }
        public Cancion Can { get; set; }

        private string status;
        public string Status
        {
            get { return status; }
            set
            {
                if (status == value) return;
                status = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
            }
        }
    }
}
