namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Traduz uma exceção de enumeração Enum para uma exceção UD.
    /// </summary>
    public class CommandUDCreateException : BaseException
    {
        /// <summary>
        /// Método construtor.
        /// </summary>
        public CommandUDCreateException(string message, string code) : base(message, code)
        {}
    }
}
