/*
 * Base for decoded advertisement fields; subclasses set StatusValid true only when the payload was
 * long enough to decode.
 */
namespace XT3000PrinterLibrary.Printers.BleAd.model
{
    public class AbstractItemStatus
    {
        public bool StatusValid
        {
            get; set;
        }
    }
}
