using System;
using System.Text;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Commands
{
    /// <summary>
    /// Builds fixed binary frames for session and test commands; ZPLCOMMAND and any unknown name
    /// get an empty payload unless data is given to the second constructor.
    /// </summary>
    internal class GeneralXTCommand : AbstractCommand
    {
        public GeneralXTCommand(string name)
        {
            Name = name;
            Data = ConstructData(name);
        }

        /// <summary>
        /// Takes the caller's bytes as the payload as they are, with no framing added.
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
                throw new LanrotorException("Invalid command name");
            }

          
            byte[] result = new byte[0];

            switch (name)
            {
                case "STARTSESSION":

                    result = new byte[]
                    {(byte) 0x01, (byte) 0x30, (byte) 0x30, (byte) 0x31, (byte) 0x39, (byte) 0x32, (byte) 0x31, (byte) 0x49, (byte) 0x30, (byte) 0x02, (byte) 0x03, (byte) 0x66, (byte) 0x35, (byte) 0x34, (byte) 0x63, (byte) 0x04};
                    break;
                case "RECTANGLE":
                    var frameCheckMax = new byte[10];
                    frameCheckMax[0] = (byte) 0x01;
                    frameCheckMax[1] = (byte) 0x30;
                    frameCheckMax[2] = (byte) 0x30;
                    frameCheckMax[3] = (byte) 0x31;
                    frameCheckMax[4] = (byte) 0x39;
                    frameCheckMax[5] = (byte) 0x32;
                    frameCheckMax[6] = (byte) 0x31;
                    frameCheckMax[7] = (byte) 0x45;
                    frameCheckMax[8] = (byte) 0x31;
                    frameCheckMax[9] = (byte) 0x02;

                    var cmdFrameMax = new byte[] {(byte) 0x03, (byte) 0x31, (byte) 0x31, (byte) 0x39, (byte) 0x39, (byte) 0x04};
                    // Test label: 720 by 720 dots with a 240-dot square box at 0,240 and a 12-dot
                    // border.
                    string strCmdLoadTestRec = "^XA^LL720^PW720^FO0,240^GB240,240,12,B,0^FS^XZ";
                    var commandBytes = DataTransferHelper.MergeByteArray(Encoding.ASCII.GetBytes(strCmdLoadTestRec));
                    // The payload is the header, then the label text, then the trailer, copied in
                    // that order.
                    result = new byte[frameCheckMax.Length + commandBytes.Length + cmdFrameMax.Length];
                    Array.Copy(frameCheckMax, 0, result, 0, frameCheckMax.Length);
                    Array.Copy(commandBytes, 0, result, frameCheckMax.Length, commandBytes.Length);
                    Array.Copy(cmdFrameMax, 0, result, frameCheckMax.Length + commandBytes.Length, cmdFrameMax.Length);
                    break;
                case "ENDSESSION":
                    result = new byte[] {(byte) 0x01, (byte) 0x30, (byte) 0x30, (byte) 0x31, (byte) 0x39, (byte) 0x32, (byte) 0x31, (byte) 0x4F, (byte) 0x32, (byte) 0x02, (byte) 0x03, (byte) 0x30, (byte) 0x62, (byte) 0x36, (byte) 0x65, (byte) 0x04};
                    break;
                case "ZPLCOMMAND":
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
