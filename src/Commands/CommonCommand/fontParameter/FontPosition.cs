/*
 * String constants, each a single letter followed by a colon, matching the field name.
 */
namespace XT3000PrinterLibrary.Commands.CommonCommand.fontParameter
{
    public class FontPosition
    {
        public const string R = "R:";
        public const string E = "E:";
        public const string B = "B:";
        public const string A = "A:";
        public const string F = "F:";
    }
}
