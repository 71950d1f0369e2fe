/*
 * Round-trips two records through the export/import handlers that a static factory builds for each
 * file format. CSV, JSON, XML and YAML are exported and then imported again. XLSX is read back
 * with MiniExcel, and HTML is checked as text. The last two tests drive the factory's registry
 * directly: creating, adding, listing and destroying handlers.
 */
using System.Globalization;
using EvtaTia.ExportImport;
using EvtaTia.ExportImport.Base;
using MiniExcelLibs;
using Xunit;

namespace Program.Tests.EvtaTia
{
    // The factory keeps its handlers in a static list: all its tests stay in this one class (run one after another).
    public class ExportImportTests
    {
        /// <summary>
        /// A record, so Assert.Equal compares imported rows by Name and Price rather than by
        /// reference; the setters let importers fill the properties.
        /// </summary>
        public record Deal
        {
            public string Name { get; set; }
            public double Price { get; set; }
        }

        /// <summary>
        /// Both prices have fractional parts, so the round trip depends on the culture's decimal
        /// separator (a comma under de-DE).
        /// </summary>
        static readonly List<Deal> Deals = new() { new Deal { Name = "ES", Price = 12.5 }, new Deal { Name = "NQ", Price = 7.25 } };

        // Short file name: the XLSX handler names the sheet after it (at most 31 characters).
        static string TempFile(string ext) => Path.Combine(Directory.CreateTempSubdirectory("evtatia").FullName, "deals." + ext);

        [Theory]
        [InlineData(TypeExportImportHandler.CSV)]
        [InlineData(TypeExportImportHandler.JSON)]
        [InlineData(TypeExportImportHandler.XML)]
        [InlineData(TypeExportImportHandler.YAML)]
        public void Export_then_import_gives_the_records_back(TypeExportImportHandler type)
        {
            // Single() also asserts that the factory made exactly one handler for the one type
            // asked for.
            var handler = ExportImportFactoryHandler.CreateFactrory(new CultureInfo("de-DE"), ";", type).Single();
            // The extension is the enum member's attribute value, "csv" for CSV as the registry
            // test shows.
            var path = TempFile(ExportImportFactoryHandler.GetEnumMemberAttributeValue(type));

            // On failure, the handler's error text becomes the assertion message.
            Assert.True(handler.Export(Deals, path, out var error), error);
            Assert.Equal(Deals, handler.Import<Deal>(path).ToList());
            // After the round trip, the handler's DefaultInputPath holds the file path it used.
            Assert.Equal(path, handler.DefaultInputPath);
        }

        [Fact]
        public void Xlsx_and_html_exports_hold_the_records()
        {
            // Handlers come back in argument order, so index 0 is XLSX and index 1 is HTML.
            // Invariant culture makes the price appear as "7.25" in the HTML.
            var handlers = ExportImportFactoryHandler.CreateFactrory(CultureInfo.InvariantCulture, "/",
                TypeExportImportHandler.XLSX, TypeExportImportHandler.HTML);
            string xlsx = TempFile("xlsx"), html = TempFile("html");

            Assert.True(handlers[0].Export(Deals, xlsx, out _));
            Assert.True(handlers[1].Export(Deals, html, out _));

            Assert.Equal(Deals, MiniExcel.Query<Deal>(xlsx).ToList());
            // Newlines are removed so that a row's cells, written on separate lines, can match as
            // one string.
            Assert.Contains("<TD>NQ</TD><TD>7.25</TD>", File.ReadAllText(html).Replace("\n", ""));
        }

        [Fact]
        public void Registry_names_the_created_handlers()
        {
            // Null culture and separator are enough here, since only the registry is read.
            ExportImportFactoryHandler.CreateFactrory(null, null, TypeExportImportHandler.CSV, TypeExportImportHandler.XLSX);
            // AddHandler appends to the list that CreateFactrory filled, so the order below is the
            // order of creation.
            ExportImportFactoryHandler.AddHandler(TypeExportImportHandler.HTML);

            Assert.Equal(new[] { TypeExportImportHandler.CSV, TypeExportImportHandler.XLSX, TypeExportImportHandler.HTML },
                ExportImportFactoryHandler.GetCreatedType());
            Assert.Equal(new[] { "csv", "xlsx", "html" }, ExportImportFactoryHandler.GetCreatedStringType());

            // Once destroyed, the registry reports null rather than an empty list.
            ExportImportFactoryHandler.DestroyFactory();
            Assert.Null(ExportImportFactoryHandler.GetCreatedType());
        }

        [Fact]
        public void AddHandler_after_DestroyFactory_starts_a_new_list()
        {
            // This test starts from a destroyed factory, so AddHandler has to begin a new list
            // holding JSON alone.
            ExportImportFactoryHandler.DestroyFactory();

            Assert.Equal(new[] { TypeExportImportHandler.JSON },
                ExportImportFactoryHandler.AddHandler(TypeExportImportHandler.JSON).Select(x => x.TypeHandler));
        }
    }
}
