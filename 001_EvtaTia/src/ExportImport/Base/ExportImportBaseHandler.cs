/*
 * Defines what the format handlers share: a format tag, generic export and import, the last paths
 * used, and a path check that can create an empty file before export.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace EvtaTia.ExportImport.Base
{
    public abstract class ExportImportBaseHandler
    {
        public abstract TypeExportImportHandler TypeHandler { get; }
        
        public abstract bool Export<T>(ICollection<T> records, string path, out string error, bool openFile = false);
        
        public abstract IEnumerable<T> Import<T>(string path);

        public string DefaultOutputPath { get;  set; }
        
        public string DefaultInputPath { get;  set; }

        public virtual bool TryFindingPath(string? path, bool createIfNotExist) {

            // File.Exists is false for a null or missing path. File.Create on null throws, lands
            // in the catch and returns false.
            if (!File.Exists(path))
            {
                
                try
                {
                    if (createIfNotExist)
                        File.Create(path).Close();
                    else return false;
                }
                catch {

                    return false;
                }
            }

            return true;
        }
    }
}
