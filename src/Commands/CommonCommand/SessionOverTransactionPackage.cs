/*
 * Builds the frame that ends a session: type 'O', the caller's sequence byte and no format, with a
 * CRC computed over those fields at construction.
 */
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public class SessionOverTransactionPackage : TransactionPackage
    {
        // SESSION_OVER_TYPE = byte('O');
        public SessionOverTransactionPackage(byte[] dst, byte[] src, byte seq)
        {
            this.dst = dst;
            this.src = src;
            this.type = TransactionPackage.SESSION_OVER_TYPE;
            this.seq = seq;
            this.format = null;
            this.crc = computeCRC();
        }
    }
}
