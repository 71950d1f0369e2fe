/*
 * Exports a collection to a spreadsheet file with MiniExcel, on one sheet named after the file.
 * Import is not offered and always throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using qi = EvtaTia.AppServices.Properties.Resources;
using MiniExcelLibs;
using System.IO;

namespace EvtaTia.ExportImport
{
    public class ExportImportXlsxHandler : Base.ExportImportBaseHandler
    {
        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(int hWnd, ref int lpdwProcessId);
        public override Base.TypeExportImportHandler TypeHandler => Base.TypeExportImportHandler.XLSX;

        public ExportImportXlsxHandler() { }

        public override bool Export<T>(ICollection<T> records, string path, out string error, bool openFile = false)
        {
            try
            {
                error = null;
            }
            catch
            {
                error = qi.lcl_txt_ExportImportExcel;
                return false;
            }

            if (TryFindingPath(path, true))
            {
                // This is set before saving, so it keeps the path even if the save fails.
                DefaultOutputPath = path;

                try
                {
                    var sheetName = Path.GetFileNameWithoutExtension(path);
                    // The header row is printed and the format is inferred from the extension.
                    // Overwriting is allowed because TryFindingPath has just created the file at
                    // path. For "orders.xlsx" the sheet is named "orders".
                    MiniExcel.SaveAs(path, records, true, sheetName, ExcelType.UNKNOWN, null, true);

                    if (openFile) Process.Start(new ProcessStartInfo() { FileName = path, UseShellExecute = true });


                    return true;
                }
                catch  (Exception)
                {
                    // Any failure while saving or opening returns false, with error still null.
                    return false;
                }
            }

            return false;
        }

        public override IEnumerable<T> Import<T>(string path)
        {
            throw new NotSupportedException();
        }

        private void CloseExcel() {
        }
    }
}
