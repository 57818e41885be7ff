/*
 * Adds nothing to GeneralCommand; its data is built from the name in the same way.
 */
namespace XT3000PrinterLibrary.Commands
{
    public class ManualXTCommand : GeneralCommand
    {
        public ManualXTCommand(string name) : base(name)
        {
        }
    }
}
