using Compat.Runtime.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;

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
            m_Serializer = new NetDataContractSerializer();

            if (TryFindingPath(path, true))
            {
                try
                {
                    DefaultInputPath = path;

                    using (FileStream reader
                        = new FileStream(DefaultInputPath, FileMode.OpenOrCreate))
                    {
                        return (IEnumerable<T>)m_Serializer.Deserialize(reader);
                    }

                }
                catch {

                    return null;
                }
            }
            return null;
        }

    }
}
