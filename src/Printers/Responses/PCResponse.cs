/*
 * Holds year, month and day as strings.
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class PCResponse
    {
        public string Year { get; set; }
        public string Month { get; set; }
        public string Day { get; set; }
        /// <summary>
        /// Joins the three parts with no separator, while ToString separates them with commas.
        /// </summary>
        public string GetFactoryTime()
        {
            return Year + Month + Day;
        }

        public override string ToString()
        {
            return "{PC;" + Year + "," + Month + "," + Day + "|}";
        }
    }
}
