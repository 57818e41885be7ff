/*
 * Builds and parses the framed packets of the firmware protocol. An outgoing frame is two start
 * bytes, a two-byte big-endian payload length, object address, source address, command, resource
 * ID, the payload, one check byte and two end bytes, so it is 11 bytes longer than its payload.
 * Execute sends the frame through the connection module and parses the raw reply back into a
 * package with the same layout.
 */
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Firmware
{
    public class FWDataPackage : AbstractCommand
    {
        public byte ucCMD { get; private set; }
        public byte[] ucSourceData { get; private set; }
        private byte[] ucPortType = new byte[] { 0x7b, 0x46 };
        private byte[] ucFrameLength = new byte[2];
        /// <summary>
        /// Object address, source address and resource ID are not assigned for outgoing frames, so
        /// they go out as zero.
        /// </summary>
        private byte ucObjectAddr;
        private byte ucSourceAddr;
        private byte ucResourceID;
        private byte ucCheckBit;
        private byte[] ucEndBit = new byte[] { 0x7c, 0x7d };
        public FWDataPackage(byte ucCMD, byte[] ucSourceData)
        {
            Name = "FirmWare Update";
            this.ucCMD = ucCMD;
            this.ucSourceData = ucSourceData;
            // The length must be set before the check byte, because the sum includes both length
            // bytes.
            InitUcFrameLength();
            InitUcCheckBit();
            // A null payload yields an 11-byte frame whose length field stays zero.
            if (ucSourceData != null)
            {
                Data = DataTransferHelper.MergeByteArray(new byte[][] { ucPortType, ucFrameLength, new byte[] { ucObjectAddr }, new byte[] { ucSourceAddr },
                  new byte[] { ucCMD },  new byte[] { ucResourceID }, ucSourceData, new byte[] { ucCheckBit }, ucEndBit });
            }
            else
            {
                Data = DataTransferHelper.MergeByteArray(new byte[][] { ucPortType, ucFrameLength, new byte[] { ucObjectAddr }, new byte[] { ucSourceAddr },
                    new byte[] { ucCMD }, new byte[] { ucResourceID }, new byte[] { ucCheckBit }, ucEndBit });
            }
        }

        /// <summary>
        /// Returns null when the module returns nothing or the reply is shorter than 11 bytes;
        /// callers treat both as a failed step.
        /// </summary>
        public FWDataPackage Execute(LanrotorAbstractConnectionModule connectionModule)
        {
            FWDataPackage response = null;
            var lanrotorResponse = connectionModule.SendFWPackage(this);
            if (lanrotorResponse != null)
            {
                response = ConstructFWDataPackage(lanrotorResponse.ResponseByte);
                Logger.Info("FW: Data Package size returned is:" + lanrotorResponse.ResponseByte.Length);
            }
            return response;
        }

        /// <summary>
        /// Used by ConstructFWDataPackage, which fills the fields directly instead of building a
        /// frame.
        /// </summary>
        public FWDataPackage()
        {

        }



        protected void InitUcFrameLength()
        {
            if (ucSourceData != null)
            {
                ucFrameLength = new byte[]{ (byte)((ucSourceData.Length >> 8) & 0xFF),
                    (byte)(ucSourceData.Length & 0xFF) };
            }
            Logger.Info("FW: Construct DataPackage ucSourceData is null?" + (ucSourceData == null));
        }

        /// <summary>
        /// Adds every byte before the check byte, payload included, into an int; element 1 of the
        /// helper's result becomes the single check byte.
        /// </summary>
        protected void InitUcCheckBit()
        {
            var BCC = 0;
            BCC += ucPortType[0];
            BCC += ucPortType[1];
            BCC += ucFrameLength[0];
            BCC += ucFrameLength[1];
            BCC += ucObjectAddr;
            BCC += ucSourceAddr;
            BCC += ucCMD;
            BCC += ucResourceID;
            if (ucSourceData != null)
            {
                for (int i = 0; i < ucSourceData.Length; i++)
                {
                    BCC += ucSourceData[i];
                }
            }
            ucCheckBit = DataTransferHelper.GetLowTwoBytes(BCC)[1];
            Logger.Info("FW: Construct DataPackage ucCheckBit is :" + ucCheckBit);
        }

        /// <summary>
        /// Splits a reply by position: header at bytes 0 to 7, payload from 8 up to the last three
        /// bytes, then check byte and end bytes. Example: a 15-byte reply gives a 4-byte payload at
        /// 8 to 11, check byte at 12 and end bytes at 13 and 14. The stored length and check byte
        /// are copied, not compared.
        /// </summary>
        public static FWDataPackage ConstructFWDataPackage(byte[] response)
        {
            FWDataPackage fWDataPackage = null;
            if (response.Length >= 11)
            {
                var dataIndex = 8;
                int dataLen = response.Length - 8 - 3;
                fWDataPackage = new FWDataPackage();
                fWDataPackage.ucPortType = DataTransferHelper.SubArray(response, 0, 2);
                fWDataPackage.ucFrameLength = DataTransferHelper.SubArray(response, 2, 4);
                fWDataPackage.ucObjectAddr = response[4];
                fWDataPackage.ucSourceAddr = response[5];
                fWDataPackage.ucCMD = response[6];
                fWDataPackage.ucResourceID = response[7];
                fWDataPackage.ucSourceData = DataTransferHelper.SubArray(response, dataIndex, dataIndex + dataLen);
                fWDataPackage.ucCheckBit = response[response.Length - 3];
                fWDataPackage.ucEndBit = DataTransferHelper.SubArray(response, response.Length - 2, response.Length);
                fWDataPackage.Data = response;//just for return to printer collection for debug.
            }
            else
            {
                Logger.Info("FW: response length from printer is " + response.Length + " less than 11, which is invalid.");
            }
            return fWDataPackage;
        }

        /// <summary>
        /// Lists the frame bytes as space-separated decimals, so {1, 255} becomes "1 255 " with a
        /// trailing space.
        /// </summary>
        public override string ToString()
        {
            var total = "";
            for (int i = 0; i < Data.Length; i++)
            {
                total += Data[i] + " ";
            }
            return total;
        }
    }
}
