/*
 * Writes a collection to a file as indented JSON through one reused Newtonsoft serializer and
 * string buffer, and reads a file back into a sequence of T. Both calls report failure only as
 * false or null, and error stays null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace EvtaTia.ExportImport
{
    public class ExportImportJsonHandler : Base.ExportImportBaseHandler
    {
        private JsonSerializer m_Serializer;
        private StringWriter m_StringWritter;
        private StringReader m_StringReader;

        public override Base.TypeExportImportHandler TypeHandler => Base.TypeExportImportHandler.JSON;

        public ExportImportJsonHandler() {
            m_Serializer = new JsonSerializer();
            m_StringWritter = new StringWriter();
        }
        public override bool Export<T>(ICollection<T> records, string path, out string error, bool openFile = false)
        {
            error = null;
            if (TryFindingPath(path, true))
            {
                try
                {
                    DefaultOutputPath = path;
                    m_Serializer.Formatting = Formatting.Indented;
                    // The writer lives across calls, so its buffer is emptied first; otherwise
                    // each export would also carry the text of earlier ones.
                    m_StringWritter.GetStringBuilder().Clear();
                    m_Serializer.Serialize(m_StringWritter, records);
                    var jsonString = m_StringWritter.ToString();
                    File.WriteAllText(path, jsonString);
                    // UseShellExecute lets the system open the data file with its associated
                    // program.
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
            if (TryFindingPath(path, false))
            {
                try
                {
                    DefaultInputPath = path;
                    // A missing file and a parse error both end in null.
                    return JsonConvert.DeserializeObject<IEnumerable<T>>(File.ReadAllText(path));
                }
                catch {
                    return null;
                }
            }
            return null;
        }
    }
}
