namespace XT3000PrinterLibrary.Printers.Responses
{
    /// <summary>
    /// Single-code material status of the older DS scheme.
    /// </summary>
    public enum MaterialStatusEnum
    {
        NormalMaterial,
        InvalidMaterial,
        NoMaterial,
        ScissorsError,
        CabinOpen,
        CancelPrint,
        ValidationError
    }
}
