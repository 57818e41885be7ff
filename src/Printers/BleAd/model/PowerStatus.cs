/*
 * Decodes power flags from byte 1 and the battery capacity from byte 2 of the advertisement
 * payload; at least three bytes are required.
 */
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Printers.BleAd.model
{
    public class PowerStatus : AbstractItemStatus
    {
        public bool AdapterInUse
        {
            get;
        }
        public bool LiBatteryInUse
        {
            get;
        }
        public bool DryBatteryInUse
        {
            get;
        }
        public byte BatteryCapacity
        {
            get;
        }

        public bool IsConnectable
        {
            get;
        }

        public bool IsAdapterInUse()
        {
            return AdapterInUse;
        }

        public PowerStatus(byte[] customData)
        {
            if (customData != null && customData.Length > 2)
            {
                StatusValid = true;
                AdapterInUse = DataTransferHelper.GetBit(customData[1], 0) == 1;
                LiBatteryInUse = DataTransferHelper.GetBit(customData[1], 1) == 1;
                DryBatteryInUse = DataTransferHelper.GetBit(customData[1], 2) == 1;
                // The bit is inverted: bit 6 set means not connectable, and bit 6 clear means
                // connectable.
                IsConnectable = DataTransferHelper.GetBit(customData[1], 6) != 1;
                // Stored as the raw byte, 0 to 255, with no scaling.
                BatteryCapacity = customData[2];
            }
            else
            {
                StatusValid = false;
            }
        }
    }
}
