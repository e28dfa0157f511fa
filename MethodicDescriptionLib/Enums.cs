namespace MethodicDescriptionLib.Enums
{
    /// <summary>
    /// Системный тип биоматериала: обычная проба, контрольный материал, калибратор.
    /// </summary>
    public enum E_BiomaterialSystemType
    {
        Sample = 0,
        Control = 1,
        Calibrator = 2
    }

    /// <summary>
    /// Системные значения, которые кодируются в штрих-кодах серии.
    /// </summary>
    public enum BarcodeValueSystemType
    {
        ReagentSerie,
        LASystemVersionNumber
    }
}
