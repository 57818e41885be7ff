namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// Define Compression State 
    /// </summary>
    public class CompressionState
    {
        /// <summary>
        /// A State
        /// </summary>
        public const string STATE_A = "A";
        /// <summary>
        /// B State
        /// </summary>
        public const string STATE_B = "B";
        /// <summary>
        /// C State
        /// </summary>
        public const string STATE_C = "C";
    }
}
