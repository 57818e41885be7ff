/*
 * Contract for sending one transaction package and returning a package as the result.
 */
namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public interface CommunicationModule
    {
        TransactionPackage sendTransactionPackage(TransactionPackage transactionPackage);
    }
}
