using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PrineTor.Controls;
using PrineTor.Helpers;
using SQLite;
using TV_Universal.grabar;
using Xamarin.DataModel;
using Xamarin.Forms;

namespace TVOnlinePlatform.DataModel
{
    internal partial class DatosBBDD
    {
        //Timers de grabacion esperando su hora, por Id
        private static readonly ConcurrentDictionary<string, CancellationTokenSource> timersGrabacion = new ConcurrentDictionary<string, CancellationTokenSource>();

        /// <summary>
        /// Guarda el timer y lo deja esperando su hora.
        /// </summary>
        public static async Task addTimer(TimerGrabacionFutura timer)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<TimerGrabacionFutura>().ConfigureAwait(false);
            await db.InsertOrReplaceAsync(timer).ConfigureAwait(false);
            programarTimer(timer);
        }

        public static async Task<List<TimerGrabacionFutura>> getTimers()
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<TimerGrabacionFutura>().ConfigureAwait(false);
            return await db.QueryAsync<TimerGrabacionFutura>("select * from TimerGrabacionFutura order by Start asc").ConfigureAwait(false);
        }

        public static async Task delTimer(TimerGrabacionFutura timer)
        {
            if (timersGrabacion.TryRemove(timer.Id, out CancellationTokenSource espera))
            {
                espera.Cancel();
            }
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<TimerGrabacionFutura>().ConfigureAwait(false);
            await db.DeleteAsync(timer).ConfigureAwait(false);
        }

        /// <summary>
        /// Al arrancar la app: crea la carpeta de grabaciones, da por terminadas las grabaciones que quedaron a medias
        /// y pone a esperar los timers guardados.
        /// </summary>
        public static async void iniciacionGrabacion()
        {
            try
            {
                Directory.CreateDirectory(GestorGrabaciones.carpeta);
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<ArchivosVideo>().ConfigureAwait(false);
                await db.ExecuteAsync("update ArchivosVideo set isLive = 0").ConfigureAwait(false);
                foreach (TimerGrabacionFutura timer in await getTimers())
                {
                    programarTimer(timer);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Espera a la hora del timer y graba; como en la guia, si ya empezo se graba lo que queda (o sin limite si Duracion es 0).
        /// Al acabar se borra el timer.
        /// </summary>
        private static async void programarTimer(TimerGrabacionFutura timer)
        {
            CancellationTokenSource espera = new CancellationTokenSource();
            if (!timersGrabacion.TryAdd(timer.Id, espera))
            {
                return;
            }
            try
            {
                DateTimeOffset inicio = DateTimeOffset.FromUnixTimeSeconds(timer.Start);
                while (inicio > DateTimeOffset.UtcNow)//Task.Delay tiene un limite de espera: se espera de dia en dia
                {
                    await Task.Delay(TimeSpan.FromTicks(Math.Min((inicio - DateTimeOffset.UtcNow).Ticks, TimeSpan.TicksPerDay)), espera.Token);
                }
                TimeSpan duracion = TimeSpan.Zero;
                if (timer.Duracion > 0)
                {
                    duracion = inicio.AddSeconds(timer.Duracion) - DateTimeOffset.UtcNow;
                }
                if (timer.Duracion == 0 || duracion > TimeSpan.Zero)
                {
                    CanList canal = new CanList { Nombre = timer.Titulo, Alias = timer.Titulo, Url = timer.Url, Datos = timer.Datos, Player = timer.player, Public = timer.Publico };
                    await GestorGrabaciones.PrepararURLGrabar(canal, duracion);
                }
                SQLiteAsyncConnection db = getDb();
                await db.DeleteAsync(timer).ConfigureAwait(false);
            }
            catch (Exception)
            {
                //Borrado con delTimer mientras esperaba
            }
            timersGrabacion.TryRemove(new KeyValuePair<string, CancellationTokenSource>(timer.Id, espera));
        }

        /// <summary>
        /// Grabaciones de la carpeta de grabaciones: las de la tabla ArchivosVideo cuyo archivo existe o que se estan grabando,
        /// y los archivos que no tienen fila (llegados de otro dispositivo), con su nombre como alias.
        /// Cada grabacion es un solo archivo, asi que ya sale agrupada.
        /// </summary>
        public static async Task<List<ArchivosVideo>> ListarGrabacionGrupos(bool grupos)
        {
            List<ArchivosVideo> lista = new List<ArchivosVideo>();
            try
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<ArchivosVideo>().ConfigureAwait(false);
                List<ArchivosVideo> filas = await db.QueryAsync<ArchivosVideo>("select * from ArchivosVideo").ConfigureAwait(false);

                Directory.CreateDirectory(GestorGrabaciones.carpeta);
                SortedSet<string> archivos = new SortedSet<string>();
                foreach (string archivo in Directory.GetFiles(GestorGrabaciones.carpeta))
                {
                    archivos.Add(Path.GetFileName(archivo));
                }

                foreach (ArchivosVideo fila in filas)
                {
                    bool existe = archivos.Remove(fila.NameFile);
                    if (existe || fila.isLive)
                    {
                        lista.Add(fila);
                    }
                }
                foreach (string archivo in archivos)
                {
                    lista.Add(new ArchivosVideo { NameFile = archivo, Alias = Path.GetFileNameWithoutExtension(archivo) });
                }
            }
            catch (Exception)
            {
            }
            return lista;
        }

        /// <summary>
        /// Guarda la grabacion (nueva o con su alias cambiado).
        /// </summary>
        public static async Task ActualizarGrabacion(ArchivosVideo grabacion)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<ArchivosVideo>().ConfigureAwait(false);
            await db.InsertOrReplaceAsync(grabacion).ConfigureAwait(false);
        }

        /// <summary>
        /// Apunta en los ajustes (WebTV) la direccion con la que este dispositivo atiende con su servidor web, o ninguna si esta parado.
        /// </summary>
        public static void updateWebStateIP(bool estado)
        {
            Settings.WebTV = estado ? DependencyService.Get<dataphone>().getIP() : null;
        }
    }
}
