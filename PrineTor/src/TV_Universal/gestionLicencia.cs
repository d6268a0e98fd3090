using System;
using System.Collections.Generic;
using System.Linq;
using Unosquare.Labs.EmbedIO;
using Unosquare.Net;
using Xamarin.Helpers;
using Microsoft.Identity.Client;
using Xamarin.DataModel;
using PrineTor.MusicUniv.Models;
using PrineTor.Resx;
using PrineTor.Helpers;
using TVOnlinePlatform.DataModel;
using System.Threading.Tasks;

namespace TV_Universal
{
    public class gestionLicencia
    {
        public static async Task sincronizarEstado(bool limpiar = false, bool force = false)
        {
            try
            {
                if ((await PrineTor.App.PCA.GetAccountsAsync()).Count() > 0)
                {

                    DateTimeOffset fechaAds = Estadisticas.leerAnunciosPagados();
                    DateTimeOffset fechaEPG = Estadisticas.leerEPGPagados();
                    int diasTV = Estadisticas.leerDiasTV();
                    DateTimeOffset actual = DateTimeOffset.Now;
                    TimeSpan dias = actual - fechaAds;
                    TimeSpan dias2 = actual - fechaEPG;
                    bool activadoAds = false;
                    bool activadoEPG = false;
                    bool estaAds = false, estaEPG = false, estaTV = false;
                    if (dias.TotalDays > 1)
                    {
                        activadoAds = false;
                    }
                    else
                    {
                        activadoAds = true;
                    }
                    if (dias2.TotalDays > 1)
                    {
                        activadoEPG = false;
                    }
                    else
                    {
                        activadoEPG = true;
                    }
                    if (diasTV == 0)
                    {
                        estaTV = true;
                    }

                    if (!await NubeOneDrive.Instance.login())
                    {
                        Utilidades.ShowDialog(AppResources.SinLogin, "");
                        return;
                    }
                    List<CuentaUsuario> registros = await DatosBBDD.ProcesarLicencias(NubeOneDrive.Instance.userId, "");
                    listaUI.Clear();
                    foreach (var elem in registros)
                    {

                        if (elem.Nombre.Equals("Anuncios"))
                        {
                            if (activadoAds == false)
                            {
                                TimeSpan val = DateTimeOffset.Now - elem.FechaExpiracion;
                                if (val.TotalMinutes > 0 || limpiar == true)
                                {

                                }
                                else
                                {
                                    Estadisticas.updateAnunciosPagados(elem.FechaExpiracion);
                                }
                            }
                            else
                            {
                                if (elem.FechaExpiracion > fechaAds)
                                {
                                    Estadisticas.updateAnunciosPagados(elem.FechaExpiracion);
                                }
                            }
                            estaAds = true;
                        }
                        else if (elem.Nombre.Equals("EPG"))
                        {
                            if (activadoEPG == false)
                            {
                                TimeSpan val = DateTimeOffset.Now - elem.FechaExpiracion;
                                if (val.TotalMinutes > 0 || limpiar == true)
                                {

                                }
                                else
                                {
                                    Estadisticas.updateEPGPagados(elem.FechaExpiracion);
                                }
                            }
                            else
                            {
                                if (elem.FechaExpiracion > fechaEPG)
                                {
                                    Estadisticas.updateEPGPagados(elem.FechaExpiracion);
                                }
                            }
                            estaEPG = true;
                        }
                        else if (elem.Nombre.Equals("Lista"))
                        {
                            listaUI.Add(elem);
                            TimeSpan val = DateTimeOffset.Now - elem.FechaExpiracion;                                                
                            bool addLista = true;
                            //primero comprobar si existe
                            List<Listas> temp = await DatosBBDD.getListas();
                            foreach (var list in temp)
                            {
                                if (list.Url.Equals(elem.DatosExtra) == true)
                                {
                                    if (val.TotalDays > 7 || limpiar == true)
                                    {
                                        DatosBBDD.deleteListas(list.ID);
                                    }
                                    addLista = false;
                                    break;
                                }
                            }
                            //si no la agregamos
                            if (addLista == true && val.TotalDays < 0)
                            {
                                await DatosBBDD.AddPublicIPTVlist(elem.DatosExtra, elem.NombreExtra);
                            }
                        }
                        else if (elem.Nombre.Equals("SmartTV"))
                        {
                            int val = Convert.ToInt32(elem.DatosExtra);
                            if (val < diasTV && force == false)
                            {
                                Settings.dias_tv = val;
                                TimeSpan tt = DateTimeOffset.Now - elem.FechaExpiracion;
                                if (tt.TotalMinutes > 0 || limpiar == true)
                                {
                                    await Utilidades.WebDelLicencia(elem);
                                }
                                else
                                {
                                    Estadisticas.updateAnunciosPagados(elem.FechaExpiracion);
                                    Estadisticas.updateSTV(elem.NombreExtra);
                                }
                            }
                            else if (val < diasTV & force == true)
                            {
                                CuentaUsuario newdata = elem;
                                newdata.DatosExtra = diasTV.ToString();
                                Estadisticas.updateSTV(elem.NombreExtra);
                                await Utilidades.WebUpdateLicencia(newdata);
                            }
                            else if(val > diasTV)
                            {
                                Settings.dias_tv = val;
                                Estadisticas.updateSTV(elem.NombreExtra);
                            }
                            else if(val == 0)
                            {                              
                                 await Utilidades.WebDelLicencia(elem);                                
                            }
                            estaTV = true;
                        }

                    }
                    if (activadoAds == true && estaAds == false)
                    {
                        Estadisticas.updateAnunciosPagados(DateTimeOffset.MinValue);
                    }
                    if (activadoEPG == true && estaEPG == false)
                    {
                        Estadisticas.updateEPGPagados(DateTimeOffset.MinValue);
                    }
                    if (estaTV == false)
                    {
                        CuentaUsuario elem = new CuentaUsuario
                        {
                            FechaActualizacion = DateTimeOffset.UtcNow,
                            FechaExpiracion = DateTimeOffset.UtcNow,
                            Nombre = "SmartTV",
                            DatosExtra = diasTV.ToString()
                        }; if (Estadisticas.leerSTV() != null)
                        {
                            elem.NombreExtra = Estadisticas.leerSTV();
                        }
                        else
                        {
                            elem.NombreExtra = Utilidades.RandomString(12);
                            Estadisticas.updateSTV(elem.NombreExtra);
                        }
                        elem.Email = NubeOneDrive.Instance.email;
                        elem.UserId = NubeOneDrive.Instance.userId;
                        await Utilidades.WebAddLicencia(elem);
                    }
                }
                else
                {
                    Estadisticas.updateEPGPagados(DateTimeOffset.MinValue);
                    Estadisticas.updateAnunciosPagados(DateTimeOffset.MinValue);
                }

            }
            catch (Exception)
            {
               
            }
        }

