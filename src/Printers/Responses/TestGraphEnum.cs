namespace XT3000PrinterLibrary.Printers.Responses
{
    /// <summary>
    /// Test patterns the PD command prints.
    /// </summary>
    public enum TestGraphEnum
    {
        ThreeSegment,
        Grid,
        Ruler,
        Logo
    }
}
