using System.Collections.Concurrent;
using XT3000PrinterLibrary.Commands;

namespace XT3000PrinterLibrary.Lables
{
    /// <summary>
    /// A label and the commands that print it.
    /// </summary>
    public abstract class AbstractLabel
    {
        public ConcurrentQueue<AbstractCommand> CommandQueue { get; protected set; }

        /// <summary>
        /// Builds CommandQueue from the label's data.
        /// </summary>
        public abstract void ConstructLabel();
    }
}
