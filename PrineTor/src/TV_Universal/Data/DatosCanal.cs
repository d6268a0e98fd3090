using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.DataModel;

namespace TV_Universal.Data
{
    /// <summary>
    /// Canal tal como lo muestran las listas, hecho de una fila CanList; las horas son segundos desde 1970 (UTC).
    /// </summary>
    public class DatosCanal : INotifyPropertyChanged
    {
        private string uniqueId;
        private string title;
        private string content;
        private string description;
        private string imagePath;
        private string categoria;
        private string grupo;
        private string epg;
        private string vod;
        private Int64 horaInicio;
        private Int64 horaFin;
        private bool favorito;

        public event PropertyChangedEventHandler PropertyChanged;

        public DatosCanal(CanList canal)
        {
            uniqueId = canal.ID.ToString();
            title = string.IsNullOrEmpty(canal.Alias) ? canal.Nombre : canal.Alias;
            content = canal.Url;
            description = string.Empty;
            imagePath = canal.Imagen;
            categoria = canal.Categoria;
            grupo = canal.Categoria;
            epg = canal.EPG;
            vod = canal.UrlCarta;
            favorito = canal.Favorito;
        }

        public string UniqueId
        {
            get { return uniqueId; }
            set { Set(ref uniqueId, value); }
        }

        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }

        public string Content
        {
            get { return content; }
            set { Set(ref content, value); }
        }

        public string Description
        {
            get { return description; }
            set { Set(ref description, value); }
        }

        public string ImagePath
        {
            get { return imagePath; }
            set { Set(ref imagePath, value); }
        }

        public string Categoria
        {
            get { return categoria; }
            set { Set(ref categoria, value); }
        }

        public string Grupo
        {
            get { return grupo; }
            set { Set(ref grupo, value); }
        }

        public string EPG
        {
            get { return epg; }
            set { Set(ref epg, value); }
        }

        public string VOD
        {
            get { return vod; }
            set { Set(ref vod, value); }
        }

        public Int64 HoraInicio
        {
            get { return horaInicio; }
            set
            {
                if (Set(ref horaInicio, value))
                {
                    OnPropertyChanged(nameof(CheckVisibilidad));
                    OnPropertyChanged(nameof(Longitud));
                }
            }
        }

        public Int64 HoraFin
        {
            get { return horaFin; }
            set
            {
                if (Set(ref horaFin, value))
                {
                    OnPropertyChanged(nameof(CheckVisibilidad));
                    OnPropertyChanged(nameof(Longitud));
                }
            }
        }

        public bool Favorito
        {
            get { return favorito; }
            set { Set(ref favorito, value); }
        }

        /// <summary>
        /// Hay un programa en emision: se muestra su barra de progreso.
        /// </summary>
        public bool CheckVisibilidad
        {
            get
            {
                Int64 ahora = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return HoraFin > HoraInicio && ahora >= HoraInicio && ahora <= HoraFin;
            }
        }

        /// <summary>
        /// Parte ya emitida del programa actual, de 0 a 1.
        /// </summary>
        public double Longitud
        {
            get { return EPGFull.Progreso(HoraInicio, HoraFin); }
        }

        private bool Set<T>(ref T campo, T valor, [CallerMemberName] string propiedad = null)
        {
            if (Equals(campo, valor)) return false;
            campo = valor;
            OnPropertyChanged(propiedad);
            return true;
        }

        private void OnPropertyChanged(string propiedad)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propiedad));
        }
    }
}
