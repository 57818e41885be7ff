namespace XT3000PrinterLibrary.Commands.CommonCommand.UDParameter
{
    public class UDType
    {
        public const string R = "R";//机器固件中的默认格式
        public const string I = "I";//.png等图片文件
        public const string D = "D";
        public const string S = "S";
    }
}
