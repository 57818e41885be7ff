/*
 * Holds an info string, printed as "{PI;info|}".
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class PIResponse
    {
        public string Info { get; set; }

        public override string ToString()
        {
            return "{PI;" + this.Info + "|}";
        }
    }
}
