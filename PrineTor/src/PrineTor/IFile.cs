/*
 * Declares file operations addressed by a name and a directory, such as existence checks, deletion
 * and byte writes, plus path lookups and calendar entries.
 */
using System;
using System.Runtime;

namespace PrineTor
{
    public interface IFile
    {
        bool existeFichero(string nombre, string dir);
        void delFichero(string nombre, string dir);

        bool writeBytes(string nombre, string dir, byte[] datos);
        string rutaImagenes(string dir, string nombre);
		void crearCitaCalendario(string Programa, string Canal, string fecha, string hora);
        string rutaIconPrivado(string nombre);
        string rutaRoot();
        /// <summary>
        /// Returns five strings read for the file at ruta.
        /// </summary>
        Tuple<String, String, String, String, String> GetMusicProperty(String ruta);


    }
}
