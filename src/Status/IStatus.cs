using System;

namespace XT3000PrinterLibrary.Status
{
    /// <summary>
    /// Status of a printer: a snapshot tree in Root, refreshed on request or by notifications.
    /// </summary>
    public interface IStatus
    {
        /// <summary>
        /// The latest published snapshot.
        /// </summary>
        IStatusMap Root { get; }

        /// <summary>
        /// Raised when a requested update fails.
        /// </summary>
        EventHandler<Exception> RequestUpdateError { get; set; }

        /// <summary>
        /// Requests the non-notifiable values under the node with this id from the printer.
        /// </summary>
        bool RequestUpdate(string id);

        /// <summary>
        /// Stops the values under the node with this id from being requested.
        /// </summary>
        bool CancelUpdate(string id);

        /// <summary>
        /// Turns notifications for the notifiable values under the node with this id on or off.
        /// </summary>
        bool SetNotify(string id, bool notify);
    }
}
