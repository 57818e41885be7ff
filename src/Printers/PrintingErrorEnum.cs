namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// Error codes carried by PrintingErrorEventArgs.
    /// </summary>
    public enum PrintingErrorEnum
    {
        PrintCanceled,
        CabinOpen,
        InvalidMaterial,
        NoMaterial,
        ScissorsError,
        CommandTimeoutError
    }
}
