namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Traduz uma exceção de enumeração Enum para uma exceção GF.
    /// </summary>
    public class CommandGFCreateException : BaseException
    {
        /// <summary>
        /// Método construtor.
        /// </summary>
        public CommandGFCreateException(string message, string code) : base(message, code)
        {}
    }
}
