/*
 * Declares CommandDN as an empty internal class with no members.
 */
namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    class CommandDN
    {
    }
}
