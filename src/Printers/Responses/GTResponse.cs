/*
 * Holds a time value, printed as "{GT;time|}".
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class GTResponse
    {
        public int Time { get; set; }
        public override string ToString()
        {
            return "{GT;" + this.Time + "|}";
        }
    }
}
