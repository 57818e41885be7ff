/*
 * One way of searching for printers, driven by Start and Stop.
 */
namespace XT3000PrinterLibrary.Discovery
{
    /// <summary>
    /// 打印机搜索方式
    /// </summary>
    public interface IDiscoveryMethod
    {
        void Start();
        void Stop();
    }

}
