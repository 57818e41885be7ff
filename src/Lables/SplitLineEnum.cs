/*
 * Four values, each with a Description attribute that holds the same text as its name.
 */
using System.ComponentModel;

namespace XT3000PrinterLibrary.Lables
{
    public enum SplitLineEnum
    {
        [Description("Solid")]
        Solid,
        [Description("Dashed")]
        Dashed,
        [Description("Cut")]
        Cut,
        [Description("None")]
        None
    }
}
