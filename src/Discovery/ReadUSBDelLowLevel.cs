/*
 * Delegate for a low-level USB read that fills an array passed by reference and returns an int.
 */
namespace XT3000PrinterLibrary.Discovery
{
    internal delegate int ReadUSBDelLowLevel(ref byte[] bytes);

}
