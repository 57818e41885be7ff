/*
 * Single-byte cache-size codes, each the ASCII code of one digit from '1' to '9', so
 * CACHE_3000_BYTE is 0x33. The class has default internal access, so only this assembly can use
 * it.
 */
namespace XT3000PrinterLibrary.Utils.Constants
{
    class CacheConstant
    {
        public const byte CACHE_1000_BYTE = (byte)'1';
        public const byte CACHE_2000_BYTE = (byte)'2';
        public const byte CACHE_3000_BYTE = (byte)'3';
        public const byte CACHE_4000_BYTE = (byte)'4';
        public const byte CACHE_5000_BYTE = (byte)'5';
        public const byte CACHE_6000_BYTE = (byte)'6';
        public const byte CACHE_7000_BYTE = (byte)'7';
        public const byte CACHE_8000_BYTE = (byte)'8';
        public const byte CACHE_9000_BYTE = (byte)'9';
    }
}
