/*
 * Writes a collection as XML with NetDataContractSerializer and reads it back by stepping into a
 * NetDataContract element and reading a List<T> with DataContractSerializer. Failures end in false
 * or null, and error stays null.
 */
using Compat.Runtime.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace EvtaTia.ExportImport
{
    public class ExportImportXmlHandler : Base.ExportImportBaseHandler
    {
        NetDataContractSerializer? m_Serializer;

        public override Base.TypeExportImportHandler TypeHandler => Base.TypeExportImportHandler.XML;

        public ExportImportXmlHandler() { }

        public override bool Export<T>(ICollection<T> records, string path, out string error, bool openFile = false)
        {
            error = null;
            m_Serializer = new NetDataContractSerializer();
            if (TryFindingPath(path, true))
            {
                try
                {
                    DefaultOutputPath = path;

                    // FileMode.Create truncates the empty file that TryFindingPath may have just
                    // made. The using block closes the stream before the file is opened.
                    using (FileStream writer
                        = new FileStream(path, FileMode.Create))
                    {
                        m_Serializer.Serialize(writer, records);
                    }
                    if (openFile) Process.Start(new ProcessStartInfo() { FileName = path, UseShellExecute = true });

                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        public override IEnumerable<T> Import<T>(string path)
        {
            if (TryFindingPath(path, false))
            {
                try
                {
                    DefaultInputPath = path;

                    using (XmlReader reader = XmlReader.Create(DefaultInputPath))
                    {
                        // Only the records of T are read from the export's wrapper; the type the file names is not built.
                        reader.MoveToContent();
                        reader.ReadStartElement("NetDataContract");
                        // The cast holds because the serializer is built for List<T>. The reader
                        // is disposed when the method returns.
                        return (IEnumerable<T>)new DataContractSerializer(typeof(List<T>)).ReadObject(reader);
                    }

                }
                catch {

                    // A missing wrapper element or a record shape that does not match throws and
                    // lands here as null.
                    return null;
                }
            }
            return null;
        }

    }
}
