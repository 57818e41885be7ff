namespace XT3000PrinterLibrary.Printers.Responses
{
    /// <summary>
    /// Kind of material information asked for by the PI command.
    /// </summary>
    public enum MaterialInfoEnum
    {
        Invalid
    }
}
