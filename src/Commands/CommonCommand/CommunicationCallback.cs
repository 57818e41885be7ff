/*
 * Callback that is handed the sent package when that transaction package times out.
 */
namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public interface CommunicationCallback {
        void transactionPackageTimeout(TransactionPackage transactionPackageSent);
    }

}
