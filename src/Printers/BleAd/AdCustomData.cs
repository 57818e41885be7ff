/*
 * Holds the status decoded from a BLE advertisement's custom data bytes, plus a separately set
 * connectable flag.
 */
using XT3000PrinterLibrary.LoggerUtils;

namespace XT3000PrinterLibrary.Printers.BleAd
{
    public class AdCustomData
    {
        public model.ErrorStatus ErrorStatus { get; set; }
        public model.PowerStatus PowerStatus { get; set; }
        public model.ArtNoStatus ArtNoStatus { get; set; }
        public model.MaterialLeftStatus MaterialLeftStatus { get; set; }
        public bool IsConnectable { get; private set; }

        public AdCustomData()
        {
        }

        /// <summary>
        /// Each status object reads its own bytes of the same array: error byte 0, power bytes 1
        /// and 2, article number bytes 3 to 6, material bytes 7 and 8. Each one marks itself
        /// invalid when the array is too short for it.
        /// </summary>
        public void SetStatus(byte[] customData)
        {
            ErrorStatus = new model.ErrorStatus(customData);
            ArtNoStatus = new model.ArtNoStatus(customData);
            PowerStatus = new model.PowerStatus(customData);
            MaterialLeftStatus = new model.MaterialLeftStatus(customData);
        }

        /// <summary>
        /// IsConnectable is not derived from the payload here; only this method sets it.
        /// </summary>
        public void SetIsConnectable(bool flag)
        {
            IsConnectable = flag;
        }
    }
}
