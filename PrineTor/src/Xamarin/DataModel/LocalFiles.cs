using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PrineTor;
using Xamarin.Forms;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Recorre las carpetas del almacenamiento local, empezando por IFile.rutaRoot().
    /// </summary>
    public class LocalFiles
    {
        static LocalFiles item;
        public static LocalFiles Instance
        {
            get
            {
                if (item == null)
                {
                    item = new LocalFiles();
                }
                return item;
            }
        }

        public Task<List<ArchivosLocales>> getFolderRoot()
        {
            return getFolderNext(DependencyService.Get<IFile>().rutaRoot());
        }

        public Task<List<ArchivosLocales>> getFolderNext(string ruta)
        {
            List<ArchivosLocales> lista = new List<ArchivosLocales>();
            try
            {
                DirectoryInfo carpeta = new DirectoryInfo(ruta);
                if (carpeta.Exists)
                {
                    foreach (DirectoryInfo sub in carpeta.GetDirectories().OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase))
                    {
                        if ((sub.Attributes & FileAttributes.Hidden) != 0) continue;
                        lista.Add(new ArchivosLocales() { NameFile = sub.Name, Ruta = sub.FullName });
                    }
                }
            }
            catch (Exception)
            {
            }
            return Task.FromResult(lista);
        }
    }
}
