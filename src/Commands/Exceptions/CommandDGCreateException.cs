namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Traduz uma exceção de enumeração Enum para uma exceção DG.
    /// </summary>
    public class CommandDGCreateException : BaseException
    {
        /// <summary>
        /// Método construtor.
        /// </summary>
        public CommandDGCreateException(string message, string code) : base(message, code)
        {}
    }
}
