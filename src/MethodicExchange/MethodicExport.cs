/*
 * Packs a methodic into a zip archive file. The archive starts with an XML description built by
 * MethodicExportImport.LoadMethodic. It may then hold the analysis template resource, the first
 * result calculation function's resource, the methodic's own resource and a nested archive of
 * filter functions, and it ends with a "Biomaterials" XML entry. The dialog overload asks the user
 * for a .mca path, shows a progress dialog and hands off to the path overload. Filter functions
 * are first written to a temporary zip in the target folder, copied in as a single
 * "FilterFunctions" entry, and the temporary file is then removed.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using DataAccess.Entities;
using CommonLib;
using DataAccess.Providers;
using System.Xml.Serialization;
using DataAccess.MethodicExportImport;
using MethodicDescriptionLib;
using ControlLibrary.Popups;

namespace MethodicCreationLib.MethodicExchange
{
    public class MethodicExport
    {
        /// <summary>
        /// Returns true only when the user confirms a path and the path overload reports success;
        /// cancelling the dialog returns false without exporting.
        /// </summary>
        public static bool ExportMethodic(Methodic methodic)
        {
            SaveFileDialog saveDialog = new SaveFileDialog
            {
                DefaultExt = "mca",                
                Filter = "Файлы методик|*.mca",
                AddExtension = true
            };

            bool result;
            if (saveDialog.ShowDialog() == true)
            {
                try
                {
                    ProgressBarDialog.Show();
                    result = MethodicExport.ExportMethodic(methodic, saveDialog.FileName);
                    ProgressBarDialog.Hide();
                    return result;
                }
                catch (Exception ex)
                {
                    // The progress dialog is hidden on both the success path and here, so it
                    // closes whichever way the export ends, and the method then falls through to
                    // return false.
                    ProgressBarDialog.Hide();
                    new UnknownException(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Creates or overwrites the file at filePath; on any exception the half-written file is
        /// deleted and false is returned.
        /// </summary>
        public static bool ExportMethodic(Methodic m, string filePath)
        {
            try
            {
                MethodicDescription methodic = MethodicExportImport.LoadMethodic(m);

                using (FileStream fsOut = new FileStream(filePath, FileMode.Create))
                using (ZipOutputStream zipStream = new ZipOutputStream(fsOut))
                {
                    // The description entry is named after the target file, so "C:\data\Blood.mca"
                    // gives an entry "Blood.xml".
                    ZipEntry entry = new ZipEntry(Path.GetFileNameWithoutExtension(filePath) + ".xml");
                    // Each PutNextEntry closes the previous entry, so everything written to the
                    // zip stream after it lands in this entry until the next call.
                    zipStream.PutNextEntry(entry);

                    XmlSerializer serializer = new XmlSerializer(typeof(MethodicDescription));
                    serializer.Serialize(zipStream, methodic);

                    // Only written when a template exists and has a stored resource;
                    // Path.GetFileName drops any directory part of the resource name.
                    if (m.MethodicCmptGroup.AnalisysTemplate != null && m.MethodicCmptGroup.AnalisysTemplate.IdResource != null)
                    {
                        entry = new ZipEntry(Path.GetFileName(m.MethodicCmptGroup.AnalisysTemplate.Resource.Name));
                        zipStream.PutNextEntry(entry);
                        // GetFile is handed the zip stream right after the entry is opened, so
                        // whatever it writes becomes the content of that entry.
                        ResourceProvider.GetFile(zipStream, m.MethodicCmptGroup.AnalisysTemplate.IdResource.Value);
                    }

                    // Only the first result calculation function is exported; any further ones in
                    // the collection are left out of the archive.
                    ResultCalculationFunction rcf = m.ResultCalculationFunctions.FirstOrDefault();
                    if (rcf != null && rcf.IdResource != null)
                    {
                        entry = new ZipEntry(rcf.Resource.Name);
                        zipStream.PutNextEntry(entry);
                        ResourceProvider.GetFile(zipStream, rcf.IdResource.Value);
                    }

                    if (m.IdResource != null)
                    {
                        entry = new ZipEntry(m.Resource.Name);
                        zipStream.PutNextEntry(entry);
                        ResourceProvider.GetFile(zipStream, m.IdResource.Value);
                    }

                    // The single filter function is wrapped in a one-item list, and the folder of
                    // the target file serves as the place for the temporary archive.
                    if (m.IdFilterFunction != null && m.FilterFunction.IdResource != null)
                    {
                        ExportFilterFunctions(zipStream, Path.GetDirectoryName(filePath), new List<FilterFunction> { m.FilterFunction });
                    }

                    // Компоненты, исползуемые в методике лежат в основном дне приложения, не в базе.
                    // Поэтому их необходимо отдельно добавить в архив.
                    ExportBiomaterials(zipStream);

                    // Finish writes the zip central directory before the using blocks dispose the
                    // streams.
                    zipStream.Finish();
                }
            }
            catch (Exception ex)
            {
                new UnknownException(ex);
                // Removes the incomplete archive so no partial .mca file is left where the user
                // chose to save.
                File.Delete(filePath);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes every biomaterial returned by Biomaterial.All() as one XML list under an entry
        /// named "Biomaterials" with no extension. SystemType is converted by a numeric cast, so
        /// both enums must share the same underlying values.
        /// </summary>
        private static void ExportBiomaterials(ZipOutputStream archive)
        {
            ZipEntry biomaterialsEntry = new ZipEntry("Biomaterials");
            archive.PutNextEntry(biomaterialsEntry);

            List<BiomaterialDescription> biomaterialList = new List<BiomaterialDescription>();
            foreach (Biomaterial b in Biomaterial.All())
            {
                BiomaterialDescription bExport = new BiomaterialDescription
                {
                    Id = b.Id,
                    Name1 = b.Name1,
                    Name2 = b.Name2,
                    Designation = b.Designation,
                    SystemType = (MethodicDescriptionLib.Enums.E_BiomaterialSystemType)b.SystemType
                };
                biomaterialList.Add(bExport);
            }

            XmlSerializer serializer = new XmlSerializer(typeof(List<BiomaterialDescription>));
            serializer.Serialize(archive, biomaterialList);            
        }

        public static void ExportFilterFunctions(ZipOutputStream archive, string tempFolderPath, IEnumerable<FilterFunction> filterFunctions)
        {
            // A random name inside the given folder; the finally block deletes this file whether
            // or not the copy succeeds.
            string tmpArchivePath = Path.Combine(tempFolderPath, Path.GetRandomFileName());

            try
            {
                // The inner archive is fully closed by these using blocks before it is reopened
                // below, so its central directory is complete when the bytes are copied.
                using (FileStream filterFunctionsStream = new FileStream(tmpArchivePath, FileMode.Create))
                using (ZipOutputStream zipStream = new ZipOutputStream(filterFunctionsStream))
                {
                    foreach (FilterFunction ff in filterFunctions)
                    {
                        ExportFilterFunction(zipStream, ff);
                    }
                }

                using (FileStream filterFunctionsStream = new FileStream(tmpArchivePath, FileMode.Open))
                {
                    ZipEntry entry = new ZipEntry("FilterFunctions");
                    archive.PutNextEntry(entry);

                    int readBytesCount;
                    byte[] bytes = new byte[2048];
                    // Copies in 2048-byte blocks until a read returns 0; a 5000-byte temp file
                    // gives reads of 2048, 2048, 904 and then 0, which writes nothing and ends the
                    // loop.
                    do
                    {
                        readBytesCount = filterFunctionsStream.Read(bytes, 0, bytes.Length);
                        archive.Write(bytes, 0, readBytesCount);
                    } while (readBytesCount > 0);
                }
            }
            finally
            {
                File.Delete(tmpArchivePath);
            }
        }

        /// <summary>
        /// A function with no stored resource is skipped, so the inner archive can end up with no
        /// entries. Every other function yields two entries: "&lt;Id&gt;.xml" with its description
        /// and "&lt;Id&gt;" with its resource file.
        /// </summary>
        private static void ExportFilterFunction(ZipOutputStream filterFunctionsArchive, FilterFunction filterFunction)
        {
            if (filterFunction.IdResource == null)
                return;

            ZipEntry entry = new ZipEntry(filterFunction.Id + ".xml");
            filterFunctionsArchive.PutNextEntry(entry);

            FilterFunctionDescription serealizedFF = new FilterFunctionDescription
                                                         {
                                                             Id = filterFunction.Id,
                                                             ClassPath = filterFunction.ClassPath,
                                                             DeviceModelName = filterFunction.DeviceModelName,
                                                             ExePath = filterFunction.ExePath,
                                                             Name = filterFunction.Name,
                                                             Description = filterFunction.Description
                                                         };
            foreach (FilterFunctionParameter filterFunctionParameter in filterFunction.FilterFunctionParameters)
            {
                // Only Id, Name and Designation of each parameter are carried into the
                // description.
                serealizedFF.Parameters.Add(new FilterFunctionParameterDescription
                                                {
                                                    Id = filterFunctionParameter.Id,
                                                    Name = filterFunctionParameter.Name,
                                                    Designation = filterFunctionParameter.Designation
                                                });
            }
            XmlSerializer serializer = new XmlSerializer(typeof (FilterFunctionDescription));
            serializer.Serialize(filterFunctionsArchive, serealizedFF);

            // The resource entry uses the bare Id as its name, so it pairs with the "<Id>.xml"
            // description entry written just before.
            entry = new ZipEntry(filterFunction.Id.ToString());
            filterFunctionsArchive.PutNextEntry(entry);

            ResourceProvider.GetFile(filterFunctionsArchive, filterFunction.IdResource.Value);
        }
    }
}
