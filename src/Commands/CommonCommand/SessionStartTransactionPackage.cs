/*
 * Builds the frame that opens a session: type 'I', sequence '0' and no format, with a CRC computed
 * over those fields at construction.
 */
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public class  SessionStartTransactionPackage : TransactionPackage
    {
        // SESSION_START_TYPE = (byte)'I'
        public SessionStartTransactionPackage(byte[] dst, byte[] src)
        {
            this.dst = dst;
            this.src = src;
            this.type = TransactionPackage.SESSION_START_TYPE;
            // The sequence is fixed at '0', matching the counter reset in
            // Session.getStartTransactionPackage.
            this.seq = (byte)'0';
            this.format = null;
            this.crc = computeCRC();
        }
    }
}
