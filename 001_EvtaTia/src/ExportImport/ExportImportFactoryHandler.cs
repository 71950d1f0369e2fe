/*
 * Builds and holds one static, process-wide list of export/import handlers, one per requested
 * format, and reports which formats that list holds. CreateFactrory replaces the list, AddHandler
 * appends to it and creates it if needed, and DestroyFactory sets it to null, after which both
 * query methods return null. GetCreatedStringType maps each handler's TypeHandler to the text of
 * the EnumMemberAttribute on that enum field through reflection. Only the CSV handler receives the
 * culture and delimiter; the other formats are built without arguments.
 */
using EvtaTia.ExportImport.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace EvtaTia.ExportImport
{
    /// <summary>
    /// Ecport/import file formal factory
    /// </summary>
    public class ExportImportFactoryHandler
    {
        /// <summary>
        /// List created export/import handler
        /// </summary>
        public static List<ExportImportBaseHandler> Handlers { get; private set; }

        /// <summary>
        /// Creating export/import handler
        /// </summary>
        /// <param name="cultureInfo"></param>
        /// <param name="delimiter"></param>
        /// <param name="typeExport"></param>
        /// <returns></returns>
        public static List<ExportImportBaseHandler> CreateFactrory(
            CultureInfo cultureInfo, string delimiter, params TypeExportImportHandler[] typeExport)
        {
            // The previous list is discarded, so handlers added earlier through AddHandler are
            // lost.
            Handlers = new List<ExportImportBaseHandler>();
            // Duplicates aren't filtered: passing CSV twice yields two CSV handlers. An empty
            // params array leaves an empty, non-null list.
            for (int i = 0; i < typeExport.Length; i++)
            {
                // A handler whose constructor throws is skipped and the loop goes on, so the list
                // can hold fewer handlers than were requested.
                try
                {
                    // Each value is tested against all six formats; a value matching none of them
                    // adds nothing.
                    if (typeExport[i] == TypeExportImportHandler.CSV)
                    {
                        Handlers.Add(new ExportImportCsvHandler(cultureInfo, delimiter));
                    }

                    if (typeExport[i] == TypeExportImportHandler.JSON)
                    {
                        Handlers.Add(new ExportImportJsonHandler());
                    }

                    if (typeExport[i] == TypeExportImportHandler.XLSX)
                    {
                        Handlers.Add(new ExportImportXlsxHandler());
                    }

                    if (typeExport[i] == TypeExportImportHandler.XML)
                    {
                        Handlers.Add(new ExportImportXmlHandler());
                    }

                    if (typeExport[i] == TypeExportImportHandler.YAML)
                    {
                        Handlers.Add(new ExportImportYamlHandler());
                    }

                    if (typeExport[i] == TypeExportImportHandler.HTML)
                    {
                        Handlers.Add(new ExportImportHtmlHandler());
                    }
                }
                catch { }
            }

            return Handlers;
        }

        /// <summary>
        /// Adding new export/import type.
        /// </summary>
        /// <param name="typeExport"></param>
        /// <param name="cultureInfo"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        public static List<ExportImportBaseHandler> AddHandler(
            TypeExportImportHandler typeExport, CultureInfo cultureInfo = null, string delimiter = "/")
        {
            // Creates the list on demand, so AddHandler works before CreateFactrory and after
            // DestroyFactory.
            Handlers ??= new List<ExportImportBaseHandler>();

            // Unlike CreateFactrory, a constructor exception is not caught here and reaches the
            // caller.
            if (typeExport == TypeExportImportHandler.CSV)
            {
                // A null culture reaches the CSV constructor, which falls back to the invariant
                // culture; a null delimiter likewise becomes "/" there.
                Handlers.Add(new ExportImportCsvHandler(cultureInfo, delimiter));
            }

            if (typeExport == TypeExportImportHandler.JSON)
            {
                Handlers.Add(new ExportImportJsonHandler());
            }

            if (typeExport == TypeExportImportHandler.XLSX)
            {
                Handlers.Add(new ExportImportXlsxHandler());
            }

            if (typeExport == TypeExportImportHandler.XML)
            {
                Handlers.Add(new ExportImportXmlHandler());
            }

            if (typeExport == TypeExportImportHandler.YAML)
            {
                Handlers.Add(new ExportImportYamlHandler());
            }

            if (typeExport == TypeExportImportHandler.HTML)
            {
                Handlers.Add(new ExportImportHtmlHandler());
            }

            return Handlers;
        }

        /// <summary>
        /// Destroying the factory of export / import handlers
        /// </summary>
        public static void DestroyFactory()
        {
            // Only drops the static reference; lists already returned to callers keep their
            // handlers.
            Handlers = null;
        }

        /// <summary>
        /// Create file type export/import
        /// </summary>
        /// <returns></returns>
        public static List<TypeExportImportHandler> GetCreatedType()
        {
            if (Handlers != null)
            {
                // The result follows the list's insertion order, duplicates included.
                return Handlers.Select(x => x.TypeHandler).ToList();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Create string type export/import
        /// </summary>
        /// <returns></returns>
        public static List<string> GetCreatedStringType()
        {
            if (Handlers != null)
            {
                // A format whose enum field has no EnumMemberAttribute gives a null entry, not the
                // enum name.
                return Handlers.Select(x => GetEnumMemberAttributeValue(x.TypeHandler)).ToList();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the value of the <see cref="EnumMemberAttribute"/> for <br/>
        /// the given Enum.
        /// </summary>
        /// <typeparam name="T">Type of enum</typeparam>
        /// <param name="enumValue">Enum value</param>
        /// <returns>Values of attributes.</returns>
        public static string GetEnumMemberAttributeValue<T>(T enumValue) where T : struct
        {
            // The struct constraint still admits non-enum structs such as int, so this runtime
            // check rejects them with ArgumentException.
            if (!typeof(T).IsEnum)
                throw new ArgumentException("Has to be of enum type!", nameof(enumValue));

            // ToString gives the field name for a defined value; an undefined value such as
            // (TypeExportImportHandler)99 gives "99", no field matches, and
            // GetFieldCustomAttribute throws.
            return GetFieldCustomAttribute<T, EnumMemberAttribute>(enumValue.ToString())?.Value;
        }

        /// <summary>
        /// Gets caused by the custom library for each member fields for an arbitrary object.
        /// </summary>
        /// <typeparam name="TObject">Type of object</typeparam>
        /// <typeparam name="TAttribute">Type of custom attribute</typeparam>
        /// <param name="name">Name field</param>
        /// <returns></returns>
        private static TAttribute GetFieldCustomAttribute<TObject, TAttribute>(string name)
            where TAttribute : class
        {
            // GetField without binding flags finds public fields, which include every declared
            // enum member.
            var field = typeof(TObject).GetField(name);
            if (field == null)
                throw new ArgumentException($"There is no such field as {name} in " +
                    $"{typeof(TObject).FullName}!", nameof(name));
            // Only attributes declared on the field itself count; null is returned when none of
            // type TAttribute is present.
            return field.GetCustomAttributes(false).OfType<TAttribute>().FirstOrDefault();
        }
    }
}
