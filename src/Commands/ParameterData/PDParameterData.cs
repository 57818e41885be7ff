namespace XT3000PrinterLibrary.Commands.ParameterData
{
    /// <summary>
    /// Value is the ASCII test code unchanged.
    /// </summary>
    public class PDParameterData : AbstractParameterData
    {
        public byte[] TestCode { get; set; }
        public PDParameterData(byte[] testCode)
        {
            TestCode = testCode;
            Name = "PD";
            Value = TestCode;
        }
    }
}
