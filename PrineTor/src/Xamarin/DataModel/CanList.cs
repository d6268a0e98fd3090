using System.ComponentModel;
using SQLite;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Canal de la lista: IDLista 0 = añadido a mano, mayor que 0 = Listas.ID; EPG "null" = sin guia.
    /// Avisa cuando cambia su visibilidad, que los gestores muestran y cambian.
    /// </summary>
    public class CanList : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Nombre { get; set; }
        public string Alias { get; set; }
        public string Url { get; set; }
        public string Categoria { get; set; }
        public string Pais { get; set; }
        public string EPG { get; set; }
        public string Imagen { get; set; }
        public string UrlLogo { get; set; }
        public string Datos { get; set; }
        public string Tipo { get; set; }
        public string UrlCarta { get; set; }
        public string DescCarta { get; set; }
        bool visibilidad;
        public bool Visibilidad
        {
            get { return visibilidad; }
            set
            {
                visibilidad = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Visibilidad"));
            }
        }
        public bool Favorito { get; set; }
        public bool Public { get; set; }
        public int IDLista { get; set; }
        public int Player { get; set; }
    }
}
