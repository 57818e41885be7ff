namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Thrown when a DG command is given no file path.
    /// </summary>
    public class CommandDGFilePathException : BaseException
    {
        public CommandDGFilePathException(string message, string code) : base(message, code)
        {}
    }
}
