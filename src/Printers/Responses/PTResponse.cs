/*
 * Holds an index code and a time; ToString prints the index code before the time.
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class PTResponse
    {
        public int Time { get; set; }
        public string IndexCode { get; set; }

        public override string ToString()
        {
            return "{PT;" + this.IndexCode + "," + this.Time + "|}";
        }
    }
}
