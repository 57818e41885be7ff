/*
 * Holds a label count and material colour and type values; ToString prints the enums by member
 * name, in field order.
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class DTResponse
    {
        public int TotalLabel { get; set; }
        public MaterialColorEnum PaperColor { get; set; }
        public MaterialColorEnum RibbColor { get; set; }
        public MaterialTypeEnum LabelType { get; set; }

        public override string ToString()
        {
            return "{DT;" + this.TotalLabel + "," + this.PaperColor + "," + this.RibbColor + "," + this.LabelType + "|}";
        }
    }
}
