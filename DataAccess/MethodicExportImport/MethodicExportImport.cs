using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataAccess.Entities;
using MethodicDescriptionLib;

namespace DataAccess.MethodicExportImport
{
    public static class MethodicExportImport
    {
        /// <summary>
        /// Описание методики для файла методики; имена файлов те же, под которыми MethodicExport кладёт их в архив.
        /// </summary>
        public static MethodicDescription LoadMethodic(Methodic m)
        {
            MethodicGroup group = m.MethodicGroup;
            MethodicCmptGroup cmptGroup = m.MethodicCmptGroup;
            AnalisysTemplate template = cmptGroup.AnalisysTemplate;
            ResultCalculationFunction rcf = m.ResultCalculationFunctions.FirstOrDefault();
            long id = m.Id;

            MethodicDescription description = new MethodicDescription
            {
                Id = m.Id,
                Name1 = m.Name1,
                Name2 = m.Name2,
                IdFilterFunction = m.IdFilterFunction,
                MethodicGroup = new MethodicGroupDescription { Id = group.Id, Name = group.Name },
                MethodicCmptGroup = new MethodicCmptGroupDescription
                {
                    Id = cmptGroup.Id,
                    Name = cmptGroup.Name,
                    AnalisysTemplate = template == null ? null : new AnalisysTemplateDescription
                    {
                        Id = template.Id,
                        DeviceModelName = template.DeviceModelName,
                        FileName = template.IdResource == null ? null : Path.GetFileName(template.Resource.Name)
                    }
                },
                PrintTemplateFileName1 = m.IdResource == null ? null : m.Resource.Name
            };
            if (rcf != null && rcf.IdResource != null)
                description.ResultCalculationFunction.FileName = rcf.Resource.Name;
            description.BiomaterialIds.AddRange(MethodicBiomaterial.Find(o => o.IdMethodic == id).Select(o => o.IdBiomaterial));
            description.ConfigurableParameters.AddRange(m.ConfigurableParameters.Select(o => new ConfigurableParameterDescription
            {
                Id = o.Id, Name1 = o.Name1, Name2 = o.Name2, IsSerieValue = o.IsSerieValue
            }));
            description.Reagents.AddRange(m.Reagents.Select(o => new ReagentDescription { Name1 = o.Name1, Designation = o.Designation }));
            return description;
        }

        /// <summary>
        /// Записывает методику из её описания и файлов архива (по имени файла) с её Id: группу, группу совместимости
        /// с шаблоном анализа, функцию расчёта результата, функцию фильтрации с параметрами, биоматериалы,
        /// настраиваемые параметры и реагенты. Группы, шаблон, функция фильтрации и биоматериалы, которые уже есть
        /// с тем же Id, берутся как есть; Id = 0 - новая запись.
        /// </summary>
        public static Methodic ImportMethodic(MethodicDescription md, FilterFunctionDescription filter,
            IDictionary<string, byte[]> files, E_MethodicStatus status)
        {
            MethodicGroup group = Reuse<MethodicGroup>(md.MethodicGroup.Id, o => o.Name = md.MethodicGroup.Name);
            AnalisysTemplateDescription td = md.MethodicCmptGroup.AnalisysTemplate;
            MethodicCmptGroup cmptGroup = Reuse<MethodicCmptGroup>(md.MethodicCmptGroup.Id, o =>
            {
                o.Name = md.MethodicCmptGroup.Name;
                o.IdAnalisysTemplate = Reuse<AnalisysTemplate>(td.Id, t =>
                {
                    t.DeviceModelName = td.DeviceModelName;
                    t.IdResource = StoreFile(files, td.FileName);
                }).Id;
            });
            FilterFunction filterFunction = null;
            if (filter != null)
            {
                filterFunction = Reuse<FilterFunction>(filter.Id, o =>
                {
                    o.Name = filter.Name;
                    o.Description = filter.Description;
                    o.ClassPath = filter.ClassPath;
                    o.DeviceModelName = filter.DeviceModelName;
                    o.ExePath = filter.ExePath;
                    o.IdResource = StoreFile(files, md.IdFilterFunction.ToString());
                });
                foreach (FilterFunctionParameterDescription p in filter.Parameters)
                    Reuse<FilterFunctionParameter>(p.Id, o =>
                    {
                        o.IdFilterFunction = filterFunction.Id;
                        o.Name = p.Name;
                        o.Designation = p.Designation;
                    });
            }

            Methodic m = Reuse<Methodic>(md.Id, o =>
            {
                o.Name1 = md.Name1;
                o.Name2 = md.Name2;
                o.IdMethodicGroup = group.Id;
                o.IdMethodicCmptGroup = cmptGroup.Id;
                o.IdResource = StoreFile(files, md.PrintTemplateFileName1);
                o.IdFilterFunction = filterFunction == null ? (long?)null : filterFunction.Id;
                o.Status = (int)status;
                o.LastStatusChangeDate = DateTime.Now;
            }, false);
            long id = m.Id;

            ResultCalculationFunction.Delete(o => o.IdMethodic == id);
            new ResultCalculationFunction { IdMethodic = id, IdResource = StoreFile(files, md.ResultCalculationFunction.FileName) }.Save();
            MethodicBiomaterial.Delete(o => o.IdMethodic == id);
            foreach (BiomaterialDescription b in md.Biomaterials)
            {
                Biomaterial biomaterial = Reuse<Biomaterial>(b.Id, o =>
                {
                    o.Name1 = b.Name1;
                    o.Name2 = b.Name2;
                    o.Designation = b.Designation;
                    o.SystemType = (int)b.SystemType;
                });
                new MethodicBiomaterial { IdMethodic = id, IdBiomaterial = biomaterial.Id }.Save();
            }
            foreach (ConfigurableParameterDescription p in md.ConfigurableParameters)
                Reuse<ConfigurableParameter>(p.Id, o =>
                {
                    o.IdMethodic = id;
                    o.Name1 = p.Name1;
                    o.Name2 = p.Name2;
                    o.IsSerieValue = p.IsSerieValue;
                }, false);
            Reagent.Delete(o => o.IdMethodic == id);
            foreach (ReagentDescription r in md.Reagents)
                new Reagent { IdMethodic = id, Name1 = r.Name1, Designation = r.Designation }.Save();
            return m;
        }

        /// <summary>
        /// Запись с этим Id, если она есть (fill правит её, только если keepExisting = false); иначе новая, заполненная fill.
        /// </summary>
        private static T Reuse<T>(long id, Action<T> fill, bool keepExisting = true) where T : Record<T>, new()
        {
            T row = id == 0 ? null : Record<T>.SingleOrDefault(o => o.Id == id);
            if (row != null && keepExisting)
                return row;
            if (row == null)
            {
                row = new T { Id = id };
                row.SetIsNew(true);
            }
            fill(row);
            row.Save();
            return row;
        }

        private static long? StoreFile(IDictionary<string, byte[]> files, string name)
        {
            if (name == null || !files.ContainsKey(name))
                return null;
            Resource resource = new Resource { Name = name, Data = files[name] };
            resource.Save();
            return resource.Id;
        }
    }
}
