namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Thrown when a reply is shorter than its frame.
    /// </summary>
    public class ResponseSizeInvalidException : BaseException
    {
        public ResponseSizeInvalidException(string message, string code) : base(message, code)
        {}
    }
}
