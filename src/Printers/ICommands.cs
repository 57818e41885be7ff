/*
 * Exposes a read-only set of commands keyed by string.
 */
using System.Collections.Generic;

namespace XT3000PrinterLibrary.Printers
{
    public interface ICommands
    {
        IReadOnlyDictionary<string, ICommand> Commands { get; }
    }
}
