using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using PrineTor.ImageUniv.Models;
using PrineTor.ImageUniv.Services;
using TV_Universal.grabar;
using TVOnlinePlatform.DataModel;
using Unosquare.Labs.EmbedIO;
using Unosquare.Labs.EmbedIO.Constants;
using Unosquare.Labs.EmbedIO.Modules;

namespace TV_Universal.server
{
    /// <summary>
    /// Lo que este dispositivo sirve a los demas (ClientServer, GrabacionesRemotas): grabaciones, fotos y copia de seguridad.
    /// </summary>
    class PathIA : WebApiController
    {
        public PathIA(IHttpContext context) : base(context)
        {
        }

        [WebApiHandler(HttpVerbs.Get, "/records")]
        public async Task<bool> GetGrabaciones()
        {
            return await this.JsonResponseAsync(await DatosBBDD.ListarGrabacionGrupos(true));
        }

        [WebApiHandler(HttpVerbs.Get, "/records/item/{NameFile}")]
        public async Task<bool> GetGrabacion(string NameFile)
        {
            return await this.FileResponseAsync(new FileInfo(Path.Combine(GestorGrabaciones.carpeta, Path.GetFileName(NameFile))));
        }

        /// <summary>Las fotos que tienen su archivo en este dispositivo.</summary>
        [WebApiHandler(HttpVerbs.Get, "/fotos")]
        public async Task<bool> GetFotos()
        {
            return await this.JsonResponseAsync((await BBDDImage.Instance.getListarFotos()).Where(x => x.Path != null).ToList());
        }

        [WebApiHandler(HttpVerbs.Get, "/fotos/item/{ID}")]
        public async Task<bool> GetFoto(string ID)
        {
            Foto foto = await BBDDImage.Instance.getFoto(ID);
            return await this.FileResponseAsync(new FileInfo(foto.Path));
        }

        [WebApiHandler(HttpVerbs.Get, "/backup")]
        public async Task<bool> GetBackup()
        {
            XmlDocument backup = await DatosBBDD.crearXMLBackup();
            Response.ContentType = "application/xml";
            return await this.BinaryResponseAsync(new MemoryStream(Encoding.UTF8.GetBytes(backup.OuterXml)));
        }

        /// <summary>La copia de otro dispositivo sustituye a la de este solo si este atiende peticiones (control remoto activado).</summary>
        [WebApiHandler(HttpVerbs.Post, "/backup")]
        public async Task<bool> PostBackup()
        {
            if (!Estadisticas.leerControlRemoto())
                return false;
            await DatosBBDD.saveXMLBackup(this.RequestBody());
            PrineTor.PageXaml.HubPage.loadTax = true;
            await TV_Universal.Data.SampleDataSource.Actualizar2();
            PrineTor.PageXaml.HubPage.actualizarVista();
            return true;
        }
    }
}
