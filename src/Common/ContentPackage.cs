/*
 * Models a package as objects, each holding named object types that hold packets keyed by aspect
 * and an optional schema, with each packet's data kept as raw XML text. PackageMarshaler builds
 * that tree from a server <Package> element and writes it back. The Schema attribute is written
 * only when it is non-null, so a packet read without one comes back without one. DeltaPublisher
 * edits the tree in place, touching only the first object type of the first object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Connectivity.Library.Common.ContentCenter.Objects.ContentPackage
{
    public class Package
    {
        public List<PackageObject> Objects { get; } = new List<PackageObject>();
    }

    public class PackageObject
    {
        public Guid Id { get; set; }
        public List<PackageObjectType> ObjectTypes { get; } = new List<PackageObjectType>();
    }

    public class PackageObjectType
    {
        public string Name { get; set; }

        /// <summary>
        /// The PackagePacket items themselves, not a copy.
        /// </summary>
        public ArrayList PacketsRef { get; } = new ArrayList();

        /// <summary>
        /// The first packet of that aspect and schema (null for none), or null.
        /// </summary>
        public PackagePacket GetPacket(string aspect, string schema)
        {
            // PacketsRef is an untyped ArrayList, so the foreach casts each item and throws
            // InvalidCastException if anything other than a PackagePacket was added.
            foreach (PackagePacket packet in PacketsRef)
            {
                // String == compares values and null == null is true, so a null schema finds only
                // packets read without a Schema attribute; an empty-string schema does not match
                // them.
                if (packet.PacketAspect == aspect && packet.Schema == schema)
                    return packet;
            }
            return null;
        }
    }

    public class PackagePacket
    {
        public string PacketAspect { get; set; }
        public string Schema { get; set; }
        public PacketData Data { get; set; }
    }

    public class PacketData
    {
        public PacketData(string text)
        {
            Text = text;
        }

        public string Text { get; }

        /// <summary>
        /// Null when the data is not an XML document.
        /// </summary>
        public XmlDocument GetDataXML()
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // Packet text that is not one well-formed element, such as the plain "True" of the
                // family marker, makes LoadXml throw XmlException, which becomes the null result.
                doc.LoadXml(Text);
            }
            catch (XmlException)
            {
                return null;
            }
            return doc;
        }
    }

    /// <summary>
    /// Converts between the content server's &lt;Package&gt; XML and the Package objects.
    /// </summary>
    public static class PackageMarshaler
    {
        public static Package FromProxyObject(XmlElement proxy)
        {
            Package package = new Package();
            foreach (XmlElement objElem in proxy.SelectNodes("Object"))
            {
                // GetAttribute returns an empty string for a missing Id, and new Guid then throws
                // FormatException, so every Object element must carry a valid Id.
                PackageObject obj = new PackageObject { Id = new Guid(objElem.GetAttribute("Id")) };
                foreach (XmlElement typeElem in objElem.SelectNodes("ObjectType"))
                {
                    PackageObjectType type = new PackageObjectType { Name = typeElem.GetAttribute("Name") };
                    foreach (XmlElement packetElem in typeElem.SelectNodes("Packet"))
                    {
                        // InnerXml keeps the packet's child markup as text, and ToProxyObject
                        // parses it back, so the data round-trips unchanged.
                        type.PacketsRef.Add(new PackagePacket
                        {
                            PacketAspect = packetElem.GetAttribute("Aspect"),
                            Schema = packetElem.HasAttribute("Schema") ? packetElem.GetAttribute("Schema") : null,
                            Data = new PacketData(packetElem.InnerXml)
                        });
                    }
                    obj.ObjectTypes.Add(type);
                }
                package.Objects.Add(obj);
            }
            return package;
        }

        public static XmlElement ToProxyObject(Package package)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement proxy = doc.CreateElement("Package");
            doc.AppendChild(proxy);
            foreach (PackageObject obj in package.Objects)
            {
                // The "B" format writes the Guid in braces, which the Guid constructor in
                // FromProxyObject also accepts.
                XmlElement objElem = Append(proxy, "Object", "Id", obj.Id.ToString("B"));
                foreach (PackageObjectType type in obj.ObjectTypes)
                {
                    XmlElement typeElem = Append(objElem, "ObjectType", "Name", type.Name);
                    foreach (PackagePacket packet in type.PacketsRef)
                    {
                        XmlElement packetElem = Append(typeElem, "Packet", "Aspect", packet.PacketAspect);
                        if (packet.Schema != null)
                            packetElem.SetAttribute("Schema", packet.Schema);
                        // Setting InnerXml parses the text as an XML fragment: plain text like
                        // "True" becomes a text node, and text with broken markup throws
                        // XmlException.
                        packetElem.InnerXml = packet.Data.Text;
                    }
                }
            }
            return proxy;
        }

        static XmlElement Append(XmlElement parent, string name, string attribute, string value)
        {
            // The child is created from the parent's own document, because AppendChild rejects a
            // node that belongs to another document.
            XmlElement child = parent.OwnerDocument.CreateElement(name);
            child.SetAttribute(attribute, value);
            parent.AppendChild(child);
            return child;
        }
    }

    public static class DeltaPublisher
    {
        /// <summary>
        /// Replaces the data of that packet in the first object type, adding the packet when it is
        /// missing.
        /// </summary>
        public static void UpdatePacket(ref Package package, string aspect, string schema, string data)
        {
            // An empty package, or a first object with no types, throws
            // ArgumentOutOfRangeException here; later objects and types are never searched.
            PackageObjectType type = package.Objects[0].ObjectTypes[0];
            PackagePacket packet = type.GetPacket(aspect, schema);
            if (packet == null)
            {
                packet = new PackagePacket { PacketAspect = aspect, Schema = schema };
                // PacketsRef is the type's live list, so the new packet becomes part of the
                // package that the caller later marshals.
                type.PacketsRef.Add(packet);
            }
            // PacketData has no setter for its text, so the data is replaced with a new instance
            // rather than edited.
            packet.Data = new PacketData(data);
        }
    }
}
