namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Thrown when a DG command cannot be created.
    /// </summary>
    public class CommandDGCreateException : BaseException
    {
        public CommandDGCreateException(string message, string code) : base(message, code)
        {}
    }
}
