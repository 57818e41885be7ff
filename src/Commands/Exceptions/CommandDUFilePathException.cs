namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Thrown when a DU command is given no file path.
    /// </summary>
    public class CommandDUFilePathException : BaseException
    {
        public CommandDUFilePathException(string message, string code) : base(message, code)
        {}
    }
}
