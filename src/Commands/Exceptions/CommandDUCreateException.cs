namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Traduz uma exceção de enumeração Enum para uma exceção DU.
    /// </summary>
    public class CommandDUCreateException : BaseException
    {
        /// <summary>
        /// Método construtor.
        /// </summary>
        public CommandDUCreateException(string message, string code) : base(message, code)
        {}
    }
}
