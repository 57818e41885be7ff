namespace XT3000PrinterLibrary.Commands.Exceptions
{
    /// <summary>
    /// Traduz uma exceção de Path para uma exceção DG.
    /// </summary>
    public class CommandDGFilePathException : BaseException
    {
        /// <summary>
        /// Método construtor.
        /// </summary>
        public CommandDGFilePathException(string message, string code) : base(message, code)
        {}
    }
}
