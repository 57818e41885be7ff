/*
 * Holds a material name, printed as "{DP;name|}".
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class DPResponse
    {
        public string MaterialName { get; set; }

        public override string ToString()
        {
            return "{DP;" + this.MaterialName + "|}";
        }
    }
}
