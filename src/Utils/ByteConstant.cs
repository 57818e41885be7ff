/*
 * Each constant is its character cast to byte, so Num1 is 49 and UpperA is 65; '0' has no constant
 * here.
 */
namespace XT3000PrinterLibrary.Utils
{
    /// <summary>
    /// ASCII bytes compared against reply bytes.
    /// </summary>
    public class ByteConstant
    {
        public const byte UpperA = (byte)'A';
        public const byte Num1 = (byte)'1';
        public const byte Num2 = (byte)'2';
        public const byte Num3 = (byte)'3';
        public const byte Num4 = (byte)'4';
        public const byte Num5 = (byte)'5';
        public const byte Num6 = (byte)'6';
        public const byte Num7 = (byte)'7';
        public const byte Num8 = (byte)'8';
        public const byte Num9 = (byte)'9';
    }
}
