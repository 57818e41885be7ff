namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Thrown when a label format is null or empty.
    /// </summary>
    public class FormatIsNullException : BaseException
    {
        public FormatIsNullException(string message, string code) : base(message, code)
        {}
    }
}
