namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Thrown when a DU command cannot be created.
    /// </summary>
    public class CommandDUCreateException : BaseException
    {
        public CommandDUCreateException(string message, string code) : base(message, code)
        {}
    }
}
