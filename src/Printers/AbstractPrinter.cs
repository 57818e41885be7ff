using XT3000PrinterLibrary.Status;

namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// Abstract printer
    /// </summary>
    public abstract class AbstractPrinter
    {
        /// <summary>
        /// Get or set connection type
        /// </summary>
        public PrinterConnectionTypeEnum ConnectionType { get; protected set; }

        /// <summary>
        /// Get or set device type
        /// </summary>
        public DevieTypeEnum DeviceType { get; protected set; }

        /// <summary>
        /// Get or set printer name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Get or set connection address
        /// </summary>
        public string Address { get; protected set; }

        /// <summary>
        /// True if it is connected. False if not connected.
        /// </summary>
        public abstract bool IsConnected { get; }

        /// <summary>
        /// True if it is changing connection state connected. False if not connected.
        /// </summary>
        public abstract bool IsConnectionStateChanging { get; }

        /// <summary>
        /// True if there is a job already. False if no job. If it is true, printer should not do any job.
        /// </summary>
        public abstract bool IsBusy { get; }

        /// <summary>
        /// Triggers when connection status changed.
        /// </summary>
        public abstract event System.EventHandler ConnectionStatusChanged;

        /// <summary>
        /// Triggers when busy status changed.
        /// </summary>
        public abstract event System.EventHandler BusyStatusChanged;

        /// <summary>
        /// Get status of printer
        /// </summary>
        /// <returns></returns>
        public abstract IStatus GetStatus();

        /// <summary>
        /// Get global commands
        /// </summary>
        /// <returns></returns>
        public abstract ICommands GetGlobalCommands();

        /// <summary>
        /// Start to connect printer.
        /// Please invoke Subscribing Events method before connection.
        /// </summary>
        public abstract void StartConnect();
        
        /// <summary>
        /// Disconnection printer. Please invoke Unsubscribing Events method.
        /// </summary>
        public abstract void Disconnect();

        /// <summary>
        /// Constructor
        /// </summary>
        public AbstractPrinter()
        {
        }

        /// <summary>
        /// Constructor including connection address.
        /// </summary>
        /// <param name="address"></param>
        public AbstractPrinter(string address)
        {
            // Address can only be set through this constructor or by a derived class. The
            // parameterless constructor leaves it null.
            this.Address = address;
        }
        
        /// <summary>
        /// Returns the name, address and connection type of the printer.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Properties that have not been set show up as empty text in this string.
            return $"Name:{this.Name},Address:{this.Address},ConnectionType:{this.ConnectionType}";
        }
    }
}
