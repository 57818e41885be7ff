/*
 * Holds a model name and a version; ToString follows the tag with a comma, where the other replies
 * use a semicolon.
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class WOResponse
    {
        public string ModelName { get; set; }
        public string Version { get; set; }

        public override string ToString()
        {
            return "{WO," + ModelName + "," + Version + "|}";
        }
    }

}
