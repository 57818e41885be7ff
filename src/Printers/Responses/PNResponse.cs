/*
 * Holds a serial number, printed as "{PN;serial|}".
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class PNResponse
    {
        public string SerialNO { get; set; }

        public override string ToString()
        {
            return "{PN;" + this.SerialNO + "|}";
        }
    }
}
