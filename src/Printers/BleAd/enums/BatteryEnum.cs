namespace XT3000PrinterLibrary.Printers.BleAd.enums
{
    /// <summary>
    /// Battery in use, as advertised.
    /// </summary>
    public enum BatteryEnum
    {
        DryBattery,
        LiBattery,
        NoBattery
    }
}
