/*
 * Exports a sample methodic through MethodicExport and opens the written archive to check each
 * entry: the description, the files it names, the biomaterials list and the nested filter function
 * archive; the second test checks that a missing file makes export fail without leaving a file
 * behind.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataAccess.Entities;
using MethodicCreationLib.MethodicExchange;
using MethodicDescriptionLib;
using MethodicDescriptionLib.Enums;
using Xunit;

namespace Tests
{
    [Collection("Database")]
    public class ExportTests
    {
        [Fact]
        public void ExportWritesTheDescriptionEveryFileAndTheFilterFunctionArchive()
        {
            Methodic methodic = Sample.CreateMethodic("Glucose");
            // The description entry inside is named after this file, e.g. "export-7.mca" holds
            // "export-7.xml".
            string file = Path.Combine(Path.GetTempPath(), "export-" + methodic.Id + ".mca");

            Assert.True(MethodicExport.ExportMethodic(methodic, file));

            Dictionary<string, byte[]> entries;
            using (FileStream stream = File.OpenRead(file))
                entries = Sample.Entries(stream);
            // The archive has been read fully into memory, so the file can go before the
            // assertions.
            File.Delete(file);
            MethodicDescription md = Sample.Read<MethodicDescription>(entries["export-" + methodic.Id + ".xml"]);
            Assert.Equal(methodic.Id, md.Id);
            Assert.Equal("Glucose", md.Name1);
            Assert.Equal("Glucose en", md.Name2);
            Assert.Equal("Glucose group", md.MethodicGroup.Name);
            Assert.Equal(methodic.IdMethodicGroup, md.MethodicGroup.Id);
            Assert.Equal("Glucose cmpt", md.MethodicCmptGroup.Name);
            Assert.Equal("Analyser", md.MethodicCmptGroup.AnalisysTemplate.DeviceModelName);
            Assert.Equal(methodic.IdFilterFunction, md.IdFilterFunction);
            // Names and designations come from the rows Sample.CreateMethodic saved.
            Assert.Equal(new[] { "Калибратор" }, md.ConfigurableParameters.Select(p => p.Name1));
            Assert.Equal(new[] { "R1D" }, md.Reagents.Select(r => r.Designation));

            // Sample saved the template under a "templates" folder; the exported name keeps only
            // "Glucose.tpl".
            Assert.Equal("Glucose.tpl", md.MethodicCmptGroup.AnalisysTemplate.FileName);
            Assert.Equal(Sample.Bytes("template Glucose"), entries["Glucose.tpl"]);
            Assert.Equal("Glucose.rcf", md.ResultCalculationFunction.FileName);
            Assert.Equal(Sample.Bytes("rcf Glucose"), entries["Glucose.rcf"]);
            Assert.Equal("Glucose.prn", md.PrintTemplateFileName1);
            Assert.Equal(Sample.Bytes("print Glucose"), entries["Glucose.prn"]);

            // Biomaterials is a separate entry holding a list; the description carries only the
            // ids of its own two.
            List<BiomaterialDescription> biomaterials = Sample.Read<List<BiomaterialDescription>>(entries["Biomaterials"]);
            Assert.Equal(2, md.BiomaterialIds.Count);
            // SystemType 1, as saved by Sample, reads back as Control.
            foreach (long id in md.BiomaterialIds)
                Assert.Equal(E_BiomaterialSystemType.Control, biomaterials.Single(b => b.Id == id).SystemType);
            Assert.Equal(new[] { "GlucoseS", "GlucoseU" }, biomaterials.Where(b => md.BiomaterialIds.Contains(b.Id)).Select(b => b.Name1).OrderBy(n => n));

            // FilterFunctions is itself a zip archive: the description sits under the function's
            // id plus ".xml", its file under the bare id.
            Dictionary<string, byte[]> filterEntries = Sample.Entries(new MemoryStream(entries["FilterFunctions"]));
            FilterFunctionDescription filter = Sample.Read<FilterFunctionDescription>(filterEntries[md.IdFilterFunction + ".xml"]);
            Assert.Equal("Glucose filter", filter.Name);
            Assert.Equal("F.Class", filter.ClassPath);
            Assert.Equal(new[] { "H", "L" }, filter.Parameters.Select(p => p.Designation).OrderBy(d => d));
            Assert.Equal(Sample.Bytes("filter Glucose"), filterEntries[md.IdFilterFunction.ToString()]);
        }

        [Fact]
        public void ExportFailsAndLeavesNoFileWhenAFileItNamesIsMissing()
        {
            Methodic methodic = Sample.CreateMethodic("Urea");
            long idResource = methodic.ResultCalculationFunctions.Single().IdResource.Value;
            // Removing the result calculation function's resource leaves the methodic naming a
            // file that no longer exists.
            Resource.Delete(o => o.Id == idResource);
            string file = Path.Combine(Path.GetTempPath(), "broken-" + methodic.Id + ".mca");

            Assert.False(MethodicExport.ExportMethodic(methodic, file));
            Assert.False(File.Exists(file));
        }
    }
}
