/*
 * Splits a feed length into the high and low digit pairs LH and LL; Value sends them with a comma
 * between.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.ParameterData
{
    public class MPParameterData : AbstractParameterData
    {
        public byte[] LH { get; set; }
        public byte[] LL { get; set; }
        public MPParameterData(byte[] lH, byte[] lL)
        {
            LH = lH;
            LL = lL;
            Name = CommandConstant.COMMAND_MP;
            Value = Utils.DataTransferHelper.MergeByteArray(LH, System.Text.Encoding.ASCII.GetBytes(","), LL);
        }

        /// <summary>
        /// Joins LH and LL back into one digit string and divides its decimal value by 8, so "0400"
        /// gives 50.
        /// </summary>
        public float GetHumanLength()
        {
            byte[] lengthBytes = Utils.DataTransferHelper.MergeByteArray(LH, LL);
            int lengthDec = System.Int32.Parse(System.Text.Encoding.ASCII.GetString(lengthBytes));
            return lengthDec / 8f;
        }

    }
}
