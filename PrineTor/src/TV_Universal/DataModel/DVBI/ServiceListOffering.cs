/*
 * Maps the XML of a service list discovery document onto plain classes through XmlSerializer
 * attributes, and fetches such documents over HTTP. ServiceListEntryPoints is the root: it holds a
 * registry entity and a list of ProviderOffering, each pairing a Provider with ServiceListOffering
 * entries that give list URIs, per-language names, languages and target countries. ServiceDVBI,
 * reached through its lazily created Instance, downloads a document with one shared HttpClient,
 * reads it with DTD processing ignored and no resolver, and deserializes it either as the registry
 * or as a ServiceList. Both fetch methods turn any exception into a null result.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Xml;
using System.Xml.Serialization;

namespace TV_Universal.DataModel.DVBI
{
    [XmlRoot(ElementName = "ServiceListOffering", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
    public class ServiceListOffering
    {
        [XmlElement(ElementName = "ServiceListURI", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
        public List<ServiceListURI> ServiceListURI { get; set; }
        [XmlElement(ElementName = "Language", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
        public List<string> Language { get; set; }
        [XmlElement(ElementName = "TargetCountry", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
        public List<string> TargetCountry { get; set; }
        /// <summary>
        /// The attribute is kept as its raw string, with no boolean parsing here, so callers
        /// compare text.
        /// </summary>
        [XmlAttribute(AttributeName = "regulatorListFlag")]
        public string RegulatorListFlag { get; set; }
        [XmlElement(ElementName = "ServiceListName", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
        public List<ServiceListName> ServiceListName { get; set; }
        /// <summary>
        /// This property has no mapping attribute, but XmlSerializer still maps public read/write
        /// properties, so it is treated as an element named after the property.
        /// </summary>
        public string NameBase { get; set; }
    }

    [XmlRoot(ElementName = "ProviderOffering", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
    public class ProviderOffering
    {
        [XmlElement(ElementName = "Provider", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
        public Provider Provider { get; set; }
        [XmlElement(ElementName = "ServiceListOffering", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
        public List<ServiceListOffering> ServiceListOffering { get; set; }
    }

    [XmlRoot(ElementName = "ServiceListName", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
    public class ServiceListName
    {
        /// <summary>
        /// Binding to the XML namespace makes this the standard xml:lang attribute, which gives
        /// each name its language.
        /// </summary>
        [XmlAttribute(AttributeName = "lang", Namespace = "http://www.w3.org/XML/1998/namespace")]
        public string Lang { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "ServiceListEntryPoints", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
    public class ServiceListEntryPoints
    {
        [XmlElement(ElementName = "ServiceListRegistryEntity", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
        public ServiceListRegistryEntity ServiceListRegistryEntity { get; set; }
        [XmlElement(ElementName = "ProviderOffering", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
        public List<ProviderOffering> ProviderOffering { get; set; }
        /// <summary>
        /// These attributes sit in the xmlns namespace, so they capture the root's namespace prefix
        /// declarations as plain strings.
        /// </summary>
        [XmlAttribute(AttributeName = "sld", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Sld { get; set; }
        [XmlAttribute(AttributeName = "dvbisd", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Dvbisd { get; set;}
        [XmlAttribute(AttributeName = "mpeg7", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Mpeg7 { get; set; }
        [XmlAttribute(AttributeName = "xsi", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Xsi { get; set; }
        /// <summary>
        /// xsi:schemaLocation is captured only as text, and no schema validation is done against
        /// it.
        /// </summary>
        [XmlAttribute(AttributeName = "schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string SchemaLocation { get; set; }
    }

    class ServiceDVBI
    {
        /// <summary>
        /// A single client is reused for every request made through this instance rather than
        /// created per call.
        /// </summary>
        HttpClient http = new HttpClient();

        string urlbase = "https://stage.sofiadigital.fi/dvb/dvb-i-reference-application/backend/servicelist_registry.php";

        /// <summary>
        /// Both fetch methods read through these settings: any DTD is skipped, and with a null
        /// resolver no external resource is loaded while parsing.
        /// </summary>
        static readonly XmlReaderSettings safeSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };

        static ServiceDVBI item;
        /// <summary>
        /// The instance is created on the first read and the same object is returned on every later
        /// read.
        /// </summary>
        internal static ServiceDVBI Instance
        {
            get
            {
                if(item == null)
                {
                    item = new ServiceDVBI();
                }
                return item;
            }
        }

        /// <summary>
        /// A null url falls back to urlbase. The body is read as a string whatever the HTTP status,
        /// so an error page that is not matching XML makes Deserialize throw and the method returns
        /// null.
        /// </summary>
        internal async System.Threading.Tasks.Task<ServiceListEntryPoints> GetRegistry(string url=null)
        {
            try
            {
                if(url == null)
                {
                    url = urlbase;
                }

                var response = await http.GetAsync(url);
                var result = await response.Content.ReadAsStringAsync();
                // A serializer for the root type is built on each call.
                XmlSerializer serializer = new XmlSerializer(typeof(ServiceListEntryPoints));
                System.IO.StringReader reader = new System.IO.StringReader(result);
                return (ServiceListEntryPoints)serializer.Deserialize(XmlReader.Create(reader, safeSettings));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same steps as GetRegistry but deserializes into ServiceList. A null url also
        /// falls back to urlbase.
        /// </summary>
        internal async System.Threading.Tasks.Task<ServiceList> GetChannelsFromListDVBI(string url)
        {
            try
            {
                if (url == null)
                {
                    url = urlbase;
                }

                var response = await http.GetAsync(url);
                var result = await response.Content.ReadAsStringAsync();
                XmlSerializer serializer = new XmlSerializer(typeof(ServiceList));
                System.IO.StringReader reader = new System.IO.StringReader(result);
                return (ServiceList)serializer.Deserialize(XmlReader.Create(reader, safeSettings));
            }
            catch (Exception)
            {
                // Network, parsing and cast failures all end here, so callers must check for null
                // rather than catch exceptions.
                return null;
            }
        }
    }
}
