namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Traduz uma exceção de Path para uma exceção DU.
    /// </summary>
    public class CommandDUFilePathException : BaseException
    {
        /// <summary>
        /// Método construtor.
        /// </summary>
        public CommandDUFilePathException(string message, string code) : base(message, code)
        {}
    }
}
