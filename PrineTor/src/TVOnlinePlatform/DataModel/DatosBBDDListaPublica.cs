/*
 * Refreshes the public channel list from a list of servers, then the private list, and returns
 * whether the public refresh succeeded. ShouldSyncPublic picks the path: -1 skips the public
 * download and only refreshes the private list. Any other value tries each server in order until
 * one update reports success, and a positive value is then stored as the last update.
 * SearchNeuronal(null) runs on most exits, and the shared errorLogos flag decides whether to warn
 * about logos.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using PrineTor.Helpers;
using Xamarin.DataModel;

namespace TVOnlinePlatform.DataModel
{
    partial class DatosBBDD
    {
        /// <summary>
        /// Shared across the partial class. It is reset at the start of each refresh and read only
        /// after a successful one.
        /// </summary>
        private static bool errorLogos = false;

        public static async Task<bool> ActualizarListaPublica()
        {

            // Query that determines whether database should be updated

            try
            {
                errorLogos = false;
                bool fin = false;

                long askShould = await TV_Universal.Utilidades.ShouldSyncPublic();

                if (askShould != -1)
                {
                    List<Servidores> lista = await getListaServidor(); //Recogemos los servidores

                    if (lista.Count == 0)
                    {
                        // After initialization the loop still iterates the empty list, so fin
                        // stays false and the method returns false.
                        await InicializarApp();
                    }


                    foreach (var est in lista) //Por cada servidor lo comprobamos.
                    {
                        var url = new Uri(est.Nombre.Replace("http:", "https:") + "?v=" + getVersion());

                        try
                        {
                            TV_Universal.Estadisticas.Hablar(PrineTor.Resx.AppResources.HablaractualizandoListas);

                            // With public access off, fin never becomes true, so every server is
                            // visited and the private list is refreshed once per server.
                            if (Settings.accesoListaPublica)
                            { 
                                string post = await AskPaisesServidor();
                                var download = await TV_Universal.Utilidades.WebPost(post, url);

                                fin = await ActualizarListaPublicaBBDD(XDocument.Parse(download).Root, est.Nombre + "?v=" + getVersion());
                            }

                            await ActualizarListaPrivada();

                            TV_Universal.Estadisticas.Hablar(PrineTor.Resx.AppResources.Hablarlistasactualizadas);
                        }
                        catch (Exception)
                        {
                        }


                        // A failing server's exception is swallowed above, so the loop moves on to
                        // the next server.
                        if (fin)
                        {
                            if (askShould > 0)
                            {
                                // Zero is not stored, only positive values.
                                TV_Universal.Estadisticas.setLastUpdateDB(askShould);
                            }
                            break;
                        }


                    }
                              


                    if (fin)
                    {
                        if (errorLogos)
                        {
                            await TV_Universal.Utilidades.ShowDialog(PrineTor.Resx.AppResources.DialogoProblemaDescargarLogo, "");
                        }

                        await SearchNeuronal(null);

                        return true;

                    }
                    else
                    {
                        await SearchNeuronal(null);

                        return false;
                    }
                }
                else
                {
                    try
                    {
                        await ActualizarListaPrivada();

                        await SearchNeuronal(null);

                        TV_Universal.Estadisticas.Hablar(PrineTor.Resx.AppResources.Hablarlistasactualizadas);

                        return true;
                    }
                    catch (Exception)
                    {
                        // This failure path returns without calling SearchNeuronal.
                        return false;
                    }

                }
            }
            catch (Exception)
            {
                await SearchNeuronal(null);
                return false;
            }

            

        }
    }
}
