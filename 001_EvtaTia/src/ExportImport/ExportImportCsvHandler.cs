/*
 * Writes a collection of records to a CSV file and reads records back from one, using CsvHelper
 * with a culture and delimiter fixed at construction. The constructor builds one CsvConfiguration
 * that Export and Import share, so files this handler writes and reads use the same delimiter and
 * culture. Export stores its path in DefaultOutputPath and can open the finished file; Import
 * stores DefaultInputPath and reads all rows before the reader closes.
 */
using EvtaTia.ExportImport.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Diagnostics;

using CsvHelper;
using CsvHelper.Configuration;

namespace EvtaTia.ExportImport
{
    /// <summary>
    /// Export/import csv handler
    /// </summary>
    public class ExportImportCsvHandler : ExportImportBaseHandler
    {
        /// <summary>
        /// Built once in the constructor and shared by Export and Import.
        /// </summary>
        private CsvConfiguration m_Config;

        /// <summary>
        /// <see cref="TypeExportImportHandler.CSV"/>
        /// </summary>
        public override TypeExportImportHandler TypeHandler { get; } = TypeExportImportHandler.CSV;

        private CultureInfo m_CultureInfo = CultureInfo.InvariantCulture;
        private string m_Delimiter = string.Empty;

        /// <summary>
        /// Csv handler
        /// </summary>
        /// <param name="cultureInfo"></param>
        /// <param name="delimiter"></param>
        public ExportImportCsvHandler(CultureInfo cultureInfo, string delimiter)
        {
            // A null culture falls back to the invariant culture, so number and date text doesn't
            // depend on the machine's regional settings.
            m_CultureInfo = cultureInfo ?? CultureInfo.InvariantCulture;
            // Only null is replaced by "/"; any other string, including an empty one, is passed to
            // CsvHelper as given.
            m_Delimiter = delimiter ?? "/";

            m_Config = new CsvConfiguration(m_CultureInfo)
            {
                Delimiter = m_Delimiter
            };
        }

        /// <summary>
        /// <see cref="ExportImportBaseHandler.Export{T}(ICollection{T}, string, out string, bool)"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="records"></param>
        /// <param name="path"></param>
        /// <param name="error"></param>
        /// <param name="openFile"></param>
        /// <returns></returns>
        public override bool Export<T>(ICollection<T> records, string path, out string error, bool openFile = false)
        {
            try
            {
                error = null;
                // When this path check fails, nothing is written and false is returned with error
                // left null.
                if (TryFindingPath(path, true))
                {
                    // Stored before the file is opened, so the property changes even if the write
                    // then throws.
                    DefaultOutputPath = path;
                    using (var writer = new StreamWriter(DefaultOutputPath))
                    using (var csv = new CsvWriter(writer, m_Config))
                    {
                        // The using blocks flush and close the file before it is handed to the
                        // shell below.
                        csv.WriteRecords(records);
                    }
                    
                    if (openFile)
                    {
                        // UseShellExecute lets the operating system open the file with the
                        // application associated with its extension.
                        var p = new Process
                        {
                            StartInfo = new ProcessStartInfo(path)
                            {
                                UseShellExecute = true
                            }
                        };
                        p.Start();
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // A false return with a non-null error can follow a successful write, for example
                // when only the shell launch failed.
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// <see cref="ExportImportBaseHandler.Import{T}(string)"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public override IEnumerable<T> Import<T>(string path)
        {
            try
            {
                // A failed path check yields null, not an empty sequence, so callers must test for
                // null.
                if (TryFindingPath(path, false))
                {
                    DefaultInputPath = path;
                    using (var reader = new StreamReader(DefaultInputPath))
                    using (var csv = new CsvReader(reader, m_Config))
                    {
                        // ToList reads every row while the reader is still open; a lazy enumerable
                        // would be read only after the using blocks had closed the stream.
                        return csv.GetRecords<T>().ToList();
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
