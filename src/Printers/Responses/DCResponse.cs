/*
 * Holds a length and a time, printed as "{DC;length,time|}" in that order.
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class DCResponse
    {
        public int Length { get; set; }
        public int Time { get; set; }
        public override string ToString()
        {
            return "{DC;" + this.Length + "," + this.Time + "|}";
        }
    }
}
