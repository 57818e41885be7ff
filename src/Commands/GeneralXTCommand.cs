/*
 * Provides commands chosen by name. Three known names map to fixed byte sequences, and the second
 * constructor takes caller-supplied bytes unchanged. Any other name, including the ZPL command
 * name, gets an empty byte array, and a null name throws LanrotorException.
 */
using System;
using System.Text;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Utils;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands
{
    internal class GeneralXTCommand : AbstractCommand
    {
        public GeneralXTCommand(string name)
        {
            Name = name;
            Data = ConstructData(name);
        }

        /// <summary>
        /// Stores the given bytes as they are, without framing, so the caller supplies the complete
        /// frame.
        /// </summary>
        public GeneralXTCommand(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }

        private byte[] ConstructData(string name)
        {
            if (name == null)
            {
                throw new LanrotorException(LanrotorException.INVALID_COMMAND_NAME);
            }

          
            // Stays empty for names that have no fixed frame.
            byte[] result = new byte[0];

            switch (name)
            {
                case CommandConstant.XT_COMMAND_PRINT_START:

                    result = new byte[]
                    {0x01, 0x30, 0x30, 0x31, 0x39, 0x32, 0x31, 0x49, 0x30, 0x02, 0x03, 0x66, 0x35, 0x34, 0x63, 0x04};
                    break;
                // Assembled from a 10-byte header, the ASCII bytes of a fixed command text and a
                // 6-byte trailer, copied back to back into one array.
                case CommandConstant.XT_COMMAND_PRINT_RECTANGLE:
                    var frameHeader = new byte[10];
                    frameHeader[0] = 0x01;
                    frameHeader[1] = 0x30;
                    frameHeader[2] = 0x30;
                    frameHeader[3] = 0x31;
                    frameHeader[4] = 0x39;
                    frameHeader[5] = 0x32;
                    frameHeader[6] = 0x31;
                    frameHeader[7] = 0x45;
                    frameHeader[8] = 0x31;
                    frameHeader[9] = 0x02;

                    var frameTrailer = new byte[] {0x03, 0x31, 0x31, 0x39, 0x39, 0x04};
                    string strCmdLoadTestRec = "^XA^LL720^PW720^FO0,240^GB240,240,12,B,0^FS^XZ";
                    var commandBytes = DataTransferHelper.MergeByteArray(Encoding.ASCII.GetBytes(strCmdLoadTestRec));
                    // The result length is 10 plus the text length plus 6, and the three copies
                    // fill it without gaps or overlap.
                    result = new byte[frameHeader.Length + commandBytes.Length + frameTrailer.Length];
                    Array.Copy(frameHeader, 0, result, 0, frameHeader.Length);
                    Array.Copy(commandBytes, 0, result, frameHeader.Length, commandBytes.Length);
                    Array.Copy(frameTrailer, 0, result, frameHeader.Length + commandBytes.Length, frameTrailer.Length);
                    break;
                case CommandConstant.XT_COMMAND_PRINT_END:
                    result = new byte[] {0x01, 0x30, 0x30, 0x31, 0x39, 0x32, 0x31, 0x4F, 0x32, 0x02, 0x03, 0x30, 0x62, 0x36, 0x65, 0x04};
                    break;
                // No bytes are built for this name, so its Data stays empty.
                case CommandConstant.XT_COMMAND_PRINT_ZPL_COMMAND:
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
