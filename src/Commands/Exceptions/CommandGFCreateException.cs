namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Thrown when a GF command cannot be created.
    /// </summary>
    public class CommandGFCreateException : BaseException
    {
        public CommandGFCreateException(string message, string code) : base(message, code)
        {}
    }
}
