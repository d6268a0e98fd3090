using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Windows.Input;
using Plugin.Messaging;
using PrineTor.Resx;
using TV_Universal;
using TVOnlinePlatform.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PrineTor.ViewModel
{
    public class MantenimientoViewModel : viewModelBase
    {
        //el registro sigue activo aunque se salga de la pagina, hasta que se envia
        static string rutaLog;
        static readonly object bloqueo = new object();
        static bool escribiendo = false;
        string theCode = "";

        public MantenimientoViewModel()
        {
            BTStartDebug = new Command(() => { goBTStartDebug(); });
            BTSendDebug = new Command(() => { goBTSendDebug(); });
        }

        private async void goBTStartDebug()
        {
            if (State)
                return;
            try
            {
                string ruta = Path.Combine(FileSystem.AppDataDirectory, "debug.log");
                File.WriteAllText(ruta, "");
                rutaLog = ruta;
                AppDomain.CurrentDomain.FirstChanceException += registrarError;
            }
            catch (Exception)
            {
                await Utilidades.ShowDialog(AppResources.servicionodisponibleLogsError1, AppResources.Mantenimiento);
            }
            refrescar();
        }

        //cada error de la app (tambien los que se capturan sin aviso) queda en el registro
        private static void registrarError(object sender, FirstChanceExceptionEventArgs e)
        {
            lock (bloqueo)
            {
                if (escribiendo || rutaLog == null)
                    return;
                escribiendo = true;
                try
                {
                    var metodo = e.Exception.TargetSite;
                    File.AppendAllText(rutaLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + e.Exception.GetType().FullName + ": " + e.Exception.Message
                        + (metodo != null ? " (" + metodo.DeclaringType?.FullName + "." + metodo.Name + ")" : "") + Environment.NewLine);
                }
                catch (Exception)
                {
                }
                escribiendo = false;
            }
        }

        private async void goBTSendDebug()
        {
            if (string.IsNullOrWhiteSpace(TheCode))
            {
                await Utilidades.ShowDialog(AppResources.NecesarioCodigoDebug, AppResources.Mantenimiento);
                return;
            }
            try
            {
                string log;
                lock (bloqueo)
                {
                    if (rutaLog == null || !File.Exists(rutaLog))
                    {
                        log = null;
                    }
                    else
                    {
                        log = File.ReadAllText(rutaLog);
                    }
                }
                if (log == null)
                {
                    await Utilidades.ShowDialog(AppResources.servicionodisponibleLogsError1, AppResources.Mantenimiento);
                    return;
                }
                if (log.Length == 0)
                {
                    await Utilidades.ShowDialog(AppResources.servicionodisponibleLogsError2, AppResources.Mantenimiento);
                    return;
                }
                var email = CrossMessaging.Current.EmailMessenger;
                if (!email.CanSendEmail)
                {
                    await Utilidades.ShowDialog(AppResources.servicionodisponibleLogs, AppResources.Mantenimiento);
                    return;
                }
                email.SendEmail("soporte@tvapp.example", "TV Online debug " + TheCode.Trim(),
                    "MultiOS Version:" + Estadisticas.getVersionApp() + " " + Device.RuntimePlatform + "\n\n" + log);

                //enviado: se termina el registro
                lock (bloqueo)
                {
                    AppDomain.CurrentDomain.FirstChanceException -= registrarError;
                    File.Delete(rutaLog);
                    rutaLog = null;
                }
                TheCode = "";
                refrescar();
                await Utilidades.ShowDialog(AppResources.servicionodisponibleLogsOk, AppResources.Mantenimiento);
            }
            catch (Exception)
            {
                await Utilidades.ShowDialog(AppResources.servicionodisponibleLogsError, AppResources.Mantenimiento);
            }
        }

        private void refrescar()
        {
            OnPropertyChanged("State");
            OnPropertyChanged("NotState");
            OnPropertyChanged("MyCode");
        }

        public bool State
        {
            get
            {
                return rutaLog != null;
            }
        }

        public bool NotState
        {
            get
            {
                return !State;
            }
        }

        public string TheCode
        {
            get
            {
                return theCode;
            }
            set
            {
                theCode = value;
                OnPropertyChanged("TheCode");
            }
        }

        //donde se guarda el registro mientras esta activo
        public string MyCode
        {
            get
            {
                return rutaLog ?? "";
            }
        }

        public ICommand BTStartDebug { get; }
        public ICommand BTSendDebug { get; }
    }
}
