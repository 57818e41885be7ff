namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Thrown when a GF command is given no file path.
    /// </summary>
    public class CommandGFFilePathException : BaseException
    {
        public CommandGFFilePathException(string message, string code) : base(message, code)
        {}
    }
}
