/*
 * Lets the user pick a zip package, then unpacks each entry ending in .mca into a temporary folder
 * one at a time. Each entry is imported with the given status through MethodicImport, and its file
 * is deleted afterwards. The result is true only if the dialog was accepted and every imported
 * entry succeeded.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using DataAccess.Entities;

namespace MethodicCreationLib.MethodicExchange
{
    /// <summary>
    /// Импорт пакета методик (см. MethodicPackageExport): каждая методика импортируется MethodicImport.
    /// </summary>
    public class MethodicPackageImport
    {
        /// <summary>
        /// Спрашивает файл пакета и импортирует его методики с заданным статусом; true, если импортированы все.
        /// </summary>
        public static bool ImportMethodics(E_MethodicStatus status)
        {
            OpenFileDialog openDialog = new OpenFileDialog { DefaultExt = "zip", Filter = "Пакеты методик|*.zip" };
            if (openDialog.ShowDialog() != true)
                return false;

            string tempFolder = Path.Combine(Path.GetTempPath(), "MCImportPackage");
            Directory.CreateDirectory(tempFolder);
            bool result = true;
            using (ZipInputStream package = new ZipInputStream(File.OpenRead(openDialog.FileName)))
            {
                ZipEntry entry;
                while ((entry = package.GetNextEntry()) != null)
                {
                    // Other entries are skipped and do not affect the result.
                    if (!entry.Name.EndsWith(".mca"))
                        continue;
                    // Only the entry's file name is kept, so entries in subfolders land flat in
                    // the temp folder.
                    string methodicFile = Path.Combine(tempFolder, Path.GetFileName(entry.Name));
                    using (FileStream file = File.Create(methodicFile))
                        package.CopyTo(file);
                    // &= keeps importing after a failure but remembers it.
                    result &= MethodicImport.ImportMethodic(methodicFile, status);
                    File.Delete(methodicFile);
                }
            }
            return result;
        }
    }
}
