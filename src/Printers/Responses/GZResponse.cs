/*
 * Holds a length value, printed as "{GZ;length|}".
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class GZResponse
    {
        public int Length { get; set; }

        public override string ToString()
        {
            return "{GZ;" + this.Length + "|}";
        }
    }
}
