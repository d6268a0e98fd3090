using System.ComponentModel;
using System.Threading;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Transferencia en curso de una grabacion a otro dispositivo; token cancela la transferencia.
    /// </summary>
    public class Transferencias : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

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

        public CancellationTokenSource token { get; set; }
    }
}
