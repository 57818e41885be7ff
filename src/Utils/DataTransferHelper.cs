/*
 * Byte, bit, time and bitmap helpers shared by the command and label code, plus a process-wide
 * flag in Variables. Number helpers turn ints into fixed four-digit ASCII or two-byte forms and
 * back, and array helpers merge and slice byte arrays. Bitmap helpers count blank columns and
 * merge, mirror and pad AbstractBitmap objects. Command helpers total the printed length over a
 * command queue and pair a response name with its request.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing.Imaging;
using System.Text;
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.Commands.ParameterData;
using XT3000PrinterLibrary.Lables;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Utils
{
    /// <summary>
    /// LastCutAfter is one static value shared by every caller in the process, with no locking
    /// around reads or writes.
    /// </summary>
    public class Variables
    {
        public static bool LastCutAfter { get; set; }
    }
    public static class DataTransferHelper
    {
        /// <summary>
        /// 将一个10进制数转换为4个字节的Byte[]
        /// </summary>
        public static byte[] ConvertDecimalToFourASCIIBytes(int number)
        {
            // The decimal text is right-aligned into four bytes and padded on the left with '0'
            // (0x30), so 42 gives "0042". 12345 keeps only its last four digits, "2345", and -5
            // gives "00-5" because the sign is copied too.
            char[] chars = number.ToString().ToCharArray();

            byte[] digits = new Byte[chars.Length];

            for (int i = 0; i < digits.Length; i++)
            {
                digits[i] = Convert.ToByte(chars[i]);
            }

            byte[] result = new byte[4];

            for (int i = 3, j = digits.Length - 1; i >= 0; i--, j--)
            {
                result[i] = 0x30;
                if (j >= 0)
                {
                    result[i] = digits[j];
                }
            }
            return result;
        }

        /// <summary>
        /// Parses the bytes as ASCII decimal text, so "0042" gives 42. Non-digit content makes
        /// int.Parse throw FormatException, and null makes GetString throw.
        /// </summary>
        public static int ConvertFourASCIIBytesToDecimal(byte[] bytes) => int.Parse(Encoding.ASCII.GetString(bytes));

        /// <summary>
        /// Null or empty params return null. Null entries are skipped in both the length pass and
        /// the copy pass, so ({1,2}, null, {3}) gives {1,2,3} and all-null entries give an empty
        /// array.
        /// </summary>
        public static byte[] MergeByteArray(params byte[][] bytesParams)
        {
            byte[] result = null;
            if (bytesParams == null || bytesParams.Length == 0)
            {
                return result;
            }


            /*get all params length*/
            int length = 0;
            foreach (byte[] bytes in bytesParams)
            {
                if (bytes != null)
                {
                    length += bytes.Length;
                }
            }

            result = new Byte[length];


            /*merge params*/
            int numDest = 0;
            foreach (byte[] bytes in bytesParams)
            {
                if (bytes != null)
                {
                    bytes.CopyTo(result, numDest);
                    numDest += bytes.Length;
                }
            }

            return result;
        }

        /// <summary>
        /// Copies array[start..end) with end exclusive. An end past the array is cut to its length,
        /// so ({a,b,c}, 1, 10) gives {b,c}. start is not checked, and an end below start makes the
        /// array size negative, which throws.
        /// </summary>
        public static byte[] SubArray(byte[] array, int start, int end)
        {
            /*for special situation */
            if (end > array.Length)
            {
                end = array.Length;
            }
            byte[] bytes = new byte[end - start];
            for (int i = start; i < end; i++)
            {
                bytes[i - start] = array[i];
            }
            return bytes;
        }

        /// <summary>
        /// bitNumber counts from 0 at the least significant bit: 0x05 gives 1 for bits 0 and 2 and
        /// 0 for bit 1.
        /// </summary>
        public static byte GetBit(byte b, int bitNumber)
        {
            if ((b & (1 << bitNumber)) == 0)
            {
                return 0;
            }
            else
            {
                return 1;
            }

        }

        /// <summary>
        /// Upper nibble: 0xA7 gives 0x0A here, and GetLowBits gives 0x07.
        /// </summary>
        public static byte GetHighBits(byte b) => (byte)(b >> 4);

        public static byte GetLowBits(byte b) => (byte)(b & 0x0F);

        /// <summary>
        /// Takes k bits starting at 1-based position p. For 44 (101100) with k = 3 and p = 3, 44
        /// &gt;&gt; 2 = 11 (1011), and masking with 7 gives 3.
        /// </summary>
        public static int BitExtracted(int number, int k, int p) => ((1 << k) - 1) & (number >> (p - 1));

        /// <summary>
        /// Both the epoch and DateTime.Now are local time, so this counts whole seconds from the
        /// epoch as seen in the local zone. GetTimeStampMills uses UTC on both sides, so the two
        /// can differ by the zone offset.
        /// </summary>
        public static long GetTimestamp()
        {
            DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            return (long)(DateTime.Now - start).TotalSeconds;
        }

        public static long GetTimeStampMills() => Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds);
        /// <summary>
        /// Returns the low 16 bits, high byte first, with bit 7 of the high byte always set: 300
        /// (0x012C) gives {0x81, 0x2C}. Bits above 16 are dropped, and a high byte already at 0x80
        /// or more is kept as is.
        /// </summary>
        public static byte[] GetLowTwoBytes(int number)
        {
            byte b0 = (byte)(number & 0xff);
            byte b1 = (byte)((number & 0xff00) >> 8);
            if (b1 < 128)
            {
                b1 = (byte)(b1 + 128);
            }
            return new byte[] { b1, b0 };
        }

        /// <summary>
        /// Counts columns from the left in which every pixel equals -1, stopping at the first
        /// column with any other value. If column 0 already has such a value the result is 0, and
        /// if every pixel is -1 the result is the width.
        /// </summary>
        public static int CalculateWhiteColumnsLeft(AbstractBitmap bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;

            int count = 0;
            for (int i = 0; i < width; i++)
            {
                for (int j = height - 1; j >= 0; j--)
                {
                    if (bitmap.GetPixel(i, j) != -1)
                    {
                        return count;
                    }
                }
                count++;
            }

            return count;
        }

        /// <summary>
        /// The result is bitmaps[0] itself, with Merge called on it for each later element in array
        /// order. Null or empty input gives null, and a one-element array gives that element.
        /// </summary>
        public static AbstractBitmap MergeBitmaps(AbstractBitmap[] bitmaps)
        {
            if (bitmaps == null || bitmaps.Length == 0)
            {
                return null;
            }

            AbstractBitmap result = bitmaps[0];
            for (int i = 1; i < bitmaps.Length; i++)
            {
                result.Merge(bitmaps[i]);

            }
            return result;
        }

        public static AbstractBitmap HorizontalMirror(AbstractBitmap abstractBitmap) => abstractBitmap.HorizontalMirror();

        /// <summary>
        /// Extension method that writes each byte as a decimal number followed by a space, so {1,
        /// 255} gives "1 255 ". Null input throws.
        /// </summary>
        public static String GetStringofBytes(this byte[] bytes)
        {
            string result = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                result = result + bytes[i] + " ";
            }
            return result;
        }

        /// <summary>
        /// Adds GetHumanLength for every MP command carrying MPParameterData and every SG command
        /// carrying SGParameterData; all other commands add nothing. A null queue returns -1 and an
        /// empty one returns 0. Enumerating a ConcurrentQueue walks a snapshot, so items enqueued
        /// during the loop are not counted.
        /// </summary>
        public static float GetPrintLengthForConsecutive(ConcurrentQueue<AbstractCommand> commandQueue)
        {
            float length = 0;
            if (commandQueue == null)
            {
                return -1;
            }

            foreach (AbstractCommand command in commandQueue)
            {
                String name = command.Name;
                switch (name)
                {
                    case CommandConstant.COMMAND_MP:
                        if (command is ParameterizedCommand)
                        {
                            ParameterizedCommand parameterizedCommand = command as ParameterizedCommand;
                            if (parameterizedCommand != null)
                            {
                                AbstractParameterData mp = parameterizedCommand.ParameterData;
                                if (mp is MPParameterData)
                                {
                                    MPParameterData mpData = mp as MPParameterData;
                                    if (mpData != null)
                                    {
                                        length += mpData.GetHumanLength();
                                    }
                                }
                            }
                        }
                        break;
                    case CommandConstant.COMMAND_SG:
                        if (command is ParameterizedCommand)
                        {
                            ParameterizedCommand parameterizedCommand = command as ParameterizedCommand;
                            if (parameterizedCommand != null)
                            {
                                AbstractParameterData sg = parameterizedCommand.ParameterData;
                                if (sg is SGParameterData)
                                {
                                    SGParameterData sgData = sg as SGParameterData;
                                    if (sgData != null)
                                    {
                                        length += sgData.GetHumanLength();
                                    }
                                }
                            }
                        }
                        break;

                    case CommandConstant.COMMAND_ZZ:
                    default:
                        break;
                }
            }

            return length;
        }
        /// <summary>
        /// xoffset pads white at the bottom and yoffset pads white at the left. Zero or negative
        /// offsets are ignored.
        /// </summary>
        public static void AddOffset(AbstractBitmap abstractBmp, int xoffset, int yoffset)
        {
            if (xoffset > 0)
            {
                abstractBmp.AddWhiteFromBottom(xoffset);
            }

            if (yoffset > 0)
            {
                abstractBmp.AddWhiteFromLeft(yoffset);
            }
        }

        /// <summary>
        /// Cuts rows start to start + length from a buffer holding Width / 8 bytes per row. Width
        /// 64 gives 8 bytes a row, so start 10 and length 5 copy 40 bytes from index 80. The
        /// label's offsets are kept, a null label returns null, and a range past the data makes
        /// Array.Copy throw.
        /// </summary>
        public static AbstractLabel GetLabeL(SingleLabel label, int start, int length) 
        {
            AbstractLabel result = null;
            if (label != null)
            {
                byte[] newData = new byte[label.Width / 8 * length];
                Array.Copy(label.Data, label.Width / 8 * start, newData, 0, newData.Length);
                result = new SingleLabel(label.Xoffset, label.Yoffset, label.Width, length, newData);
            }
            return result;
        }

        /// <summary>
        /// An SG request also accepts a DS response; any other pair must have equal names.
        /// </summary>
        public static bool IsMatched(string responseName, string requestName)
        {
            bool result = false;
            if ((requestName == CommandConstant.COMMAND_SG && responseName == CommandConstant.COMMAND_DS) || responseName == requestName)
            {
                result = true;
            }
            return result;
        }
    }
}
