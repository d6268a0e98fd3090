using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xamarin.Essentials;

namespace TV_Universal.grabar
{
    /// <summary>
    /// Grabaciones en este dispositivo: cada una copia el stream del canal a un archivo de la carpeta grabaciones,
    /// con su fila ArchivosVideo (isLive mientras se graba).
    /// </summary>
    internal static class GestorGrabaciones
    {
        private static readonly HttpClient cliente = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        //Grabaciones en curso por NameFile, para poder pararlas
        private static readonly ConcurrentDictionary<string, CancellationTokenSource> enCurso = new ConcurrentDictionary<string, CancellationTokenSource>();

        public static string carpeta
        {
            get { return Path.Combine(FileSystem.AppDataDirectory, "grabaciones"); }
        }

        /// <summary>
        /// Graba el canal durante la duracion indicada (0: hasta que se pare o acabe el stream).
        /// </summary>
        public static async Task PrepararURLGrabar(CanList canal, TimeSpan duracion)
        {
            ArchivosVideo grabacion = new ArchivosVideo
            {
                NameFile = DateTime.Now.ToString("yyyyMMdd_HHmmss_") + Guid.NewGuid().ToString("N").Substring(0, 6) + ".ts",
                Alias = string.IsNullOrEmpty(canal.Alias) ? canal.Nombre : canal.Alias,
                isLive = true
            };
            CancellationTokenSource token = new CancellationTokenSource();
            if (duracion.TotalSeconds > 0)
            {
                token.CancelAfter(duracion);
            }
            enCurso[grabacion.NameFile] = token;
            try
            {
                Directory.CreateDirectory(carpeta);
                await DatosBBDD.ActualizarGrabacion(grabacion);
                using (HttpResponseMessage respuesta = await cliente.GetAsync(canal.Url, HttpCompletionOption.ResponseHeadersRead, token.Token))
                {
                    respuesta.EnsureSuccessStatusCode();
                    using (Stream origen = await respuesta.Content.ReadAsStreamAsync(token.Token))
                    using (FileStream destino = File.Create(Path.Combine(carpeta, grabacion.NameFile)))
                    {
                        await origen.CopyToAsync(destino, token.Token);
                    }
                }
            }
            catch (Exception)
            {
                //Fin del tiempo, parada por el usuario o fallo del stream: se queda lo grabado
            }
            try
            {
                SQLiteAsyncConnection db = DatosBBDD.getDb();
                if (File.Exists(Path.Combine(carpeta, grabacion.NameFile)))
                {
                    //Solo se marca como terminada: el nombre puede haberse cambiado mientras grababa
                    await db.ExecuteAsync("update ArchivosVideo set isLive = 0 where NameFile = ?", grabacion.NameFile).ConfigureAwait(false);
                }
                else
                {
                    await db.DeleteAsync(grabacion).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
            }
            enCurso.TryRemove(grabacion.NameFile, out _);
            token.Dispose();
        }

        public static void detenerGrabacion(string nameFile)
        {
            if (enCurso.TryGetValue(nameFile, out CancellationTokenSource token))
            {
                try
                {
                    token.Cancel();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        public static async Task deleteGrabacion(ArchivosVideo grabacion)
        {
            //Si se esta grabando, se para y se espera a que suelte el archivo
            detenerGrabacion(grabacion.NameFile);
            while (enCurso.ContainsKey(grabacion.NameFile))
            {
                await Task.Delay(100);
            }
            try
            {
                File.Delete(Path.Combine(carpeta, grabacion.NameFile));
                SQLiteAsyncConnection db = DatosBBDD.getDb();
                await db.CreateTableAsync<ArchivosVideo>().ConfigureAwait(false);
                await db.DeleteAsync(grabacion).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Tamaño del archivo de la grabacion en bytes (0 si no existe).
        /// </summary>
        public static Task<double> sizeGrabacion(ArchivosVideo grabacion)
        {
            FileInfo archivo = new FileInfo(Path.Combine(carpeta, grabacion.NameFile));
            return Task.FromResult(archivo.Exists ? (double)archivo.Length : 0);
        }
    }
}
