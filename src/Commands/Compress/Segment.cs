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
        /// Longer runs take two bytes: 0x7F or 0xFF, then the remainder. For example, 200 zeros
        /// gives 0x7F,0x49.
        /// </summary>
        public byte[] Compress()
        {
            // Only 0/1 pixel values can be encoded.
            if (Value != 0 && Value != 1)
            {
                throw new LanrotorException("Data error, not permit values except 0 and 1");
            }
            int length = End - Start;
            if (length > 127)
            {
                byte[] result = new byte[2];
                if (Value == 0)
                {
                    result[0] = 0x7f;
                    result[1] = (byte)(length - 127);
                }
                else
                {
                    result[0] = 0xff;
                    // The second byte carries the high bit for ones. For example, 200 ones gives
                    // 0xFF,0xC9.
                    result[1] = (byte)(length - 127 + 128);
                }
                return result;
            }
            else
            {
                byte[] result = new byte[1];
                if (Value == 0)
                {
                    result[0] = (byte)length;
                }
                else
                {
                    result[0] = (byte)(0x80 + length);
                }
                return result;
            }
        }
    }
}
