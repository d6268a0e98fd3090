using System.Collections.Generic;
using System.Xml.Serialization;

namespace TV_Universal.DataModel.DVBI
{
    [XmlRoot(ElementName = "MediaUri", Namespace = "urn:tva:metadata:2019")]
    public class MediaUri
    {
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "MediaLocator", Namespace = "urn:tva:metadata:2019")]
    public class MediaLocator
    {
        [XmlElement(ElementName = "MediaUri", Namespace = "urn:tva:metadata:2019")]
        public MediaUri MediaUri { get; set; }
    }

    [XmlRoot(ElementName = "RelatedMaterial", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
    public class RelatedMaterial
    {
        [XmlElement(ElementName = "MediaLocator", Namespace = "urn:tva:metadata:2019")]
        public MediaLocator MediaLocator { get; set; }
    }

    [XmlRoot(ElementName = "UriBasedLocation", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
    public class UriBasedLocation
    {
        [XmlElement(ElementName = "URI", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
        public string URI { get; set; }
    }

    [XmlRoot(ElementName = "DASHDeliveryParameters", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
    public class DASHDeliveryParameters
    {
        [XmlElement(ElementName = "UriBasedLocation", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
        public UriBasedLocation UriBasedLocation { get; set; }
    }

    [XmlRoot(ElementName = "ServiceInstance", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
    public class ServiceInstance
    {
        [XmlElement(ElementName = "DASHDeliveryParameters", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
        public DASHDeliveryParameters DASHDeliveryParameters { get; set; }
    }

    [XmlRoot(ElementName = "Service", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
    public class Service
    {
        [XmlElement(ElementName = "ServiceInstance", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
        public ServiceInstance ServiceInstance { get; set; }
        [XmlElement(ElementName = "ServiceName", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
        public string ServiceName { get; set; }
        [XmlElement(ElementName = "RelatedMaterial", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
        public RelatedMaterial RelatedMaterial { get; set; }
    }

    [XmlRoot(ElementName = "ServiceList", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
    public class ServiceList
    {
        [XmlElement(ElementName = "Service", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
        public List<Service> Service { get; set; }
    }
}
