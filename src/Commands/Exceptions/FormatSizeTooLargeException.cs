namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Thrown when a label format is longer than a frame allows.
    /// </summary>
    public class FormatSizeTooLargeException : BaseException
    {
        public FormatSizeTooLargeException(string message, string code) : base(message, code)
        {}
    }
}
