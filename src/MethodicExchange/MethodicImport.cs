/*
 * Imports a methodic from a .mca zip archive into the database. The archive is read forward once:
 * entries met before the XML description named after the archive file are buffered in memory. The
 * description is then parsed and checked, and the buffered entries and the rest of the stream are
 * matched against names taken from it. Template and function files go into a name-to-bytes map,
 * biomaterials are attached to the description, and a nested FilterFunctions archive yields the
 * filter function. The private ImportMethodic settles Id clashes with the user before handing
 * everything to the data-access import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using MethodicCreationLib.ViewModel;
using DataAccess.Entities;
using CommonLib;
using MethodicDescriptionLib;
using System.Windows;
using ControlLibrary.Popups;

namespace MethodicCreationLib.MethodicExchange
{
    public class MethodicImport
    {
        /// <summary>
        /// Rejects a description that lacks parts the import reads later; the analysis template's
        /// FileName is used to pick an archive entry.
        /// </summary>
        private static void CheckForFullInfo(MethodicDescription md)
        {
            if (md.MethodicGroup == null)
            {
                throw new Exception("Methodic Group not set in methodic description");
            }
            
            if (md.MethodicCmptGroup == null)
            {
                throw new Exception("Methodic Compatibility Group not set in methodic description");
            }

            if (md.MethodicCmptGroup.AnalisysTemplate == null)
            {
                throw new Exception("Analisys Template not set in methodic description");
            }
        }

        /// <summary>
        /// Returns false when the dialog is cancelled or the import fails; an exception escaping
        /// the import is wrapped in UnknownException.
        /// </summary>
        public static bool ImportMethodic()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.DefaultExt = "mca";
            ofd.Filter = "Файлы методик|*.mca";
            ofd.AddExtension = true;
            if (ofd.ShowDialog() == true)
            {
                try
                {
                    return ImportMethodic(ofd.FileName);
                }
                catch (Exception e)
                {
                    new UnknownException(e);
                }
            }
            return false;
        }

        public static bool ImportMethodic(string methodicFile, E_MethodicStatus status = E_MethodicStatus.Analysing)
        {
            try
            {
                ControlLibrary.Popups.ProgressBarDialog.Show();
                using (FileStream fileStream = new FileStream(methodicFile, FileMode.Open))
                {
                    using (ZipInputStream zipInputStream = new ZipInputStream(fileStream))
                    {
                        ZipEntry entry;
                        MethodicDescription methodicDescription = null;
                        FilterFunctionDescription filterDescription = null;
                        List<ZipEntry> readedEntries = new List<ZipEntry>();//все записи, которые прочитали, но не знаем что с ними.
                        Dictionary<ZipEntry, byte[]> readedData = new Dictionary<ZipEntry, byte[]>();//их содержимое
                        Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
                        // ZipInputStream only moves forward, and what an entry means depends on
                        // names in the description, so entries before the description are kept
                        // with their bytes. For M.mca holding T.frx, Biomaterials and M.xml, the
                        // first two are buffered and the loop stops at M.xml.
                        while ((entry = zipInputStream.GetNextEntry()) != null)
                        {
                            // The description must be named after the archive file itself, so a
                            // renamed archive yields no description and the import returns false.
                            if (entry.Name == Path.GetFileNameWithoutExtension(methodicFile) + ".xml")
                            {
                                XmlSerializer s = new XmlSerializer(typeof(MethodicDescriptionLib.MethodicDescription));
                                methodicDescription = (MethodicDescription)s.Deserialize(zipInputStream);
                                CheckForFullInfo(methodicDescription);
                                //успешно считали описание. Переводим к следующей записи и всё
                                break;
                            }
                            readedEntries.Add(entry);
                            readedData[entry] = ReadFile(zipInputStream);
                        }

                        // Without a description, the buffered entries are ignored and the method
                        // falls through to return false.
                        if (methodicDescription != null)
                        {
                            // Entries come from the buffer first and from the stream once it is
                            // used up; a spent enumerator keeps returning false, so later turns
                            // read the stream.
                            var enumerator = readedEntries.GetEnumerator();
                            if (enumerator.MoveNext())
                            {
                                entry = enumerator.Current;
                            }
                            else
                            {
                                entry = zipInputStream.GetNextEntry();
                            }
                            while (entry != null)
                            {
                                // A buffered entry is read from its saved bytes; otherwise the zip
                                // stream itself is positioned at the current entry's data.
                                Stream source = readedData.ContainsKey(entry) ? new MemoryStream(readedData[entry]) : (Stream)zipInputStream;
                                if (entry.Name == "FilterFunctions")
                                {
                                    filterDescription = ImportFilterFunctionForMethodic(entry.Name, source, methodicDescription, files);
                                }
                                else if (entry.Name == methodicDescription.MethodicCmptGroup.AnalisysTemplate.FileName)
                                {
                                    // The analysis template, calculation function and both print
                                    // templates are kept as raw bytes keyed by entry name; an
                                    // entry name met twice keeps the last copy.
                                    files[entry.Name] = ReadFile(source);
                                }
                                else if (entry.Name == methodicDescription.ResultCalculationFunction.FileName)
                                {
                                    files[entry.Name] = ReadFile(source);
                                }
                                else if (entry.Name == "Biomaterials")
                                {
                                    ImportBiomaterialsForMethodic(source, methodicDescription);
                                }
                                else if (entry.Name == methodicDescription.PrintTemplateFileName1)
                                {
                                    files[entry.Name] = ReadFile(source);
                                }
                                else if (entry.Name == methodicDescription.PrintTemplateFileName2)
                                {
                                    files[entry.Name] = ReadFile(source);
                                }

                                if (enumerator.MoveNext())
                                {
                                    entry = enumerator.Current;
                                }
                                else
                                {
                                    entry = zipInputStream.GetNextEntry();
                                }
                            }

                            // The popup is hidden before the private ImportMethodic, which may
                            // show its own dialog.
                            ControlLibrary.Popups.ProgressBarDialog.Hide();
                            return ImportMethodic(methodicDescription, filterDescription, files, status);
                        }
                    }
                    //закрываем потоки..
                }
                ControlLibrary.Popups.ProgressBarDialog.Hide();
            }
            catch (Exception e)
            {
				ControlLibrary.Popups.ProgressBarDialog.Hide();
				// Any failure, such as a part missing in CheckForFullInfo or unreadable XML, ends
				// the import with a message and false.
				MessageBox.Show("Произошла ошибка при иморте методики", "Ошибка", MessageBoxButton.OK,MessageBoxImage.Hand);
				new UnknownException(e);
            }

            
            return false;
        }

        /// <summary>
        /// Записывает методику. Если методика с таким Id уже есть, спрашивает пользователя, как её импортировать;
        /// без его подтверждения ничего не пишет.
        /// </summary>
        private static bool ImportMethodic(MethodicDescriptionLib.MethodicDescription md, FilterFunctionDescription filter,
            Dictionary<string, byte[]> files, E_MethodicStatus status)
        {
            // Only an existing methodic with the file's Id brings up the import dialog; otherwise
            // the description is written unchanged.
            if (Methodic.Exists(o => o.Id == md.Id))
            {
                vmMethodicImport dialog = new vmMethodicImport(md, filter);
                bool confirmed = false;
                // confirmed is set only by ImportConfirmed, which also closes the dialog; if Show
                // returns without it, nothing is written.
                dialog.ImportConfirmed += (s, e) =>
                {
                    confirmed = true;
                    dialog.CloseCommand.Execute(null);
                };
                PopupDialog.Show(dialog);
                if (!confirmed)
                    return false;

                long fileMethodicId = md.Id;
                // Id 0 marks a methodic to add as new; otherwise the local methodic chosen in the
                // dialog is overwritten. For example, file Id 12 imported over local methodic 30
                // becomes 30, and every configurable parameter Id is then reset.
                md.Id = dialog.IsAddMethodicAsNew ? 0 : dialog.LocalMethodic.Id;
                // Id параметров файла принадлежат методике с Id файла: под другим Id это новые записи
                if (md.Id != fileMethodicId)
                    md.ConfigurableParameters.ForEach(p => p.Id = 0);
                // Group and compatibility group take the Id chosen in the dialog, or 0 when added
                // as new; when neither applies, the file's Id is kept.
                if (dialog.IsAddMethodicGroupAsNew || dialog.MethodicGroupId.HasValue)
                    md.MethodicGroup.Id = dialog.MethodicGroupId ?? 0;
                if (dialog.IsAddMethodicCmptGroupAsNew || dialog.MethodicCompatibilityId.HasValue)
                    md.MethodicCmptGroup.Id = dialog.MethodicCompatibilityId ?? 0;
                // A filter function added as new has its Id and its parameters' Ids reset to 0,
                // the same mark used for new records above.
                if (dialog.IsAddFilterFunctionAsNew && filter != null)
                {
                    filter.Id = 0;
                    filter.Parameters.ForEach(p => p.Id = 0);
                }
            }
            DataAccess.MethodicExportImport.MethodicExportImport.ImportMethodic(md, filter, files, status);
            return true;
        }

        /// <summary>
        /// Copies whatever is left of the stream; for a ZipInputStream that is the rest of the
        /// current entry.
        /// </summary>
        private static byte[] ReadFile(Stream archive)
        {
            using (MemoryStream file = new MemoryStream())
            {
                archive.CopyTo(file);
                return file.ToArray();
            }
        }

        /// <summary>
        /// Archive biomaterials are indexed by Id, and only those listed in BiomaterialIds are
        /// added, in that list's order. An Id with no entry is skipped, and a duplicate Id in the
        /// archive makes Add throw.
        /// </summary>
        private static void ImportBiomaterialsForMethodic(Stream archive, MethodicDescription methodic)
        {
            XmlSerializer S = new XmlSerializer(typeof(List<MethodicDescriptionLib.BiomaterialDescription>));
            List<MethodicDescriptionLib.BiomaterialDescription> list = (List<MethodicDescriptionLib.BiomaterialDescription>)S.Deserialize(archive);
            Dictionary<long, MethodicDescriptionLib.BiomaterialDescription> dict = new Dictionary<long, MethodicDescriptionLib.BiomaterialDescription>();
            foreach (var bd in list)
            {
                dict.Add(bd.Id, bd);
            }
            foreach (var id in methodic.BiomaterialIds)
            {
                if (dict.ContainsKey(id))
                {
                    methodic.Biomaterials.Add(dict[id]);
                }
            }
        }

        private static FilterFunctionDescription ImportFilterFunctionForMethodic(string entryName, Stream archive, MethodicDescription methodic,
            Dictionary<string, byte[]> files)
        {
            // Without a filter function Id the entry is not read at all and null is returned.
            if (!methodic.IdFilterFunction.HasValue) return null;
            // The nested archive is first written to a fixed temp folder, emptied beforehand, and
            // then opened again as its own zip.
            string outputFolder = Path.Combine(Path.GetTempPath(), "MCTempFilterFunctionsDir");
            if (Directory.Exists(outputFolder))
                Directory.Delete(outputFolder, true);
            Directory.CreateDirectory(outputFolder);
            string outputFilePath = Path.Combine(outputFolder, entryName);

            using (FileStream streamWriter = new FileStream(outputFilePath, FileMode.Create))
            {
                byte[] DataBuffer = new byte[2048];
                int size;
                // Copies 2048-byte blocks until Read returns 0; the final Write of 0 bytes adds
                // nothing.
                do
                {
                    size = archive.Read(DataBuffer, 0, DataBuffer.Length);
                    streamWriter.Write(DataBuffer, 0, size);
                } while (size > 0);
            }

            FilterFunctionDescription found = null;
            using (var file = new FileStream(outputFilePath, FileMode.Open))
            using (ZipInputStream zipInputStream = new ZipInputStream(file))
            {
                ZipEntry entry;
                while ((entry = zipInputStream.GetNextEntry()) != null)
                {
                    // Every XML entry is parsed, but only the description whose Id equals
                    // IdFilterFunction is kept, the last one if several match. The entry named by
                    // that Id in decimal, such as 7, is stored in files.
                    if (entry.Name.EndsWith(".xml"))
                    {
                        XmlSerializer S = new XmlSerializer(typeof(FilterFunctionDescription));
                        FilterFunctionDescription ffd = (FilterFunctionDescription)S.Deserialize(zipInputStream);
                        if (ffd.Id == methodic.IdFilterFunction.Value)
                            found = ffd;
                    }
                    else if (entry.Name == methodic.IdFilterFunction.Value.ToString())
                    {
                        files[entry.Name] = ReadFile(zipInputStream);
                    }
                }
            }
            // The temp copy and folder are removed after reading; if anything throws earlier they
            // remain until a later filter import deletes the folder.
            File.Delete(outputFilePath);
            Directory.Delete(outputFolder, true);
            return found;
        }
    }
}
