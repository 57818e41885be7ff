namespace XT3000PrinterLibrary.Printers.Responses
{
    /// <summary>
    /// Material (label) type reported by the DT reply. Invalid comes first, so it is the default.
    /// </summary>
    public enum MaterialTypeEnum
    {
        Invalid,
        Consecutive,
        Wrap,
        PreCut,
        FType,
        GeneralDieCutting
    }
}
