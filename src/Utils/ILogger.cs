namespace XT3000PrinterLibrary.Utils
{
    /// <summary>
    /// Receives the lines written through Log.V.
    /// </summary>
    public interface ILogger
    {
        void V(string tag, string message);
    }
}
