/*
 * Decodes the label kind and a Length value from bytes 7 and 8 of the advertisement payload; at
 * least nine bytes are required.
 */
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Printers.BleAd.model
{
    public class MaterialLeftStatus : AbstractItemStatus
    {
        public bool IsDieCuttingLabel
        {
            get;
        }

        public int Length
        {
            get;
        }

        public MaterialLeftStatus(byte[] customData)
        {
            if (customData != null && customData.Length > 8)
            {
                //第8字节高2位
                StatusValid = true;
                var labelKindBits = "" + DataTransferHelper.GetBit(customData[7], 7) + DataTransferHelper.GetBit(customData[7], 6);
                // Bits 7 and 6 give "10" for a non-die-cutting label and "11" for a die-cutting
                // one; "00" or "01" leave IsDieCuttingLabel at false.
                if (labelKindBits == "10")
                {
                    this.IsDieCuttingLabel = false;
                }
                else if (labelKindBits == "11")
                {
                    this.IsDieCuttingLabel = true;
                }
                // Byte 7 is the high byte, so 0xC0 and 0x64 give 192*256+100 = 49252. That value
                // is passed to BitExtracted with 14 and 1, and the label kind bits are part of it
                // too.
                int length = (customData[7] * 256 + customData[8]);
                this.Length = DataTransferHelper.BitExtracted(length, 14, 1);
            }
            else
            {
                StatusValid = false;
                return;
            }
        }
    }
}
