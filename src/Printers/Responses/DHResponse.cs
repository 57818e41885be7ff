/*
 * Holds a cache value, printed as "{DH;cache|}".
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class DHResponse
    {
        public int Cache { get; set; }

        public override string ToString()
        {
            return "{DH;" + this.Cache + "|}";
        }
    }
}
