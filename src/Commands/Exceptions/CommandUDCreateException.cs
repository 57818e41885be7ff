namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Thrown when a UD command cannot be created.
    /// </summary>
    public class CommandUDCreateException : BaseException
    {
        public CommandUDCreateException(string message, string code) : base(message, code)
        {}
    }
}
