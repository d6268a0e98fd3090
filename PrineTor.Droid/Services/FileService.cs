using System;
using System.Globalization;
using System.IO;

namespace PrineTor.Droid.Services
{
    public class FileService : IFile
    {
        static string Ruta(string dir, string nombre)
        {
            return Path.Combine(Folders.Files, dir ?? "", nombre);
        }

        public bool existeFichero(string nombre, string dir)
        {
            return File.Exists(Ruta(dir, nombre));
        }

        public void delFichero(string nombre, string dir)
        {
            File.Delete(Ruta(dir, nombre));
        }

        public bool writeBytes(string nombre, string dir, byte[] datos)
        {
            try
            {
                Directory.CreateDirectory(Path.Combine(Folders.Files, dir ?? ""));
                File.WriteAllBytes(Ruta(dir, nombre), datos);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string rutaImagenes(string dir, string nombre)
        {
            return Ruta(dir, nombre);
        }

        /// <summary>Writes the programme as an iCalendar event in the calendar folder.</summary>
        public void crearCitaCalendario(string Programa, string Canal, string fecha, string hora)
        {
            var inicio = DateTime.Parse(fecha + " " + hora, CultureInfo.CurrentCulture);
            var nombre = string.Join("_", (Programa + " " + inicio.ToString("yyyyMMddHHmm")).Split(Path.GetInvalidFileNameChars()));
            File.WriteAllLines(Path.Combine(Folders.Sub("calendar"), nombre + ".ics"), new[]
            {
                "BEGIN:VCALENDAR", "VERSION:2.0", "PRODID:-//PrineTor//ES", "BEGIN:VEVENT",
                "UID:" + Guid.NewGuid(), "DTSTAMP:" + DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'"),
                "DTSTART:" + inicio.ToString("yyyyMMdd'T'HHmmss"), "SUMMARY:" + Programa, "LOCATION:" + Canal,
                "END:VEVENT", "END:VCALENDAR"
            });
        }

        public string rutaIconPrivado(string nombre)
        {
            return Path.Combine(Folders.Sub("iconos"), nombre);
        }

        public string rutaRoot()
        {
            return Folders.Home;
        }

        /// <summary>Title, artist, album, genre and duration in milliseconds, from the file's tags.</summary>
        public Tuple<string, string, string, string, string> GetMusicProperty(string ruta)
        {
            try
            {
                using (var file = TagLib.File.Create(ruta))
                {
                    var tag = file.Tag;
                    return Tuple.Create(tag.Title, tag.FirstPerformer, tag.Album, tag.FirstGenre, ((long)file.Properties.Duration.TotalMilliseconds).ToString());
                }
            }
            catch (Exception)
            {
                return Tuple.Create<string, string, string, string, string>(null, null, null, null, "0");
            }
        }
    }
}
