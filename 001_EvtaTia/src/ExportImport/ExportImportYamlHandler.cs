/*
 * Writes a collection to a file as YAML text and reads YAML back into a sequence of T, sharing one
 * SharpYaml serializer across calls. Failures give false or null, and error stays null.
 */
using SharpYaml.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace EvtaTia.ExportImport
{
    public class ExportImportYamlHandler : Base.ExportImportBaseHandler
    {
        private Serializer m_Serializer;

        public override Base.TypeExportImportHandler TypeHandler => Base.TypeExportImportHandler.YAML;

        public ExportImportYamlHandler()
        {
            m_Serializer = new Serializer();
        }
        public override bool Export<T>(ICollection<T> records, string path, out string error, bool openFile = false)
        {
            error = null;

            // TryFindingPath creates the file when it is absent, so export fails at this point
            // only when that creation throws.
            if (TryFindingPath(path, true))
            {
                try
                {
                    DefaultOutputPath = path;
                    var jsonString = m_Serializer.Serialize(records);
                    // DefaultOutputPath was just set to path, so this writes over the empty file
                    // TryFindingPath may have created.
                    File.WriteAllText(DefaultOutputPath, jsonString);
                    if (openFile) Process.Start(new ProcessStartInfo() { FileName = path, UseShellExecute = true });

                    return true;

                }
                catch {

                    return false;
                }
            }
            return false;
        }

        public override IEnumerable<T> Import<T>(string path)
        {
            if (TryFindingPath(path,false))
            {
                try
                {
                    DefaultInputPath = path;
                    var yamlString = File.ReadAllText(path);
                    // A read or parse failure ends in the catch and yields null.
                    return m_Serializer.Deserialize<IEnumerable<T>>(yamlString);
                }
                catch {
                    
                    return null;
                }
            }
            return null;
        }
    }
}
