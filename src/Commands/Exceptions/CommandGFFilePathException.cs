namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Traduz uma exceção de Path para uma exceção GF.
    /// </summary>
    public class CommandGFFilePathException : BaseException
    {
        /// <summary>
        /// Método construtor.
        /// </summary>
        public CommandGFFilePathException(string message, string code) : base(message, code)
        {}
    }
}
