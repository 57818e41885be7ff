namespace XT3000PrinterLibrary.Discovery
{
    /// <summary>
    /// Marks what a discovery method found.
    /// </summary>
    public interface IDiscoveryResult
    {
    }
}
