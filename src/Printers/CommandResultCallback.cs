/*
 * Delegate for a command result that receives the sender and an untyped result object.
 */
namespace XT3000PrinterLibrary.Printers
{
    public delegate void CommandResultCallback(object sender, object result);
}
