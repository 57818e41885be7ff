/*
 * Holds a model name section and an index code; ToString prints the index code first.
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class PAResponse
    {
        public string ModelNameSection { get; set; }
        public string IndexCode { get; set; }

        public override string ToString()
        {
            return "{PA;" + this.IndexCode + "," + this.ModelNameSection + "|}";
        }
    }
}
