using System.Collections.Generic;
using System.Xml.Serialization;

namespace TV_Universal.DataModel.DVBI
{
    [XmlRoot(ElementName = "Icon", Namespace = "urn:tva:mpeg7:2008")]
    public class Icon
    {
        [XmlElement(ElementName = "MediaUri", Namespace = "urn:tva:mpeg7:2008")]
        public string MediaUri { get; set; }
    }

    [XmlRoot(ElementName = "ContactName", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
    public class ContactName
    {
        [XmlElement(ElementName = "GivenName", Namespace = "urn:tva:mpeg7:2008")]
        public string GivenName { get; set; }
        [XmlElement(ElementName = "FamilyName", Namespace = "urn:tva:mpeg7:2008")]
        public string FamilyName { get; set; }
    }

    [XmlRoot(ElementName = "PostalAddress", Namespace = "urn:tva:mpeg7:2008")]
    public class PostalAddress
    {
        [XmlElement(ElementName = "AddressLine", Namespace = "urn:tva:mpeg7:2008")]
        public List<string> AddressLine { get; set; }
    }

    [XmlRoot(ElementName = "Address", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
    public class Address
    {
        [XmlElement(ElementName = "PostalAddress", Namespace = "urn:tva:mpeg7:2008")]
        public PostalAddress PostalAddress { get; set; }
    }

    [XmlRoot(ElementName = "ElectronicAddress", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
    public class ElectronicAddress
    {
        [XmlElement(ElementName = "Telephone", Namespace = "urn:tva:mpeg7:2008")]
        public string Telephone { get; set; }
        [XmlElement(ElementName = "Email", Namespace = "urn:tva:mpeg7:2008")]
        public string Email { get; set; }
    }

    [XmlRoot(ElementName = "ServiceListRegistryEntity", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
    public class ServiceListRegistryEntity
    {
        [XmlElement(ElementName = "Icon", Namespace = "urn:tva:mpeg7:2008")]
        public Icon Icon { get; set; }
        [XmlElement(ElementName = "ContactName", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
        public ContactName ContactName { get; set; }
        [XmlElement(ElementName = "Address", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
        public Address Address { get; set; }
        [XmlElement(ElementName = "ElectronicAddress", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
        public ElectronicAddress ElectronicAddress { get; set; }
    }

    [XmlRoot(ElementName = "Name", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
    public class Name
    {
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "Provider", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
    public class Provider
    {
        [XmlElement(ElementName = "Name", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
        public Name Name { get; set; }
    }

    [XmlRoot(ElementName = "ServiceListURI", Namespace = "urn:dvb:metadata:servicelistdiscovery:2019")]
    public class ServiceListURI
    {
        [XmlElement(ElementName = "URI", Namespace = "urn:dvb:metadata:servicediscovery:2019")]
        public string URI { get; set; }
    }
}
