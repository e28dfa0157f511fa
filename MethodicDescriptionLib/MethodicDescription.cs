/*
 * Plain data classes describing a methodic and the records it refers to: its groups, analysis
 * template, result-calculation file, biomaterials, configurable parameters, reagents, filter
 * functions and channel settings. They have no behaviour, only settable properties, so whatever
 * writes or reads a methodic fills and reads them directly. The only two constructors create their
 * lists up front, so a new MethodicDescription or FilterFunctionDescription starts with empty
 * collections rather than null ones.
 */
using System.Collections.Generic;
using MethodicDescriptionLib.Enums;

namespace MethodicDescriptionLib
{
    /// <summary>
    /// Описание методики, которое пишется в файл методики (.mca) и читается из него.
    /// </summary>
    public class MethodicDescription
    {
        public MethodicDescription()
        {
            // ResultCalculationFunction and all four lists start non-null, while MethodicGroup and
            // MethodicCmptGroup stay null until they are assigned.
            ResultCalculationFunction = new ResultCalculationFunctionDescription();
            BiomaterialIds = new List<long>();
            Biomaterials = new List<BiomaterialDescription>();
            ConfigurableParameters = new List<ConfigurableParameterDescription>();
            Reagents = new List<ReagentDescription>();
        }

        public long Id { get; set; }
        /// <summary>
        /// Name1 and Name2 are independent strings; nothing in this class keeps them in step with
        /// each other.
        /// </summary>
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public MethodicGroupDescription MethodicGroup { get; set; }
        public MethodicCmptGroupDescription MethodicCmptGroup { get; set; }
        public ResultCalculationFunctionDescription ResultCalculationFunction { get; set; }
        public string PrintTemplateFileName1 { get; set; }
        public string PrintTemplateFileName2 { get; set; }
        /// <summary>
        /// BiomaterialIds and Biomaterials are separate lists; this class does not keep the ids and
        /// the descriptions matched to each other.
        /// </summary>
        public List<long> BiomaterialIds { get; set; }
        public List<BiomaterialDescription> Biomaterials { get; set; }
        /// <summary>
        /// Nullable, and null until assigned; only the id is stored here, not a
        /// FilterFunctionDescription object.
        /// </summary>
        public long? IdFilterFunction { get; set; }
        public List<ConfigurableParameterDescription> ConfigurableParameters { get; set; }
        public List<ReagentDescription> Reagents { get; set; }
    }

    public class MethodicGroupDescription
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    public class MethodicCmptGroupDescription
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public AnalisysTemplateDescription AnalisysTemplate { get; set; }
    }

    public class AnalisysTemplateDescription
    {
        public long Id { get; set; }
        public string FileName { get; set; }
        public string DeviceModelName { get; set; }
    }

    public class ResultCalculationFunctionDescription
    {
        public string FileName { get; set; }
    }

    public class ConfigurableParameterDescription
    {
        public long Id { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        /// <summary>
        /// Declared as an int rather than a bool, so the type itself does not restrict it to 0 and
        /// 1.
        /// </summary>
        public int IsSerieValue { get; set; }
    }

    public class ReagentDescription
    {
        public string Name1 { get; set; }
        public string Designation { get; set; }
    }

    public class BiomaterialDescription
    {
        public long Id { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Designation { get; set; }
        /// <summary>
        /// Stored as the enum, whose numeric values are fixed explicitly: Sample 0, Control 1,
        /// Calibrator 2.
        /// </summary>
        public E_BiomaterialSystemType SystemType { get; set; }
    }

    public class FilterFunctionDescription
    {
        public FilterFunctionDescription()
        {
            // Like MethodicDescription, this starts with an empty parameter list instead of null.
            Parameters = new List<FilterFunctionParameterDescription>();
        }

        public long Id { get; set; }
        public string ClassPath { get; set; }
        public string DeviceModelName { get; set; }
        public string ExePath { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<FilterFunctionParameterDescription> Parameters { get; set; }
    }

    public class FilterFunctionParameterDescription
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Designation { get; set; }
    }

    /// <summary>
    /// Настройки канала прибора: обозначение канала и строка настроек расчёта.
    /// </summary>
    public class ChannelSettingsDescription
    {
        public string ChannelName { get; set; }
        /// <summary>
        /// Kept as one string; this class does not parse or check its contents.
        /// </summary>
        public string CalculationSettings { get; set; }
    }
}
