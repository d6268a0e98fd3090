using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using PrineTor.Resx;
using TVOnlinePlatform.DataModel;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>DVB-I service lists and video on demand, each run in a start of its own against files served by the test.</summary>
    public class DvbiVodTests
    {
        /// <summary>Serves FILES (path → body, with {0} standing for the base address) on a free 127.0.0.1 port; URL is the base address.</summary>
        static HttpListener Serve(out string url, Dictionary<string, string> files)
        {
            string baseUrl = null;
            var http = Device.Serve(out baseUrl, ruta => files.TryGetValue(ruta, out string body) ? body.Replace("{0}", baseUrl) : null);
            url = baseUrl;
            return http;
        }

        [Fact]
        public async Task A_DVBI_registry_shows_its_provider_and_lists_and_a_list_switched_on_and_off_adds_and_removes_its_DASH_channels()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            using var http = Serve(out string url, new Dictionary<string, string>
            {
                ["/registro.xml"] = "<ServiceListEntryPoints xmlns=\"urn:dvb:metadata:servicelistdiscovery:2019\" xmlns:sd=\"urn:dvb:metadata:servicediscovery:2019\" xmlns:m=\"urn:tva:mpeg7:2008\">"
                    + "<ServiceListRegistryEntity><ContactName><m:GivenName>Registro Local</m:GivenName></ContactName><Address><m:PostalAddress><m:AddressLine>Calle 1</m:AddressLine></m:PostalAddress></Address><ElectronicAddress/></ServiceListRegistryEntity>"
                    + "<ProviderOffering><Provider><Name>Proveedor Uno</Name></Provider><ServiceListOffering><ServiceListName xml:lang=\"es\">Lista Demo</ServiceListName>"
                    + "<ServiceListURI><sd:URI>{0}lista.xml</sd:URI></ServiceListURI></ServiceListOffering><ServiceListOffering><ServiceListName xml:lang=\"es\">Lista TDT</ServiceListName>"
                    + "<ServiceListURI><sd:URI>{0}tdt.xml</sd:URI></ServiceListURI></ServiceListOffering></ProviderOffering></ServiceListEntryPoints>",
                ["/tdt.xml"] = "<ServiceList xmlns=\"urn:dvb:metadata:servicediscovery:2019\"><Service><ServiceInstance/><ServiceName>Canal DVB-T</ServiceName></Service></ServiceList>",
                ["/lista.xml"] = "<ServiceList xmlns=\"urn:dvb:metadata:servicediscovery:2019\">"
                    + "<Service><ServiceInstance><DASHDeliveryParameters><UriBasedLocation><URI>{0}uno.mpd</URI></UriBasedLocation></DASHDeliveryParameters></ServiceInstance><ServiceName>Canal DASH</ServiceName></Service>"
                    + "<Service><ServiceInstance/><ServiceName>Canal DVB-T</ServiceName></Service></ServiceList>"
            });

            string on = d.Run("tap Aceptar", "row listado 0", "Aceptar", "back", "flyout", "row listado 12", "row listado 6", "toggle btonDVBI",
                "type urlDVBI " + url + "registro.xml", "tap Actualizar URL", "wait 1", "row listaTV3 0", "wait 1", "show", "toggle IsSaved", "wait 2", "back", "back", "show");
            Assert.Contains("nameGlobal Label: Registro Local", on);
            Assert.Contains("[0] Lista Demo", on);
            Assert.Contains("nameParent Label: Proveedor Uno", on);
            Assert.Contains("| Canal DASH |", on.Substring(on.LastIndexOf("(HubPage)")));
            Assert.DoesNotContain("Canal DVB-T", on);
            Assert.Equal("DVBI#Proveedor Uno#Lista Demo", Assert.Single(await DatosBBDD.getListasDVBI()).Url);

            string off = d.Run("row listado 0", "wait 1", "flyout", "row listado 12", "row listado 6", "wait 1", "row listaTV3 0", "wait 1", "toggle IsSaved", "wait 2",
                "row listaTV3 1", "wait 1", "toggle IsSaved", "Aceptar", "wait 1", "show", "back", "back", "show");
            Assert.Contains(AppResources.ListaDVBINoDisponiblePorInternet, off);
            Assert.Contains("IsSaved Switch: off", off.Substring(off.LastIndexOf("(PreferencesDVBI)")));//nothing was activated
            Assert.DoesNotContain("Canal DASH", off.Substring(off.LastIndexOf("(HubPage)")));
            Assert.Empty(await DatosBBDD.getListasDVBI());
        }

        [Fact]
        public async Task VoD_lists_channels_with_a_source_pages_a_web_source_and_plays_an_item()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            using var http = Serve(out string url, new Dictionary<string, string>
            {
                ["/vod/index.html"] = "<a href=\"v1.mp4\" title=\"Video Uno\"><img src=\"v1.jpg\"></a><a href=\"v2.mp4\"><img src=\"v2.jpg\" alt=\"Video Dos\"></a><a rel=\"next\" href=\"p2.html\">Siguiente</a>",
                ["/vod/p2.html"] = "<a href=\"v3.mp4\" title=\"Video Tres\"><img src=\"v3.jpg\"></a>"
            });
            await DatosBBDD.GuardarCanal("Canal Web", url + "tv.m3u8", "Cine", "Unknown", "null", "tv", url + "vod/index.html");
            await DatosBBDD.GuardarCanal("Sin VoD", url + "no.m3u8", "Cine", "Unknown", "null", "tv", "");

            string printed = d.Run("tap Aceptar", "row listado 0", "Aceptar", "back", "flyout", "row listado 4", "show", "row listado 0", "wait 1", "show", "wait 1", "show",
                "row listado 2", "wait 1", "show");
            Assert.Contains("listado ListView (1 rows)", printed);
            Assert.DoesNotContain("Sin VoD", printed);
            Assert.Contains("listado CollectionView (2 rows)", printed);
            Assert.Contains($"[2] {url}vod/v3.jpg | Video Tres", printed);
            Assert.Contains($"play: {url}vod/v3.mp4", printed);
            Assert.Contains("== Video Tres (ItemPage) ==", printed);
        }
    }
}
