/*
 * Builds a complete methodic in the test database, saving each row before the next one uses its
 * Id, and reads methodic archives back: entries by name, XML bodies by type, and an export's
 * description, filter function and files together.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using DataAccess.Entities;
using ICSharpCode.SharpZipLib.Zip;
using MethodicDescriptionLib;

namespace Tests
{
    /// <summary>
    /// Rows of a whole methodic in the test database, and the entries of a methodic file.
    /// </summary>
    public static class Sample
    {
        /// <summary>
        /// UTF-8, the encoding the tests also use to compare file contents.
        /// </summary>
        public static byte[] Bytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Saves a Resource row holding the text as UTF-8 bytes; Save sets the Id that callers link
        /// to.
        /// </summary>
        public static Resource File(string name, string content)
        {
            Resource resource = new Resource { Name = name, Data = Bytes(content) };
            resource.Save();
            return resource;
        }

        /// <summary>
        /// Values built from the name, such as "&lt;name&gt; group" or "print &lt;name&gt;", let
        /// tests find and compare one methodic's rows among those other tests saved.
        /// </summary>
        public static Methodic CreateMethodic(string name)
        {
            MethodicGroup group = new MethodicGroup { Name = name + " group" };
            group.Save();
            // The template file is named under a "templates" folder, which export and import drop
            // from the name.
            AnalisysTemplate template = new AnalisysTemplate { DeviceModelName = "Analyser", IdResource = File(Path.Combine("templates", name + ".tpl"), "template " + name).Id };
            template.Save();
            MethodicCmptGroup cmptGroup = new MethodicCmptGroup { Name = name + " cmpt", IdAnalisysTemplate = template.Id };
            cmptGroup.Save();
            FilterFunction filter = new FilterFunction { Name = name + " filter", Description = "d", ClassPath = "F.Class", DeviceModelName = "Analyser", ExePath = "f.exe", IdResource = File(name + ".ff", "filter " + name).Id };
            filter.Save();
            // Two parameters, L and H, which the tests compare sorted.
            new FilterFunctionParameter { IdFilterFunction = filter.Id, Name = "Low", Designation = "L" }.Save();
            new FilterFunctionParameter { IdFilterFunction = filter.Id, Name = "High", Designation = "H" }.Save();

            Methodic methodic = new Methodic
            {
                Name1 = name, Name2 = name + " en", Status = (int)E_MethodicStatus.Analysing,
                IdMethodicGroup = group.Id, IdMethodicCmptGroup = cmptGroup.Id,
                IdResource = File(name + ".prn", "print " + name).Id, IdFilterFunction = filter.Id
            };
            methodic.Save();
            // The rcf row needs methodic.Id, so it is saved after the methodic.
            new ResultCalculationFunction { IdMethodic = methodic.Id, IdResource = File(name + ".rcf", "rcf " + name).Id }.Save();
            foreach (string designation in new[] { "S", "U" })
            {
                // SystemType 1 is what export reports as Control.
                Biomaterial biomaterial = new Biomaterial { Name1 = name + designation, Name2 = designation, Designation = designation, SystemType = 1 };
                biomaterial.Save();
                new MethodicBiomaterial { IdMethodic = methodic.Id, IdBiomaterial = biomaterial.Id }.Save();
            }
            // The only configurable parameter, flagged as a serie value; DataRulesTests attaches
            // serie values to it.
            new ConfigurableParameter { IdMethodic = methodic.Id, Name1 = "Калибратор", Name2 = "Calibrator", IsSerieValue = 1 }.Save();
            new Reagent { IdMethodic = methodic.Id, Name1 = "R1", Designation = "R1D" }.Save();
            return methodic;
        }

        /// <summary>
        /// Every entry of a zip archive by name.
        /// </summary>
        public static Dictionary<string, byte[]> Entries(Stream archive)
        {
            // An entry name seen twice keeps the last entry's bytes.
            Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
            using (ZipInputStream zip = new ZipInputStream(archive))
            {
                ZipEntry entry;
                while ((entry = zip.GetNextEntry()) != null)
                {
                    MemoryStream content = new MemoryStream();
                    // CopyTo reads the current entry to its end; GetNextEntry then moves to the
                    // next one.
                    zip.CopyTo(content);
                    entries[entry.Name] = content.ToArray();
                }
            }
            return entries;
        }

        public static T Read<T>(byte[] xml)
        {
            // Throws if the bytes are not XML for T.
            return (T)new XmlSerializer(typeof(T)).Deserialize(new MemoryStream(xml));
        }

        /// <summary>
        /// Exports the methodic through MethodicExport and reads the file back: its description (with its biomaterials),
        /// its filter function and the files it carries, by entry name.
        /// </summary>
        public static MethodicDescription ExportAndRead(Methodic methodic, out FilterFunctionDescription filter, out Dictionary<string, byte[]> files)
        {
            // The file is named by the methodic's id, so the description entry is "<id>.xml".
            string file = Path.Combine(Path.GetTempPath(), methodic.Id + ".mca");
            // A false result becomes an exception, so callers need not check it.
            if (!MethodicCreationLib.MethodicExchange.MethodicExport.ExportMethodic(methodic, file))
                throw new IOException("export failed");
            using (FileStream stream = System.IO.File.OpenRead(file))
                files = Entries(stream);
            System.IO.File.Delete(file);
            MethodicDescription md = Read<MethodicDescription>(files[methodic.Id + ".xml"]);
            // Biomaterials is one list for the whole archive; only those whose ids the description
            // lists are added to it.
            md.Biomaterials.AddRange(Read<List<BiomaterialDescription>>(files["Biomaterials"]).Where(b => md.BiomaterialIds.Contains(b.Id)));
            // The FilterFunctions entry is itself an archive, opened from its bytes.
            Dictionary<string, byte[]> filterEntries = Entries(new MemoryStream(files["FilterFunctions"]));
            filter = Read<FilterFunctionDescription>(filterEntries[md.IdFilterFunction + ".xml"]);
            // The filter function's file is added under its bare id, so files carries it with the
            // rest.
            files[md.IdFilterFunction.ToString()] = filterEntries[md.IdFilterFunction.ToString()];
            return md;
        }
    }
}
