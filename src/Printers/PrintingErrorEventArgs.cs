namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// When printing encounters an error, printer will triggers an event.
    /// The arguments include the error code.
    /// </summary>
    public class PrintingErrorEventArgs
    {
        /// <summary>
        /// The error code is set by the constructor and can still be changed later through the
        /// Error property.
        /// </summary>
        private PrintingErrorEnum _error;

        /// <summary>
        /// Get the error code
        /// </summary>
        public PrintingErrorEnum Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="error"></param>
        public PrintingErrorEventArgs(PrintingErrorEnum error)
        {
            _error = error;
        }
    }
}
