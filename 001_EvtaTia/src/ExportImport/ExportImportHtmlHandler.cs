/*
 * Renders a collection as a bare HTML table: a header row of T's public property names, then one
 * row per record with each value HTML-encoded, written to the target file in one call. Values are
 * read by reflection on each record's runtime type, and a lookup or read that throws leaves an
 * empty cell rather than failing the export. Import always throws NotSupportedException, so this
 * format is export-only.
 */
using EvtaTia.ExportImport.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace EvtaTia.ExportImport
{
    /// <summary>
    /// Export/import of html file handler.
    /// </summary>
    public class ExportImportHtmlHandler : ExportImportBaseHandler
    {
        /// <summary>
        /// File handler type.
        /// </summary>
        public override TypeExportImportHandler TypeHandler { get; } = TypeExportImportHandler.HTML;

        /// <summary>
        /// Export to html file
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="records"></param>
        /// <param name="path"></param>
        /// <param name="error"></param>
        /// <param name="openFile"></param>
        /// <returns></returns>
        public override bool Export<T>(ICollection<T> records, string path, out string error, bool openFile = false)
        {
            error = null;
            // Unlike the CSV handler, the path check sits outside try, and exceptions inside are
            // rethrown instead of being returned through error.
            if (TryFindingPath(path, true))
            {
                try
                {
                    var sb = new StringBuilder();
                    // The inline style gives every cell a visible border; no html or head element
                    // is written around the table.
                    sb.Append("<style>td {border: 1px solid black;}</style>");
                    sb.Append("<TABLE>\n");

                    // GetProperties returns T's public instance and static properties; the same
                    // array drives header and body so the columns line up.
                    var props = typeof(T).GetProperties();

                    sb.Append("<TR>\n");
                    foreach (var prop in props)
                    {
                        if (!string.IsNullOrWhiteSpace(prop.Name))
                        {
                            sb.Append($"<TD>");
                            sb.Append($"{prop.Name}");
                            sb.Append($"</TD>");
                        }
                    }
                    sb.Append("</TR>\n");

                    foreach (var record in records)
                    {
                        sb.Append("<TR>\n");
                        for (int i = 0; i < props.Length; i++)
                        {
                            sb.Append($"<TD>");
                            try
                            {
                                // Looked up by name on the record's runtime type; a null record, a
                                // missing property or an indexer makes this throw, and the catch
                                // closes the cell empty.
                                var instanceProp = record.GetType().GetProperty(props[i].Name);
                                // Interpolation turns a null value into an empty string, and
                                // HtmlEncode escapes characters such as < and & so values can't
                                // break the table markup.
                                sb.Append(WebUtility.HtmlEncode($"{instanceProp.GetValue(record, null)}"));
                            }
                            catch
                            {
                                // The cell is closed even on failure, so every row keeps exactly
                                // props.Length cells.
                                sb.Append($"</TD>");
                                continue;
                            }
                            sb.Append($"</TD>");
                        }
                        sb.Append("</TR>\n");
                    }

                    sb.Append("</TABLE>");

                    var html = sb.ToString();

                    // WriteAllText replaces any existing file at path.
                    File.WriteAllText(path, html);

                    if (openFile)
                    {
                        Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Import of html files is not supported.
        /// </summary>
        /// <param name="path"></param>
        public override IEnumerable<T> Import<T>(string path)
        {
            throw new NotSupportedException("Import of html files is not supported.");
        }
    }
}
