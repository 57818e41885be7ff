/*
 * Carries the printer found during discovery to event handlers; it is set once, in the
 * constructor.
 */
using System;
using XT3000PrinterLibrary.Printers;

namespace XT3000PrinterLibrary.Discovery
{
    public class DiscoveryPrinterEventArgs : EventArgs
    {
        public LanrotorAbstractPrinter Printer { get; private set; }

        public DiscoveryPrinterEventArgs(LanrotorAbstractPrinter p)
        {
            Printer = p;
        }
    }
}
