/*
 * Delegate for a low-level USB write of a byte array that returns an int.
 */
namespace XT3000PrinterLibrary.Discovery
{
    internal delegate int WriteUSBDelLowLevel(byte[] bytes);

}
