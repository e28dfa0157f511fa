/*
 * Exports a sample methodic, removes it, and imports the description back through
 * MethodicExportImport.ImportMethodic, checking which rows return under their old ids and which
 * existing rows an import reuses instead of duplicating.
 */
using System.Collections.Generic;
using System.Linq;
using DataAccess.Entities;
using DataAccess.Managers;
using MethodicDescriptionLib;
using Xunit;
using Writer = DataAccess.MethodicExportImport.MethodicExportImport;

namespace Tests
{
    [Collection("Database")]
    public class ImportTests
    {
        [Fact]
        public void ARemovedMethodicIsWrittenBackWithItsIdsFilesAndLinks()
        {
            Methodic original = Sample.CreateMethodic("RoundTrip");
            long id = original.Id;
            long idGroup = original.IdMethodicGroup;
            MethodicCmptGroup cmptGroup = original.MethodicCmptGroup;
            FilterFunction filterFunction = original.FilterFunction;
            // Ids are taken before removal, to compare with what the import writes back.
            long[] parameterIds = original.ConfigurableParameters.Select(p => p.Id).ToArray();
            long[] biomaterialIds = MethodicBiomaterial.Find(o => o.IdMethodic == id).Select(o => o.IdBiomaterial).OrderBy(b => b).ToArray();
            FilterFunctionDescription filter;
            Dictionary<string, byte[]> files;
            // Export must come before removal, since it reads the rows about to be deleted.
            MethodicDescription md = Sample.ExportAndRead(original, out filter, out files);
            // Besides the methodic, its group, component group, template and filter function go
            // too, so the import has to write them back; rows referring to others are removed
            // before those they refer to.
            MethodicManager.Remove(original);
            MethodicGroup.Delete(o => o.Id == idGroup);
            MethodicCmptGroup.Delete(o => o.Id == cmptGroup.Id);
            AnalisysTemplate.Delete(o => o.Id == cmptGroup.IdAnalisysTemplate);
            FilterFunctionParameter.Delete(o => o.IdFilterFunction == filterFunction.Id);
            FilterFunction.Delete(o => o.Id == filterFunction.Id);

            // md still holds the old ids, and the assertions expect each row back under them.
            Writer.ImportMethodic(md, filter, files, E_MethodicStatus.Analysing);

            Methodic imported = Methodic.SingleOrDefault(o => o.Id == id);
            Assert.Equal("RoundTrip", imported.Name1);
            Assert.Equal("RoundTrip en", imported.Name2);
            Assert.Equal((int)E_MethodicStatus.Analysing, imported.Status);
            Assert.Equal(idGroup, imported.IdMethodicGroup);
            Assert.Equal("RoundTrip group", imported.MethodicGroup.Name);
            Assert.Equal(cmptGroup.Id, imported.IdMethodicCmptGroup);
            Assert.Equal(cmptGroup.IdAnalisysTemplate, imported.MethodicCmptGroup.AnalisysTemplate.Id);
            Assert.Equal(Sample.Bytes("template RoundTrip"), imported.MethodicCmptGroup.AnalisysTemplate.Resource.Data);
            // The resource name is the exported one, without the "templates" folder Sample saved
            // it under.
            Assert.Equal("RoundTrip.tpl", imported.MethodicCmptGroup.AnalisysTemplate.Resource.Name);
            Assert.Equal(Sample.Bytes("rcf RoundTrip"), imported.ResultCalculationFunctions.Single().Resource.Data);
            Assert.Equal(Sample.Bytes("print RoundTrip"), imported.Resource.Data);
            Assert.Equal(filterFunction.Id, imported.IdFilterFunction);
            Assert.Equal("RoundTrip filter", imported.FilterFunction.Name);
            Assert.Equal(Sample.Bytes("filter RoundTrip"), imported.FilterFunction.Resource.Data);
            Assert.Equal(new[] { "H", "L" }, imported.FilterFunction.FilterFunctionParameters.Select(p => p.Designation).OrderBy(d => d));
            // Biomaterials themselves were never deleted; only the links are restored, to the same
            // ids.
            Assert.Equal(biomaterialIds, MethodicBiomaterial.Find(o => o.IdMethodic == id).Select(o => o.IdBiomaterial).OrderBy(b => b));
            Assert.Equal(parameterIds, imported.ConfigurableParameters.Select(p => p.Id));
            // IsSerieValue 1, as set by Sample, survives the round trip.
            Assert.Equal(1, imported.ConfigurableParameters.Single().IsSerieValue);
            Assert.Equal(new[] { "R1" }, imported.Reagents.Select(r => r.Name1));
        }

        [Fact]
        public void AMethodicAddedAsNewReusesTheExistingGroupsByIdWithoutDuplicatingThem()
        {
            Methodic existing = Sample.CreateMethodic("Existing");
            FilterFunctionDescription filter;
            Dictionary<string, byte[]> files;
            MethodicDescription md = Sample.ExportAndRead(existing, out filter, out files);
            // Zeroing the methodic and parameter ids makes the import add them as new rows.
            md.Id = 0;
            md.ConfigurableParameters.ForEach(p => p.Id = 0);
            // The group's name in the file is ignored: the group is matched by id, as the
            // assertions on names show.
            md.MethodicGroup.Name = "Renamed in the file";

            Methodic added = Writer.ImportMethodic(md, filter, files, E_MethodicStatus.Analysing);

            Assert.NotEqual(existing.Id, added.Id);
            Assert.Equal(existing.IdMethodicGroup, added.IdMethodicGroup);
            Assert.Equal(existing.IdMethodicCmptGroup, added.IdMethodicCmptGroup);
            // Exactly one group and one filter function with these names means neither was copied.
            Assert.Single(MethodicGroup.Find(o => o.Name == "Existing group"));
            Assert.Empty(MethodicGroup.Find(o => o.Name == "Renamed in the file"));
            Assert.Single(FilterFunction.Find(o => o.Name == "Existing filter"));
            // The added methodic gets its own parameter, and the existing methodic still has only
            // its one.
            Assert.NotEqual(existing.ConfigurableParameters.Single().Id, added.ConfigurableParameters.Single().Id);
            Assert.Single(existing.ConfigurableParameters);
        }
    }
}
