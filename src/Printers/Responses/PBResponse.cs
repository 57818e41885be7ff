/*
 * Holds a model number, printed as "{PB;model|}".
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class PBResponse
    {
        public string ModelNO { get; set; }

        public override string ToString()
        {
            return "{PB;" + this.ModelNO + "|}";
        }
    }
}
