/*
 * Holds a PS reply: the DD value, three byte arrays, and a set of integer and float counters.
 */
using System.Text;
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class PSResponse
    {
        public int DD { get; set; }
        public byte[] XXXX { get; set; }
        public byte[] YYYY { get; set; }
        public byte[] ZZ { get; set; }
        public int TotalLength { get; set; }
        public int PrintPages { get; set; }
        public int ColdStarts { get; set; }
        public int CutTimes { get; set; }
        public int DoorTimes { get; set; }
        public int OptTimes { get; set; }
        public int CutErrorTimes { get; set; }
        public int AABatTimes { get; set; }
        public int LiBatTimes { get; set; }
        public float DC { get; set; }
        public float AA { get; set; }
        public float Li { get; set; }
        public int AAPercent { get; set; }
        public int LiPercent { get; set; }

        /// <summary>
        /// Only DD and the three byte arrays are printed, each array decoded as UTF-8, and the
        /// counters are left out. A null array makes GetString throw ArgumentNullException.
        /// </summary>
        public override string ToString()
        {
            return "{PS;" + this.DD + "," + Encoding.UTF8.GetString(XXXX) + "," + Encoding.UTF8.GetString(YYYY) + "," + Encoding.UTF8.GetString(ZZ) + "|}";
        }
    }
}
