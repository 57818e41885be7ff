namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Traduz uma exceção de tamanho de resposta inválida.
    /// </summary>
    public class ResponseSizeInvalidException : BaseException
    {
        /// <summary>
        /// Método construtor.
        /// </summary>
        public ResponseSizeInvalidException(string message, string code) : base(message, code)
        {}
    }
}
