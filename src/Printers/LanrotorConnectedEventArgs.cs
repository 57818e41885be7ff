/*
 * An EventArgs subclass with no data; raising it carries only the event itself.
 */
using System;

namespace XT3000PrinterLibrary.Printers
{
    public class LanrotorConnectedEventArgs : EventArgs
    {
        public LanrotorConnectedEventArgs()
        {
        }
    }
}
