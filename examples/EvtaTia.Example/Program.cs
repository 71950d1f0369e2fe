/*
 * Top-level program that runs each handler returned by the factory through one export-then-import
 * round trip in a single temp folder. When an export fails, it prints the error and goes on to the
 * next handler.
 */
using System.Globalization;
using EvtaTia.ExportImport;
using EvtaTia.ExportImport.Base;

// Export two records to CSV and YAML, then import them back.
var deals = new List<Deal> { new() { Name = "ES", Price = 12.5 }, new() { Name = "NQ", Price = 7.25 } };
// CreateTempSubdirectory makes a new, uniquely named folder under the system temp path. Nothing
// here deletes it afterwards.
var dir = Directory.CreateTempSubdirectory("evtatia").FullName;

foreach (var handler in ExportImportFactoryHandler.CreateFactrory(CultureInfo.InvariantCulture, ";",
    TypeExportImportHandler.CSV, TypeExportImportHandler.YAML))
{
    var path = Path.Combine(dir, "deals." + ExportImportFactoryHandler.GetEnumMemberAttributeValue(handler.TypeHandler));
    if (!handler.Export(deals, path, out var error))
    {
        Console.WriteLine($"{handler.TypeHandler}: {error}");
        continue;
    }
    foreach (var deal in handler.Import<Deal>(path))
        Console.WriteLine($"{handler.TypeHandler} {path}: {deal.Name} {deal.Price}");
}

public class Deal
{
    public string Name { get; set; } = "";
    public double Price { get; set; }
}
