namespace XT3000PrinterLibrary.Commands.ParameterData
{
    /// <summary>
    /// Value is the ASCII wait time unchanged.
    /// </summary>
    public class STParameterData : AbstractParameterData
    {
        public byte[] TimeBytes { get; set; }
        public STParameterData(byte[] lengthBytes)
        {
            TimeBytes = lengthBytes;
            Name = "ST";
            Value = TimeBytes;
        }
    }
}