        public static async Task<bool> iniciado()
        {
            try
            {
                if ((await PrineTor.App.PCA.GetAccountsAsync()).Count() > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool cerrarSesion()
        {
            try
            {
                AuthenticationHelper.SignOut();
                Estadisticas.updateEPGPagados(DateTimeOffset.MinValue);
                Estadisticas.updateAnunciosPagados(DateTimeOffset.MinValue);
                cleanListat();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static async void cleanListat()
        {                     
            List<Listas> temp = await DatosBBDD.getListas();
            foreach (var list in temp)
            {
                if (list.IsPublic == true)
                {
                    DatosBBDD.deleteListas(list.ID);
                }
            }
        }

        public static async Task<bool> DeleteAllAccounts()
        {
            try
            {
                NubeOneDrive account = new NubeOneDrive();
                if (!await NubeOneDrive.Instance.login())
                {
                    Utilidades.ShowDialog(AppResources.SinLogin, "");
                    return false;
                }
                CuentaUsuario elem = new CuentaUsuario
                {
                    FechaActualizacion = DateTimeOffset.UtcNow,
                    FechaExpiracion = DateTimeOffset.UtcNow,
                    Nombre = "AllLicense",
                    DatosExtra = "",
                    Email = NubeOneDrive.Instance.email,
                    UserId = NubeOneDrive.Instance.userId
                };
                await Utilidades.WebCleanData(elem);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static List<CuentaUsuario> listaUI = new List<CuentaUsuario>();
    }
}
