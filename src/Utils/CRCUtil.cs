/*
 * Computes a 16-bit CRC over a byte array and formats bytes as comma-separated hex text.
 */
using System;
using System.Linq;
using System.Text;

namespace XT3000PrinterLibrary.Utils
{
    public class CRCUtil
    {
      /// <summary>
      /// Bits are taken least significant first, starting from zero with no final XOR. The 16-bit
      /// result comes back as two bytes, high then low, so empty input gives {0x00, 0x00} and null
      /// input throws.
      /// </summary>
      public static byte[] CRC16_CCITT(byte[] bytes)
        {
            int CRC = 0x0000;
            int polynomial = 0x8408; // reverse 0x1021

            for (int i = 0; i < bytes.Length; i++)
            {
                CRC ^= bytes[i] & 0xff;
                for (int j = 0; j < 8; j++)
                {
                    if ((CRC & 0x0001) != 0)
                    {
                        CRC >>= 1;
                        CRC ^= polynomial;
                    }
                    else
                    {
                        CRC >>= 1;
                    }
                }
            }
            return new Byte[]{ (byte)((CRC >> 8) & 0xFF), (byte)(CRC & 0xFF) };
        }

        /// <summary>
        /// Null or empty input returns null, not an empty string. Otherwise each byte becomes two
        /// lowercase hex digits plus a comma, so {0x0A, 0xFF} gives "0a,ff," with a trailing comma.
        /// </summary>
        public static string BytesToHexString(byte[] bytes)
        {
            StringBuilder stringBuilder = new StringBuilder("");
            if (bytes == null || bytes.Length <= 0)
            {
                return null;

            }
            for (int i = 0; i < bytes.Length; i++)
            {
                int v = bytes[i] & 0xff;
                string hv = v.ToString("x2");
                if (hv.Length < 2)
                {
                    stringBuilder.Append(0);
                }
                stringBuilder.Append(hv);
                stringBuilder.Append(",");
            }

            return stringBuilder.ToString();
        }

    }

}
