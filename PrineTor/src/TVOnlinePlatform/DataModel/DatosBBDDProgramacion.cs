/*
 * Keeps a local SQLite programme guide in two tables and answers queries against it: EPG holds
 * programmes parsed from the server's channel list, and EPGExternoXMLTV holds programmes from
 * third-party sources. ActualizarBBDDEPG refreshes the guide at most once a day. It drops and
 * recreates both tables through LimpiarEPG, refills EPG in ProcesarEPG, then downloads each
 * external source. The read methods compare epoch start and end values from ToEpochTime against
 * the current UTC time, and some fall back to EPGExternoXMLTV (and then its alias column) while
 * others append both tables. Each method creates the tables it reads before querying, so an empty
 * database returns empty results instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Linq;
using HtmlAgilityPack;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SQLite;
using System.ServiceModel;
using TV_Universal;
using PrineTor;
using Xamarin.DataModel;
using Xamarin.Forms;
using static PrineTor.Resx.AppResources;
using static TV_Universal.Utilidades;
using Xamarin.Essentials;

namespace TVOnlinePlatform.DataModel
{
    internal partial class DatosBBDD
    {

        /// <summary>
        /// Actualiza las BBDD del EPG
        /// </summary>
        public async static Task ActualizarBBDDEPG()
        {
            // Every failure is swallowed here. Once LimpiarEPG has run, the stored refresh date is
            // MinValue, so a failure partway through leaves the next call free to retry the whole
            // refresh.
            try
            {
                //Comprobacion actualizacion ultimo EPG
                System.DateTimeOffset fechaUltimoEPG = Estadisticas.getFechaServerEPG();
                // Elapsed time since the last successful refresh. For example, 30 hours gives
                // TotalDays 1.25 and triggers a refresh, while 20 hours gives about 0.83 and skips
                // it.
                TimeSpan ts = System.DateTimeOffset.Now.Subtract(fechaUltimoEPG);
                if (ts.TotalDays > 1)
                {
                    // Clearing first means the server rows and external rows are always rebuilt
                    // together. It also resets the stored date to MinValue.
                    await LimpiarEPG();
                    bool resultado = await ProcesarEPG();
                    //TERMINADO PROCESO DE EPGS, PROCESAR EPG # DE TERCEROS
                    List<EPGExterno> lista = await ReadEPGExterno();
                    // Returning here also skips the date update below. The date then stays at
                    // MinValue even if ProcesarEPG succeeded, and the next call refreshes again.
                    if (lista == null) return;
                    foreach (EPGExterno unit in lista)
                    {
                        // Each external source gets its own try, so one unreachable URL does not
                        // stop the remaining sources from being loaded.
                        try
                        {
                            await GetEPGExtern(unit.Url);
                        }
                        catch (Exception)
                        {
                            //una fuente caida no impide guardar las demas
                        }
                    }

                    // Only the server part decides whether the refresh counts as done; failed
                    // external sources do not block the date update.
                    if (resultado) Estadisticas.updateFechaServerEPG(System.DateTimeOffset.Now);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Returns one row per distinct channel name, with only NombreCanal filled in. When the
        /// caller passes a connection, table creation is skipped, so that table must already exist.
        /// </summary>
        public async static Task<List<EPGExternoXMLTV>> getListaEPGExternCompleto(SQLiteAsyncConnection db = null)
        {
            if (db == null)
            {
                db = getDbEPG();
                await db.CreateTableAsync<EPGExternoXMLTV>().ConfigureAwait(false);
            }

            return await db.QueryAsync<EPGExternoXMLTV>("select DISTINCT NombreCanal from EPGExternoXMLTV").ConfigureAwait(false);
        }
        /// <summary>
        /// Procesa el EPG
        /// </summary>
        public async static Task<bool> ProcesarEPG()
        {
            // Any network, parse, conversion or insert error returns false. Because the rows are
            // inserted in a single call at the end, a failure while parsing leaves EPG empty
            // rather than half filled.
            try
            {
                //Obtengo el listado de canales y lo meto en un XElement
                String xmlString = await Utilidades.WebPostListaCanales();
                // The root is expected to hold "programa" elements with canal, nombre, hora, fin
                // and imagen children. A missing child makes Element return null, and the
                // resulting exception ends in the false result.
                XDocument xdoc = XDocument.Parse(xmlString);
                XElement canales = xdoc.Root;
                //Selecciono los programas y recorro cada uno de ellos

                IEnumerable<XElement> children = canales.Elements("programa");

                Utilidades.GestionEPGPago();
                SQLiteAsyncConnection db = getDbEPG();
                await db.CreateTableAsync<EPG>().ConfigureAwait(false);
                
                // Rows are collected first and written with one InsertAllAsync call. Its second
                // argument runs the whole batch in a single sqlite-net transaction.
                List<EPG> lista = new List<EPG>();
                foreach (XElement atte in children)
                {
                    EPG reg = new EPG();
                    reg.NombreCanal = atte.Element("canal").Value.ToString();
                    reg.NombrePrograma = atte.Element("nombre").Value.ToString();
                    // Start and end times arrive as numeric text. A non-numeric value throws
                    // FormatException, which fails the whole batch.
                    reg.HoraInicio = Convert.ToInt64(atte.Element("hora").Value.ToString());
                    reg.HoraFin = Convert.ToInt64(atte.Element("fin").Value.ToString());
                    // The image field is base64 text and is decoded before it is stored.
                    reg.Imagen = Utilidades.Base64DecodeForce(atte.Element("imagen").Value.ToString());
                    
                    Utilidades.CalcularHora(reg.HoraFin);
                    
                    lista.Add(reg);
                }
                await db.InsertAllAsync(lista, true).ConfigureAwait(false);
                return true;
            }
            catch (Exception e)
            {

                return false;
            }
        }


        /// <summary>
        /// Finds the earliest future programme start in either table, clamps it to no sooner than
        /// five minutes from now, stores it as the next guide date and arms the guide timer for it.
        /// </summary>
        internal async static Task consultaNextActualizacionEPG()
        {
            SQLiteAsyncConnection db = getDbEPG();
            List<EPG> resultado;
            await db.CreateTableAsync<EPG>().ConfigureAwait(false);
            await db.CreateTableAsync<EPGExternoXMLTV>().ConfigureAwait(false);

            Int64 ahora = Utilidades.ToEpochTime(DateTimeOffset.UtcNow);

            // Earliest EPG programme that has not started yet; LIMIT 1 keeps only that one.
            resultado = await db.QueryAsync<EPG>("select * from EPG where HoraInicio >" + ahora + " order by HoraInicio limit 1");

            // The epoch of DateTime.MaxValue acts as a "nothing found" sentinel. Despite its name,
            // this variable ends up holding the next start from the external table.
            Int64 horaServerProxima = Utilidades.ToEpochTime(DateTime.MaxValue);

            Int64 horaEPGProxima = horaServerProxima;

            // Keeps an untouched copy of the sentinel, so the code can tell afterwards whether
            // either table had an upcoming programme.
            Int64 maxvalue = horaServerProxima;
            if (resultado.Count > 0)
            {
                horaEPGProxima = resultado[0].HoraInicio;
            }
            List<EPGExternoXMLTV> resultado2 = await db.QueryAsync<EPGExternoXMLTV>("select * from EPGExternoXMLTV where HoraInicio >" + ahora + " order by HoraInicio limit 1");
            if (resultado2.Count > 0)
            {
                horaServerProxima = resultado2[0].HoraInicio;
            }

            // Five-minute floor, so the timer is never scheduled sooner than that.
            Int64 unadespues= Utilidades.ToEpochTime(DateTime.UtcNow.AddMinutes(5));

            Int64 total;
            // Takes the earlier of the two next starts, then the later of that and the floor.
            // Example: EPG next at now+60 min and external at now+2 min gives now+2 min, which is
            // below the floor, so the total becomes now+5 min. When both are the sentinel, the
            // else branch keeps the sentinel.
            if (horaEPGProxima > horaServerProxima)
            {
                if(horaServerProxima > unadespues)
                {
                    total = horaServerProxima;
                }
                else
                {
                    total = unadespues;
                }
            }
            else
            {
                if(horaEPGProxima>unadespues)
                {
                    total = horaEPGProxima;
                }
                else
                {
                    total = unadespues;
                }
            }

            // No upcoming programme in either table: MaxValue is stored and no timer is started.
            if(total == maxvalue)
            {
                Estadisticas.updateFechaEPG(DateTime.MaxValue);
            }
            else
            {
                // Converts the chosen epoch back to a DateTime for both the stored date and the
                // timer.
                DateTime dt = Utilidades.ToDateTimeFromEpoch(total);
                Estadisticas.updateFechaEPG(dt);
                Utilidades.TimerEPG(dt);//AQUI MANDO LLAMAR A PARSEAR EL EPG SIEMPRE QUE LA FECHA SEA MAYOR AL EPG MAS PROXIMO
            }
        }

        /// <summary>
        /// Borra las tablas del EPG
        /// </summary>
        public async static Task LimpiarEPG()
        {
            // Creating EPG first means the drop below always finds that table. EPGExternoXMLTV is
            // not pre-created, so its drop relies on its own try block.
            SQLiteAsyncConnection db = getDbEPG();
            await db.CreateTableAsync<EPG>().ConfigureAwait(false);
            try
            {
                await db.DropTableAsync<EPG>().ConfigureAwait(false);
            }
            catch (Exception e)
            {
            }

            try
            {
                await db.DropTableAsync<EPGExternoXMLTV>();
            }
            catch(Exception e)
            {

            }

            //Lo creo de nuevo
            await db.CreateTableAsync<EPG>().ConfigureAwait(false);
            // Both tables are recreated empty, so later inserts and reads in this class find them.
            await db.CreateTableAsync<EPGExternoXMLTV>().ConfigureAwait(false);
            // The MinValue date makes the next ActualizarBBDDEPG see more than a day elapsed and
            // refresh again.
            Estadisticas.updateFechaServerEPG(DateTimeOffset.MinValue);
        }

        /// <summary>
        /// Appends a batch of external programmes to EPGExternoXMLTV in one transaction, creating
        /// the table if needed.
        /// </summary>
        public async static Task saveEPGExterno(List<EPGExternoXMLTV> lista)
        {
            SQLiteAsyncConnection db = getDbEPG();
            await db.CreateTableAsync<EPGExternoXMLTV>().ConfigureAwait(false);
            await db.InsertAllAsync(lista, true).ConfigureAwait(false);
        }

        /// <summary>
        /// Recupera el nombre del programa que se esta emitiendo del EPG
        /// </summary>
        public async static Task<string> ProgramaEPG(string nombreCanal)
        {
            // A channel whose EPG identifier is null, or the literal text "null", has no guide, so
            // the generic live caption Verendirectolacanal is returned.
            CanList canal = await getCanPublica(nombreCanal);
            if (canal.EPG==null) return Verendirectolacanal;
            if (canal.EPG.ToString().Equals("null")) return Verendirectolacanal;
            SQLiteAsyncConnection db = getDbEPG();
            await db.CreateTableAsync<EPG>().ConfigureAwait(false);
            Int64 ahora = ToEpochTime(DateTimeOffset.UtcNow);
            // A programme is current only when start < now < end, with both ends excluded. For
            // example, a programme from 1000 to 2000 is not current when now is exactly 2000.
            string select = "Select * from EPG where NombreCanal=?" + " and HoraInicio<'" + ahora + "'" + " and HoraFin>'" + ahora + "'";
            List<EPG> resultado = await db.QueryAsync<EPG>(select, canal.EPG).ConfigureAwait(false);
            if (resultado.Count > 0) return resultado[0].NombrePrograma;

            // External rows are matched on either the channel name or its alias, in one query.
            select = "Select * from EPGExternoXMLTV where (NombreCanal=? OR alias =? )" + " and HoraInicio<'" + ahora + "'" + " and HoraFin>'" + ahora + "'";
            List<EPGExternoXMLTV> resultado2 = await db.QueryAsync<EPGExternoXMLTV>(select, canal.EPG, canal.EPG).ConfigureAwait(false);
            if (resultado2.Count > 0) return resultado2[0].NombrePrograma;

            return Verendirectolacanal;
        }

        /// <summary>
        /// Recupera los programas de un canal determinado
        /// </summary>
        public async static Task<List<EPGCanal>> LeerEPGCanal(string NombreCanal)
        {
            // Returns the channel's programmes ordered by start, formatted for display. External
            // rows are consulted only when EPG has none, first by name and then by alias.
            SQLiteAsyncConnection db = getDbEPG();
            await db.CreateTableAsync<EPG>().ConfigureAwait(false);

            String consulta = "Select * from EPG where NombreCanal=? order by HoraInicio";
            List<EPG> ListaSQL = await db.QueryAsync<EPG>(consulta, NombreCanal).ConfigureAwait(false);
            List<EPGCanal> GuiaCanal = new List<EPGCanal>();


            foreach (var reg in ListaSQL)
            {
                EPGCanal guia = new EPGCanal();
                guia.NombrePrograma = reg.NombrePrograma;
                guia.NombreCanal = reg.NombreCanal;
                guia.originalhora = reg.HoraInicio;
                guia.originalhoraFin = reg.HoraFin;
                // Fecha uses the culture's short date pattern, and Hora is the TimeOfDay text with
                // seconds, such as "21:30:00".
                DateTime dt = Utilidades.CalcularHora(Convert.ToInt64(reg.HoraInicio));
                guia.Fecha = dt.ToString("d");
                guia.Hora = dt.TimeOfDay.ToString();
                GuiaCanal.Add(guia);
            }

            if(GuiaCanal.Count == 0)
            {
                consulta = "Select * from EPGExternoXMLTV where NombreCanal=? order by HoraInicio";
                List<EPGExternoXMLTV> listarracata = await db.QueryAsync<EPGExternoXMLTV>(consulta, NombreCanal).ConfigureAwait(false);
                // No external rows under that channel name, so the lookup is retried against the
                // Alias column.
                if (listarracata.Count == 0)
                {
                    consulta = "Select * from EPGExternoXMLTV where Alias=? order by HoraInicio";
                    listarracata = await db.QueryAsync<EPGExternoXMLTV>(consulta, NombreCanal).ConfigureAwait(false);
                }

                foreach (var reg in listarracata)
                {
                    EPGCanal guia = new EPGCanal();
                    guia.NombrePrograma = reg.NombrePrograma;
                    guia.NombreCanal = reg.NombreCanal;
                    guia.originalhora = reg.HoraInicio;
                    guia.originalhoraFin = reg.HoraFin;
                    DateTime dt = Utilidades.CalcularHora(Convert.ToInt64(reg.HoraInicio));
                    guia.Fecha = dt.ToString("d");
                    guia.Hora = dt.TimeOfDay.ToString();
                    GuiaCanal.Add(guia);
                }
            }

            return GuiaCanal;
        }

        /// <summary>
        /// Obtiene los programas que se ven en este momento de todos los canales
        /// </summary>
        public async static Task<List<EPGCanal>> LeerEPGAhora()
        {
            // Lists every programme airing now, taken from both tables. The tables are appended
            // rather than used as a fallback, so a channel with rows in both appears twice.
            SQLiteAsyncConnection db = getDbEPG();
            await db.CreateTableAsync<EPG>().ConfigureAwait(false);

            Int64 ahora = ToEpochTime(DateTimeOffset.UtcNow);
            String consulta = "Select * from EPG where HoraInicio<'" + ahora + "'" + " and HoraFin>'" + ahora + "'";
            List<EPG> ListaSQL = await db.QueryAsync<EPG>(consulta).ConfigureAwait(false);
            List<EPGCanal> GuiaCanal = new List<EPGCanal>();

            foreach (var reg in ListaSQL)
            {
                EPGCanal guia = new EPGCanal();
                guia.NombrePrograma = reg.NombrePrograma;
                guia.NombreCanal = reg.NombreCanal;
                guia.originalhora = reg.HoraInicio;
                guia.originalhoraFin = reg.HoraFin;
                DateTime dt = Utilidades.CalcularHora(Convert.ToInt64(reg.HoraInicio));
                guia.Fecha = dt.ToString("d");
                // EPG rows use the culture's short time pattern ("t"), while external rows below
                // use TimeOfDay text with seconds.
                guia.Hora = dt.ToString("t");
                GuiaCanal.Add(guia);
            }

            consulta = "Select * from EPGExternoXMLTV where HoraInicio<'" + ahora + "'" + " and HoraFin>'" + ahora + "'";
            List<EPGExternoXMLTV> ListaExternoXMLTV = await db.QueryAsync<EPGExternoXMLTV>(consulta).ConfigureAwait(false);
            foreach (var reg in ListaExternoXMLTV)
            {
                EPGCanal guia = new EPGCanal();
                guia.NombrePrograma = reg.NombrePrograma;
                guia.NombreCanal = reg.NombreCanal;
                DateTime dt = Utilidades.CalcularHora(Convert.ToInt64(reg.HoraInicio));
                guia.Fecha = dt.ToString("d");
                guia.Hora = dt.TimeOfDay.ToString();
                guia.originalhora = reg.HoraInicio;
                guia.originalhoraFin = reg.HoraFin;
                GuiaCanal.Add(guia);
            }

            return GuiaCanal;
        }


        /// <summary>
        /// Lee las guias entre las horas proporcionadas
        /// </summary>
        public async static Task<List<EPGFull>> LeerEPGFullParrilla(SQLiteAsyncConnection db, string NombreCanal, Int64 antes, Int64 manana, Int64 ahora)
        {
            // Returns the programmes overlapping the window from antes to manana, with both ends
            // inclusive, from EPG followed by EPGExternoXMLTV. Each part is ordered by start
            // separately. The caller supplies an open connection, and no tables are created here.
            List<EPGFull> lista = new List<EPGFull>();
            string consulta = "Select * from EPG where NombreCanal=? and HoraInicio<='" + manana + "' and HoraFin>='" + antes + "' order by HoraInicio";
            List<EPG> result = await db.QueryAsync<EPG>(consulta, NombreCanal).ConfigureAwait(false);

            for (int i = 0; i < result.Count; i++)
            {
                // Rows with a zero start or end are skipped.
                if (result[i].HoraFin != 0 && result[i].HoraInicio != 0)
                {
                    // When the first row starts after ahora, a placeholder row fills the gap from
                    // antes to that start. Example: antes=1000, ahora=1500, first start=1800 gives
                    // an "unavailable" block from 1000 to 1800. If row 0 has a zero time, no
                    // placeholder is added.
                    if (i == 0)
                    {
                        //En caso de no estar todo el dia cubierto por el epg se genera un aviso
                        Int64 final = result[i].HoraInicio - ahora;
                        if (final > 0)
                        {
                            //Antes del 1º programa
                            lista.Add(new EPGFull() { AliasCanal = result[i].NombreCanal, NombreCanal = result[i].NombreCanal, HoraFin = result[i].HoraInicio, HoraInicio = antes, ID = 0, Imagen = null, NombrePrograma = epgnodisponibleprograma });
                        }
                    }



                    lista.Add(new EPGFull() { AliasCanal = result[i].NombreCanal, NombreCanal = result[i].NombreCanal, HoraFin = result[i].HoraFin, HoraInicio = result[i].HoraInicio, ID = result[i].ID, Imagen = result[i].Imagen, NombrePrograma = result[i].NombrePrograma });
                }
            }

            consulta = "Select * from EPGExternoXMLTV where NombreCanal=? and HoraInicio<='" + manana + "' and HoraFin>='" + antes + "' order by HoraInicio";
            List<EPGExternoXMLTV> result2 = await db.QueryAsync<EPGExternoXMLTV>(consulta, NombreCanal).ConfigureAwait(false);
            for (int i = 0; i < result2.Count; i++)
            {
                if (result2[i].HoraFin != 0 && result2[i].HoraInicio != 0)
                {
                    if (i == 0)
                    {
                        //En caso de no estar todo el dia cubierto por el epg se genera un aviso
                        Int64 final = result2[i].HoraInicio - ahora;
                        if (final > 0)
                        {
                            //Antes del 1º programa
                            lista.Add(new EPGFull() { AliasCanal = result2[i].Alias, NombreCanal = result2[i].NombreCanal, HoraFin = result2[i].HoraInicio, HoraInicio = antes, ID = 0, Imagen = null, NombrePrograma = epgnodisponibleprograma });
                        }
                    }
                    lista.Add(new EPGFull() { AliasCanal= result2[i].Alias, NombreCanal = result2[i].NombreCanal, HoraFin = result2[i].HoraFin, HoraInicio = result2[i].HoraInicio, ID = result2[i].ID, Imagen = result2[i].Imagen, NombrePrograma = result2[i].NombrePrograma });
                }
            }

            return lista;
        }

        /// <summary>
        /// Comprueba si existe una epg publica del canal y nombre indicados
        /// </summary>
        public async static Task<bool> IsEPGPublic(string NombreCanal)
        {
            // True when the channel has at least one row in EPG. LeerDetalleEPG uses this to
            // decide between the server and the local external table.
            SQLiteAsyncConnection db = getDbEPG();
            await db.CreateTableAsync<EPG>().ConfigureAwait(false);

            String consulta = "Select * from EPG where NombreCanal=? LIMIT 1";
            List<EPG> endirecto = await db.QueryAsync<EPG>(consulta, NombreCanal).ConfigureAwait(false);
            if (endirecto.Count != 0) return true;
            return false;
        }

        /// <summary>
        /// Lee la parrilla para ser ofrecida en la emision en directo de TV
        /// </summary>
        public async static Task<List<EPGForTV>> LeerEPGParrillaForTV()
        {
            SQLiteAsyncConnection db = getDbEPG();
            await db.CreateTableAsync<EPG>().ConfigureAwait(false);

            // For each programme airing now, builds one entry holding the current programme plus
            // up to two that follow it on the same channel. The EPG rows come first, then the
            // external rows.
            Int64 ahora = ToEpochTime(DateTimeOffset.UtcNow);
            string consulta = "Select * from EPG where HoraInicio<'" + ahora + "'" + " and HoraFin>'" + ahora + "'";
            List<EPG> ListaSQL = await db.QueryAsync<EPG>(consulta).ConfigureAwait(false);
            List<EPGForTV> GuiaCanal = new List<EPGForTV>();

            foreach (var reg in ListaSQL)
            {
                EPGForTV evento = new EPGForTV();
                evento.EPG = reg.NombreCanal;
                evento.Items = new List<DetalleEPGForTV>();

                DateTime horaInicio = Utilidades.CalcularHora(Convert.ToInt64(reg.HoraInicio));
                DateTime horaFin = Utilidades.CalcularHora(Convert.ToInt64(reg.HoraFin));
                // Progress is elapsed over duration, as a percentage. Example: 20:00 to 21:00
                // viewed at 20:15 gives 900*100/3600 = 25.
                TimeSpan ts = horaFin.Subtract(horaInicio);
                TimeSpan tsNow = DateTime.Now.Subtract(horaInicio);
                evento.Items.Add(new DetalleEPGForTV() { Nombre = reg.NombrePrograma, Inicio = horaInicio.TimeOfDay.ToString(), Fin = horaFin.TimeOfDay.ToString(), Progreso = Convert.ToInt32((tsNow.TotalSeconds * 100) / ts.TotalSeconds), Imagen = reg.Imagen });

                // The following programmes are those starting at or after the current one's end,
                // in start order, limited to two.
                consulta = "Select * from EPG where NombreCanal=? and HoraInicio>='" + reg.HoraFin + "' order by HoraInicio Limit 2";
                List<EPG> programas = await db.QueryAsync<EPG>(consulta, reg.NombreCanal).ConfigureAwait(false);
                foreach (EPG programa in programas)
                {
                    horaInicio = Utilidades.CalcularHora(Convert.ToInt64(programa.HoraInicio));
                    horaFin = Utilidades.CalcularHora(Convert.ToInt64(programa.HoraFin));

                    evento.Items.Add(new DetalleEPGForTV() { Nombre = programa.NombrePrograma, Inicio = horaInicio.TimeOfDay.ToString(), Fin = horaFin.TimeOfDay.ToString(), Imagen = programa.Imagen, Progreso = Convert.ToInt32(EPGFull.Progreso(programa.HoraInicio, programa.HoraFin) * 100) });
                }
                GuiaCanal.Add(evento);
            }

            consulta = "Select * from EPGExternoXMLTV where HoraInicio<'" + ahora + "'" + " and HoraFin>'" + ahora + "'";
            List<EPGExternoXMLTV> ListaExternoXMLTV = await db.QueryAsync<EPGExternoXMLTV>(consulta).ConfigureAwait(false);
            foreach (var reg in ListaExternoXMLTV)
            {
                EPGForTV evento = new EPGForTV();
                evento.EPG = reg.NombreCanal;
                evento.Items = new List<DetalleEPGForTV>();

                DateTime horaInicio = Utilidades.CalcularHora(Convert.ToInt64(reg.HoraInicio));
                DateTime horaFin = Utilidades.CalcularHora(Convert.ToInt64(reg.HoraFin));
                TimeSpan ts = horaFin.Subtract(horaInicio);
                TimeSpan tsNow = DateTime.Now.Subtract(horaInicio);
                // External entries are given an empty image, even though their rows are read with
                // all columns.
                evento.Items.Add(new DetalleEPGForTV() { Nombre = reg.NombrePrograma, Inicio = horaInicio.TimeOfDay.ToString(), Fin = horaFin.TimeOfDay.ToString(), Progreso = Convert.ToInt32((tsNow.TotalSeconds * 100) / ts.TotalSeconds), Imagen = "" });

                consulta = "Select * from EPGExternoXMLTV where NombreCanal=? and HoraInicio>='" + reg.HoraFin + "' order by HoraInicio Limit 2";
                List<EPGExternoXMLTV> programas = await db.QueryAsync<EPGExternoXMLTV>(consulta, reg.NombreCanal).ConfigureAwait(false);
                foreach (EPGExternoXMLTV programa in programas)
                {
                    horaInicio = Utilidades.CalcularHora(Convert.ToInt64(programa.HoraInicio));
                    horaFin = Utilidades.CalcularHora(Convert.ToInt64(programa.HoraFin));

                    evento.Items.Add(new DetalleEPGForTV() { Nombre = programa.NombrePrograma, Inicio = horaInicio.TimeOfDay.ToString(), Fin = horaFin.TimeOfDay.ToString(), Imagen = "", Progreso = Convert.ToInt32(EPGFull.Progreso(programa.HoraInicio, programa.HoraFin) * 100) });
                }
                GuiaCanal.Add(evento);
            }

            return GuiaCanal;
        }

        /// <summary>
        /// Lee la lista de EPGs publicos
        /// </summary>
        public async static Task<List<CanList>> LeerEPGLista(bool ask = false)
        {
            // Reads from the main database rather than the guide database. With ask false, only
            // channels with Visibilidad 1 are returned; with ask true, every channel is returned.
            // In both cases, EPG<>'null' also excludes SQL NULL values, because a comparison with
            // NULL is never true.
            if (!ask)
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<CanList>().ConfigureAwait(false);

                string consulta = "Select * from CanList" + " where EPG<>'null' and Visibilidad==1 ORDER BY ID";
                List<CanList> resultado = await db.QueryAsync<CanList>(consulta).ConfigureAwait(false);

                return resultado;
            }
            else
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<CanList>().ConfigureAwait(false);

                string consulta = "Select * from CanList" + " where EPG<>'null' ORDER BY ID";
                List<CanList> resultado = await db.QueryAsync<CanList>(consulta).ConfigureAwait(false);

                return resultado;
            }
        }

        /// <summary>
        /// Carga el detalle de un programa: lo consulta en el servidor si el canal tiene EPG publica y, si no, en la base de datos local.
        /// </summary>
        public async static Task<EPGDetalle> LeerDetalleEPG(string canal, string start)
        {
            // Any failure, including a parse error or a failed request, yields an empty EPGDetalle
            // instead of an exception.
            try
            {
                // Channels with rows in EPG are asked from the server; the others use the locally
                // stored external guide.
                if (await IsEPGPublic(canal))
                {
                    string x = await Utilidades.WebPostDetalleCanalEPG(canal, start);
                    //Obtengo el listado de programas y lo meto en un XElement
                    XDocument xdoc = XDocument.Parse(x);
                    XElement canales = xdoc.Root;
                    //Selecciono los programas y recorro cada uno de ellos
                    IEnumerable<XElement> children = canales.Elements("programa"); 
                    List<EPGDetalle> lista = new List<EPGDetalle>();
                    foreach (XElement atte in children)
                    {
                        EPGDetalle reg = new EPGDetalle();
                        reg.NombreCanal = atte.Element("canal").Value.ToString();
                        reg.NombrePrograma = atte.Element("nombre").Value.ToString();
                        reg.HoraInicio = Convert.ToInt64(atte.Element("hora").Value.ToString());
                        reg.HoraFin = Convert.ToInt64(atte.Element("fin").Value.ToString());
                        reg.Descripcion = Utilidades.Base64DecodeForce(atte.Element("descripcion").Value.ToString());
                        reg.Imagen = Utilidades.Base64DecodeForce(atte.Element("imagen").Value.ToString());
                        lista.Add(reg);
                    }
                    // Only the first returned programme is used; an empty reply gives a blank
                    // detail.
                    if(lista.Count > 0) return lista[0];
                    return new EPGDetalle(); 
                }
                else
                {
                    SQLiteAsyncConnection db = getDbEPG();
                    await db.CreateTableAsync<EPGExternoXMLTV>().ConfigureAwait(false);
                    // Picks the first external programme starting at or after start. This lookup
                    // uses only NombreCanal, not Alias.
                    string consulta = "Select * from EPGExternoXMLTV where NombreCanal=? and HoraInicio>=? order by HoraInicio";
                    List<EPGExternoXMLTV> resultado = await db.QueryAsync<EPGExternoXMLTV>(consulta, canal, start).ConfigureAwait(false);
                    EPGDetalle regreso = new EPGDetalle();
                    if(resultado.Count > 0)
                    {
                        EPGExternoXMLTV reg = resultado[0];
                        regreso.NombrePrograma = reg.NombrePrograma;
                        regreso.NombreCanal = reg.NombreCanal;
                        regreso.HoraFin = reg.HoraFin;
                        regreso.HoraInicio = reg.HoraInicio;
                        regreso.Descripcion = reg.Descripcion;
                        regreso.Imagen = reg.Imagen;
                    }
                    return regreso;
                }
                
            }
            catch (Exception e)
            {                
                return new EPGDetalle();
            }
        }

        /// <summary>
        /// True when getLogoPrivada finds a stored record for the name.
        /// </summary>
        public async static Task<bool> ExisteLogoPrivada(string name)
        {
            ImagePrivada ruta = await getLogoPrivada(name);
            if (ruta != null) return true;
            return false;
        }




        /// <summary>
        /// With a stored record, the platform IFile service resolves the local image path, and a
        /// failure there returns the bundled asset path. Without a record, the image address is
        /// built from the first configured server; with no servers at all, the bare file name is
        /// returned.
        /// </summary>
        public async static Task<string> RutaLogoPrivada(string name)
        {
            ImagePrivada ruta = await getLogoPrivada(name);
            string img;
            if (ruta != null)
            {
                try
                {
                    img = DependencyService.Get<IFile>().rutaImagenes("", ruta.RutaFile);
                }
                catch(Exception e)
                {
                    return "/Assets/privadas.png";
                }
            }
            else
            {
                List<Servidores> serv = await getListaServidor();
                if (serv.Count > 0) return PeticionesImageners2Lista("privadas.png", serv[0].Nombre);
                img = "privadas.png";
            }
            return img;
        }

        /// <summary>
        /// Returns the programme airing now as an EPG object, or null. External rows are tried by
        /// name and then, as a separate query, by alias, and are copied into a new EPG object.
        /// </summary>
        public async static Task<EPG> ProgramaEPGReproductor(string nombreEPG)
        {
            SQLiteAsyncConnection db = getDbEPG();
            await db.CreateTableAsync<EPG>().ConfigureAwait(false);
            Int64 ahora = ToEpochTime(DateTimeOffset.UtcNow);
            string select = "Select * from EPG where NombreCanal=?" + " and HoraInicio<'" + ahora + "'" + " and HoraFin>'" + ahora + "'";
            List<EPG> resultado = await db.QueryAsync<EPG>(select, nombreEPG).ConfigureAwait(false);
            if (resultado.Count > 0) return resultado[0];

            select = "Select * from EPGExternoXMLTV where NombreCanal=?" + " and HoraInicio<'" + ahora + "'" + " and HoraFin>'" + ahora + "'";
            List<EPGExternoXMLTV> resultado2 = await db.QueryAsync<EPGExternoXMLTV>(select, nombreEPG).ConfigureAwait(false);
            if (resultado2.Count == 0)
            {
                select = "Select * from EPGExternoXMLTV where Alias=?" + " and HoraInicio<'" + ahora + "'" + " and HoraFin>'" + ahora + "'";
                resultado2 = await db.QueryAsync<EPGExternoXMLTV>(select, nombreEPG).ConfigureAwait(false);
            }
            if (resultado2.Count > 0) return new EPG() { HoraFin = resultado2[0].HoraFin, HoraInicio = resultado2[0].HoraInicio, ID = resultado2[0].ID, Imagen = resultado2[0].Imagen, NombreCanal = resultado2[0].NombreCanal, NombrePrograma = resultado2[0].NombrePrograma };

            return null;
        }
    }
}
