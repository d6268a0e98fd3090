/*
 * Shows the program guide grid and lets the user open a channel, read a program's details, set a
 * reminder or schedule a recording. The grid control is built and filled once, then reattached to
 * EPGExtra and its two events rewired each time the page appears, and detached when it leaves.
 * Tapping a program stores it in datapre, which the reminder and record buttons later read. The
 * record button fills the PopupGrabar fields and programaGrabar, which the dialog's confirm
 * handler then uses to record now or save a future timer. Every handler swallows its exceptions,
 * so failures end silently.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TV_Universal;
using TV_Universal.Data;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using static TV_Universal.Utilidades;
using PrineTor.Resx;
using System.Collections.Generic;
using PrineTor.Controls;
using TV_Universal.grabar;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EPGPage : ContentPage
    {
        /// <summary>
        /// Guide grid control, created on the first appearance and kept for the page's lifetime so
        /// its loaded data survives navigation.
        /// </summary>
        parrilla parri;
        /// <summary>
        /// Last program whose details were shown. It is null until a program is tapped, and in that
        /// case the button handlers throw inside their catch and do nothing.
        /// </summary>
        EPGFull datapre;
        /// <summary>
        /// Set by Button_Click_1 and read by Button_ClickGrabarDialogo, so the confirm handler
        /// relies on it being filled first.
        /// </summary>
        ProgramaGrabar programaGrabar;

        public EPGPage()
        {
            InitializeComponent();
            Title = AppResources.EPG;
        }
        /// <summary>
        /// Guards the one-time creation and data load. It is cleared only after the load finishes,
        /// so a load that throws is retried on the next appearance.
        /// </summary>
        bool firstTime = true;
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                if (firstTime)
                {
                    parri = new parrilla();
                }
                this.EPGExtra.Children.Add(parri);
                if (firstTime)
                {
                    List<EPGFullParent> r = await DatosBBDD.loadEPGCompletoFull();
                    // An empty result still goes to loadData after the notice, so the grid is
                    // shown empty.
                    if(r.Count==0)
                    {
                        ShowDialog(AppResources.SinCanalesConEPGTxt, "TV Online Univ");
                    }
                    parri.loadData(r);
                }
                firstTime = false;
                // Handlers are added on every appearance. OnDisappearing and parri_canalpulsado
                // remove them so they are not attached twice.
                parri.canaldetalles += parri_canaldetalles;
                parri.canalpulsado += parri_canalpulsado;
            }
            catch (Exception) { }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        
                // Paired with the Add in OnAppearing, so the grid sits in EPGExtra only while the
                // page is shown.
                this.EPGExtra.Children.Remove(parri);
            try
            {
                // Removing a handler already removed in parri_canalpulsado is a no-op for C#
                // events.
                parri.canaldetalles -= parri_canaldetalles;
                parri.canalpulsado -= parri_canalpulsado;
                
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The grid raises this with the channel name as sender. Access depends on
        /// Estadisticas.diasEPG(), and the channel record returned by buscarCanal is handed to
        /// ItemPage as a string.
        /// </summary>
        async void parri_canalpulsado(object sender, EventArgs e)
        {
            try
            {
                if (Estadisticas.diasEPG())
                {
                    string nombre = sender as string;
                    string info = await DatosBBDD.buscarCanal(nombre);
                    // A lookup result containing the text "null" is treated as no such channel.
                    if (info.Contains("null"))
                    {
                        await ShowDialog(AppResources.canalnodisponible, "TV Online Univ");
                        return;
                    }
                    // Detached before PushAsync; OnDisappearing repeats this harmlessly.
                    parri.canaldetalles -= parri_canaldetalles;
                    parri.canalpulsado -= parri_canalpulsado;
                    this.EPGExtra.Children.Remove(parri);
                    
                    await Navigation.PushAsync(new ItemPage(info));
                }
                else
                {
                    await ShowDialog(AppResources.AccesoEPGCanal, "TV Online Univ");
                }
            }
            catch (Exception)
            {

              
            }
           

        }

        /// <summary>
        /// The grid raises this with the tapped EPGFull as sender. It records the program in
        /// datapre, fills epgTitulo, epgFecha, epgDescripcion and imagen, and reveals the bts
        /// buttons.
        /// </summary>
        async void parri_canaldetalles(object sender, EventArgs e)
        {

            try
            {
              
                EPGFull data = sender as EPGFull;

                if (data == null)
                {
                    return;
                }
                datapre = data;
                string paragraph = "";
                // Default image. When diasEPG() is false this relative name stays, new Uri throws
                // on it, and the catch below loads the same file locally instead.
                string urlimage = "icon.png";
                if (Estadisticas.diasEPG())
                {
                    EPGDetalle epgd = await DatosBBDD.LeerDetalleEPG(data.NombreCanal, data.HoraInicio.ToString());
                    paragraph = epgd.Descripcion;
                    urlimage = epgd.Imagen;
                }

                else
                {
                    paragraph = AppResources.AccesoEPGCanal;
                }
                // Covers a detail record that has no description.
                if (paragraph == null)
                {
                    paragraph = AppResources.NoHayEPGDetalleDisponible;
                }

                try
                {
                    epgTitulo.Text = data.NombrePrograma + "(" + data.NombreCanal + ")";
                    var dtDateTime = CalcularHora(data.HoraInicio);
                    var dtDateTime2 = CalcularHora(data.HoraFin);
                    // "t" is the current culture's short time pattern, giving for example 20:00 -
                    // 21:30.
                    epgFecha.Text = dtDateTime.ToString("t") + " - " + dtDateTime2.ToString("t");
                    epgDescripcion.Text = paragraph;
                    try
                    {
                        imagen.Source = ImageSource.FromUri(new Uri(urlimage));
                    }
                    catch (Exception)
                    {

                        imagen.Source = ImageSource.FromFile("icon.png");
                    }
                  

                    if (!bts.IsVisible)
                    {
                        bts.IsVisible = true;
                    }

                }
                catch (Exception) { return; }
              


            }
            catch (Exception)
            {

              
            }
            

        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The reminder keeps the displayed date and time as text, plus the raw start and
                // end values.
                addRecordatorio(new EPGCanal { Fecha = CalcularHora(datapre.HoraInicio).ToString("d"), Hora = CalcularHora(datapre.HoraInicio).TimeOfDay.ToString(), originalhora = datapre.HoraInicio, originalhoraFin = datapre.HoraFin, NombreCanal = datapre.NombreCanal, NombrePrograma = datapre.NombrePrograma }, datapre.NombreCanal);
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Resolves the selected program's channel in three lookups: by name, then as a data item,
        /// then as a CanList by UniqueId. It then pre-fills the recording popup; if a lookup yields
        /// null, the popup stays hidden.
        /// </summary>
        async private void Button_Click_1(object sender, EventArgs e)
        {
            try
            {
                DatosCanal datosCanal = await SampleDataSource.GetItemAsync(await DatosBBDD.buscarCanal(datapre.NombreCanal));
                if (datosCanal == null)
                {
                    return;
                }
               CanList canal= await DatosBBDD.ProcesadoCanalID(datosCanal.UniqueId);
                if (canal != null)
                {
                    // The program name replaces the alias, which later starts the future timer's
                    // title.
                    canal.Alias = datapre.NombrePrograma;
                    programaGrabar = new ProgramaGrabar();
                    programaGrabar.isLocal = true;
                    programaGrabar.canal = canal;

                    relojgrabar.Time = new TimeSpan(0, 0, 0);
                    DateTime dt = CalcularHora(datapre.HoraInicio);
                    horainiciograbar.Time = new TimeSpan(dt.Hour, dt.Minute, 0);
                    horainiciograbar.IsVisible = true;
                    fechainiciograbar.Date = dt;
                    fechainiciograbar.IsVisible = true;
                    // Turning the switch on raises relojongrabar_Toggled when the value changes,
                    // which shows the duration picker.
                    relojongrabar.IsToggled = true;
                    // Only the Hour and Minute of the converted difference reach the picker;
                    // seconds are dropped.
                    DateTime ut = UnixToDateTime(datapre.HoraFin - datapre.HoraInicio);
                    relojgrabar.Time = new TimeSpan(ut.Hour, ut.Minute, 0);
                    PopupGrabar.IsVisible = true;
                }
            }
            catch(Exception)
            {

            }
        }

        private void Button_ClickGrabarDialogoCancelar(object sender, EventArgs e)
        {
            try
            {
                PopupGrabar.IsVisible = false;
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Decides from the popup's date, start time and duration. A window that is already running
        /// is recorded at once, and a future one is saved as a timer.
        /// </summary>
        private async void Button_ClickGrabarDialogo(object sender, EventArgs e)
        {
            try
            {
                PopupGrabar.IsVisible = false;
                if (programaGrabar.isLocal)
                {
                    DateTime horalocalnow = DateTime.Now;
                    DateTime dt = new DateTime(fechainiciograbar.Date.Year, fechainiciograbar.Date.Month, fechainiciograbar.Date.Day, horainiciograbar.Time.Hours, horainiciograbar.Time.Minutes, horainiciograbar.Time.Seconds);
                    // For a 20:00 start with duration 1:30, dt2 is 21:30; at 20:45 the in-progress
                    // branch records for dt2 minus now, which is 45 minutes.
                    DateTime dt2 = dt.Add(relojgrabar.Time);
                    if (horalocalnow > dt)
                    {
                        // A zero duration (switch off) skips the end check, so the recording
                        // starts even after dt2.
                        if (horalocalnow < dt2 || relojgrabar.Time.TotalSeconds == 0)
                        {
                            GestorGrabaciones.PrepararURLGrabar(programaGrabar.canal,dt2-horalocalnow);
                        }
                        else
                        {
                            ShowDialog(AppResources.programagrabarnodisponible, "TV Online Univ");
                        }
                    }
                    else if (horalocalnow < dt)
                    {
                        // This CalcularHora overload turns the DateTime back into the numeric
                        // start stored in the timer.
                        long epoch = CalcularHora(dt);
                        TimerGrabacionFutura timer = new TimerGrabacionFutura();
                        timer.Datos = programaGrabar.canal.Datos;
                        timer.Duracion = Convert.ToInt64(relojgrabar.Time.TotalSeconds);
                        timer.Id = Guid.NewGuid().ToString();
                        timer.player = programaGrabar.canal.Player;
                        // Channels whose IDLista is -1 are flagged public.
                        timer.Publico = programaGrabar.canal.IDLista == -1 ? true : false;
                        timer.Start = epoch;
                        timer.Titulo = programaGrabar.canal.Alias + " - " + dt.ToString("HH:mm dd/MM/yyyy") + " - " + dt2.ToString("HH:mm dd/MM/yyyy");

                        timer.Url = programaGrabar.canal.Url;
                        await DatosBBDD.addTimer(timer);

                        ShowDialog(AppResources.timerlisto, "TV Online Univ");
                    }
                    else
                    {
                        // Reached only when now equals dt exactly.
                        ShowDialog(AppResources.programagrabarnodisponible, "TV Online Univ");
                    }
                }
                else
                {
                    // This page builds programaGrabar only with isLocal true, so this branch is
                    // not reached from here.
                    RedP2P.conectarGrabar(programaGrabar.canal,relojgrabar.Time);
                }
            }
            catch(Exception)
            {

            }
            
        }

        private void relojongrabar_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                if (relojongrabar.IsToggled)
                {
                    relojgrabar.IsVisible = true;
                }
                else
                {
                    relojgrabar.IsVisible = false;
                    // Resetting to zero makes the confirm handler treat the recording as having no
                    // set length.
                    relojgrabar.Time = new TimeSpan(0, 0, 0);
                }
            }
            catch(Exception)
            {

            }
        }
    }

}
