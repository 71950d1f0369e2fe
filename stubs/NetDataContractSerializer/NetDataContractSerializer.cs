// Stand-in for Compat.Runtime.Serialization.NetDataContractSerializer (the package is not served here).
// Only the members the project calls: Serialize(Stream, object) and Deserialize(Stream). It writes the
// object's assembly-qualified type name, then the object as DataContract XML, so Deserialize needs no type.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Compat.Runtime.Serialization
{
    public sealed class NetDataContractSerializer
    {
        public void Serialize(Stream stream, object graph)
        {
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
            {
                writer.WriteStartElement("NetDataContract");
                writer.WriteAttributeString("type", graph.GetType().AssemblyQualifiedName);
                new DataContractSerializer(graph.GetType()).WriteObject(writer, graph);
                writer.WriteEndElement();
            }
        }

        public object Deserialize(Stream stream)
        {
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false }))
            {
                reader.MoveToContent();
                var type = Type.GetType(reader.GetAttribute("type"), true);
                reader.ReadStartElement("NetDataContract");
                return new DataContractSerializer(type).ReadObject(reader);
            }
        }
    }
}
