/*
 * Three printer modes, App, Boot and Invalid, numbered 0 to 2 by default.
 */
namespace XT3000PrinterLibrary.Firmware
{
    public enum PrinterMode
    {
        App,
        Boot,
        Invalid
    }
}
