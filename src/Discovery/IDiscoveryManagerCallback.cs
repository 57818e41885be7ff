/*
 * Receives discovery events: start and stop for a given discovery method, each printer as it is
 * found, and, on completion, the full list together with a connection type.
 */
using System.Collections.Generic;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Discovery
{
    /// <summary>
    /// 打印机搜索状态
    /// </summary>
    public interface IDiscoveryManagerCallback
    {
        void OnDiscovery(LanrotorAbstractPrinter printer);
        void OnDiscoveryCompleted(List<LanrotorAbstractPrinter> printerList, PrinterConnectionTypeEnum printerConnectionTypeEnum);
        void OnDiscoveryStop(IDiscoveryMethod method);
        void OnDiscoveryStart(IDiscoveryMethod method);
    }

}
