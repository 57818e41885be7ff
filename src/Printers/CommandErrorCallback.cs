/*
 * Delegate for a command error that receives the sender and an untyped result object.
 */
namespace XT3000PrinterLibrary.Printers
{
    public delegate void CommandErrorCallback(object sender, object result);
}
