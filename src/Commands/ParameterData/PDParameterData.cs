/*
 * Wraps the two ASCII bytes of a test-pattern code as the PD parameter, with Value set to that
 * same array.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.ParameterData
{
    public class PDParameterData : AbstractParameterData
    {
        public byte[] TestCode { get; set; }
        public PDParameterData(byte[] testCode)
        {
            TestCode = testCode;
            Name = CommandConstant.COMMAND_PD;
            Value = TestCode;
        }
    }
}
