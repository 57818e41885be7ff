/*
 * Decodes three error flags from bits 0, 1 and 2 of byte 0 of the advertisement payload: scissors
 * error, open cabin and invalid material.
 */
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Printers.BleAd.model
{
    public class ErrorStatus : AbstractItemStatus
    {
        public bool ScissorsError
        {
            get;
        }
        public bool CabinOpen
        {
            get;
        }
        public bool InvalidMaterial
        {
            get;
        }

        /// <summary>
        /// Also returns true when StatusValid is false, because the three flags then keep their
        /// default false.
        /// </summary>
        public bool IsOK()
        {
            return !ScissorsError && !CabinOpen && !InvalidMaterial;
        }

        public ErrorStatus(byte[] customData)
        {
            if (customData != null && customData.Length != 0)
            {
                StatusValid = true;
                ScissorsError = DataTransferHelper.GetBit(customData[0], 0) == 1;
                CabinOpen = DataTransferHelper.GetBit(customData[0], 1) == 1;
                InvalidMaterial = DataTransferHelper.GetBit(customData[0], 2) == 1;
            }
            else
            {
                StatusValid = false;
            }
        }
    }
}
