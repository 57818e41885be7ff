namespace XT3000PrinterLibrary.Commands.ParameterData
{
    /// <summary>
    /// Value is the high byte, a comma, then the low byte.
    /// </summary>
    public class WOParameterData : AbstractParameterData
    {
        public byte APP_REVH { get; set; }
        public byte APP_REVL { get; set; }
        public WOParameterData(byte appRevH, byte appRevL)
        {
            APP_REVH = appRevH;
            APP_REVL = appRevL;
            Name = "WO";
            Value = Utils.DataTransferHelper.MergeByteArray(new byte[] { APP_REVH }, System.Text.Encoding.ASCII.GetBytes(","), new byte[] { APP_REVL });
        }

        /// <summary>
        /// The two-byte revision H*256+L as text, as the WO reply's version is read. For example,
        /// H=1 and L=2 gives "258".
        /// </summary>
        public string GetHumanAppRev()
        {
            return (APP_REVH * 256 + APP_REVL) + "";
        }
    }
}
