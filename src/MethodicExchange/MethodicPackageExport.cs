using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using DataAccess.Entities;
using ControlLibrary.Popups;

namespace MethodicCreationLib.MethodicExchange
{
    /// <summary>
    /// Пакет методик: zip-архив, в котором каждая методика лежит файлом методики "Id.mca".
    /// </summary>
    public class MethodicPackageExport
    {
        /// <summary>
        /// Экспортирует методики в пакет.
        /// </summary>
        /// <param name="askPackageFile">спросить файл пакета у пользователя; иначе пакет пишется во временную папку</param>
        /// <param name="exportedMethodics">методики, попавшие в пакет</param>
        /// <param name="errors">методики, которые не удалось экспортировать, с ошибкой</param>
        /// <param name="packageFile">файл пакета; null, если пользователь отказался</param>
        /// <param name="showProgress">показывать окно ожидания</param>
        /// <returns>true, если пакет записан и все методики в нём</returns>
        public static bool ExportMethodics(List<Methodic> methodics, bool askPackageFile, out List<Methodic> exportedMethodics,
            out Dictionary<Methodic, Exception> errors, out string packageFile, bool showProgress)
        {
            exportedMethodics = new List<Methodic>();
            errors = new Dictionary<Methodic, Exception>();
            packageFile = Path.Combine(Path.GetTempPath(), "methodics.zip");
            if (askPackageFile)
            {
                SaveFileDialog saveDialog = new SaveFileDialog { DefaultExt = "zip", Filter = "Пакеты методик|*.zip", AddExtension = true };
                if (saveDialog.ShowDialog() != true)
                {
                    packageFile = null;
                    return false;
                }
                packageFile = saveDialog.FileName;
            }

            string tempFolder = Path.Combine(Path.GetTempPath(), "MCExportPackage");
            Directory.CreateDirectory(tempFolder);
            if (showProgress)
                ProgressBarDialog.Show();
            try
            {
                using (ZipOutputStream package = new ZipOutputStream(File.Create(packageFile)))
                {
                    foreach (Methodic methodic in methodics)
                    {
                        string methodicFile = Path.Combine(tempFolder, methodic.Id + ".mca");
                        if (MethodicExport.ExportMethodic(methodic, methodicFile))
                        {
                            package.PutNextEntry(new ZipEntry(Path.GetFileName(methodicFile)));
                            using (FileStream file = File.OpenRead(methodicFile))
                                file.CopyTo(package);
                            File.Delete(methodicFile);
                            exportedMethodics.Add(methodic);
                        }
                        else
                            errors.Add(methodic, new Exception("Не удалось записать файл методики: не хватает её данных или файлов"));
                    }
                }
            }
            finally
            {
                if (showProgress)
                    ProgressBarDialog.Hide();
            }
            return errors.Count == 0;
        }
    }
}
