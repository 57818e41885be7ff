/*
 * Holds a firmware version reply and prints it in the "{DB;version|}" form.
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class DBResponse
    {
        public string FirmwareVersion { get; set; }

        public override string ToString()
        {
            return "{DB;" + this.FirmwareVersion + "|}";
        }
    }
}
