namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Traduz uma exceção de tamanho excedido.
    /// </summary>
    public class FormatSizeTooLargeException : BaseException
    {
        /// <summary>
        /// Método construtor.
        /// </summary>
        public FormatSizeTooLargeException(string message, string code) : base(message, code)
        {}
    }
}
