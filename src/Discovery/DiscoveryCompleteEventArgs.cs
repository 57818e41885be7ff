/*
 * Carries the printer list from one finished discovery run, together with the connection type that
 * produced it, as raised by DiscoveryManager.OnDiscoveredCompleted.
 */
using System;
using System.Collections.Generic;
using XT3000PrinterLibrary.Printers;

namespace XT3000PrinterLibrary.Discovery
{
    public class DiscoveryCompleteEventArgs:EventArgs
    {
        public List<LanrotorAbstractPrinter> PrinterList { get; set; } 

        public PrinterConnectionTypeEnum ConnectionTypeEnum { get; set; }

        public DiscoveryCompleteEventArgs(List<LanrotorAbstractPrinter> printerList, PrinterConnectionTypeEnum printerConnectionTypeEnum)
        {
            PrinterList = printerList;
            ConnectionTypeEnum = printerConnectionTypeEnum;
        }
    }
}
