using System;
using XT3000PrinterLibrary.Lables;

namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// Each split coordinate contains label and the position.
    /// </summary>
    public class Coordinate
    {
        /// <summary>
        /// Single Label
        /// </summary>
        public SingleLabel Label { get; set; }

        /// <summary>
        /// Separator
        /// </summary>
        public SplitLineEnum Separator { get; set; }

        /// <summary>
        /// Coordinate position
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Includes a line in a separator
        /// </summary>
        public bool IncludeLine { get; set; }
    }
}
