/*
 * Callbacks through which a print session reports its start, progress, end or cancellation, and
 * through which each firmware-upgrade step reports whether it succeeded, along with its
 * LanroTorResponse.
 */
using System;

namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// Progress of a print or firmware session, implemented by the caller.
    /// </summary>
    public interface IPrinterCallback
    {
        void PrintStart();

        void PrintProgressUpdate(int progress);

        /// <summary>
        /// Ends the session; success and exception come together, so one method reports both
        /// outcomes.
        /// </summary>
        void PrintOver(bool success, Exception exception);

        void PrintCanceled();

        void firmwareUpgradeGetVersion(bool success, LanroTorResponse response);

        void firmwareUpgradeCheckUpgrade(bool success, LanroTorResponse response);

        void firmwareUpgradeRestartExecute(bool success, LanroTorResponse response);

        void firmwareUpgradePackageExecute(bool success, LanroTorResponse response);
    }
}
