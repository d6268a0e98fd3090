using System;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Programa de la parrilla de EPG; las horas son segundos desde 1970 (UTC).
    /// </summary>
    public class EPGFull
    {
        public int ID { get; set; }
        public string NombreCanal { get; set; }
        public string AliasCanal { get; set; }
        public string NombrePrograma { get; set; }
        public Int64 HoraInicio { get; set; }
        public Int64 HoraFin { get; set; }
        public string Imagen { get; set; }

        /// <summary>
        /// Hora local de comienzo, corta ("HH:mm").
        /// </summary>
        public string HoraInicioString
        {
            get { return DateTimeOffset.FromUnixTimeSeconds(HoraInicio).LocalDateTime.ToString("t"); }
        }

        /// <summary>
        /// Parte ya emitida del programa, de 0 a 1.
        /// </summary>
        public double Longitud
        {
            get { return Progreso(HoraInicio, HoraFin); }
        }

        /// <summary>
        /// Parte ya emitida, de 0 a 1, de un programa de inicio a fin (segundos desde 1970).
        /// </summary>
        public static double Progreso(Int64 inicio, Int64 fin)
        {
            if (fin <= inicio) return 0;
            double hecho = (double)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - inicio) / (fin - inicio);
            return Math.Max(0, Math.Min(1, hecho));
        }

        /// <summary>
        /// El programa se esta emitiendo ahora.
        /// </summary>
        public bool IsVisibleProgress
        {
            get
            {
                Int64 ahora = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return ahora >= HoraInicio && ahora <= HoraFin;
            }
        }
    }
}
