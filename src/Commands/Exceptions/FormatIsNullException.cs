namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Traduz uma exceção de valores nulos.
    /// </summary>
    public class FormatIsNullException : BaseException
    {
        /// <summary>
        /// Método construtor.
        /// </summary>
        public FormatIsNullException(string message, string code) : base(message, code)
        {}
    }
}
