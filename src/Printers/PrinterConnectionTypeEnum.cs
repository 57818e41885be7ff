namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// How a printer is reached.
    /// </summary>
    public enum PrinterConnectionTypeEnum
    {
        usb,
        Ble
    }
}
