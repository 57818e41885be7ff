using System.Collections.Generic;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Commands.Compress
{
    /// <summary>
    /// 一列中具有一系列相等值的分段
    /// </summary>
    public class Segment
    {
        public int Start { get; set; }
        public int End { get; set; }
        public int Value { get; set; }

        public Segment(int value, int start, int end)
        {
            Start = start;
            End = end;
            Value = value;
        }

        /// <summary>
        /// Runs of 127 or less take one byte: the run length, with the high bit set for ones.
        /// A longer run takes one 0x7F (zeros) or 0xFF (ones) byte per 127 dots, then the rest as
        /// one run byte. For example, 200 zeros gives 0x7F,0x49, 200 ones 0xFF,0xC9, and 384
        /// zeros 0x7F,0x7F,0x7F,0x03.
        /// </summary>
        public byte[] Compress()
        {
            // Only 0/1 pixel values can be encoded.
            if (Value != 0 && Value != 1)
            {
                throw new LanrotorException(LanrotorException.COMPRESS_DATA_SOURCE_FORMAT_ERROR);
            }
            int length = End - Start;
            List<byte> result = new List<byte>();
            while (length > 127)
            {
                result.Add(Value == 0 ? (byte)0x7f : (byte)0xff);
                length -= 127;
            }
            if (Value == 0)
            {
                result.Add((byte)length);
            }
            else
            {
                result.Add((byte)(0x80 + length));
            }
            return result.ToArray();
        }
    }
}
