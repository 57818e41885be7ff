/*
 * Parses a received frame into the fields of TransactionPackage using a fixed layout: SOH, a
 * 3-byte destination, a 3-byte source, type, sequence, STX, a variable format, ETX, a 4-byte CRC
 * and EOT. The format is whatever the frame holds beyond the 16 fixed bytes. Marker bytes and the
 * CRC are copied as received, without checks.
 */
using System.Linq;
using XT3000PrinterLibrary.Commands.Exceptions;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public class ResponseTransactionPackage : TransactionPackage
    {
        public ResponseTransactionPackage(byte[] bytes)
        {
            // Frames shorter than 16 bytes throw; a null array fails on .Length before this check.
            if (bytes.Length < PACKAGE_SIZE_WITHOUT_FORMAT)
            {
                throw new ResponseSizeInvalidException(ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_MESSAGE, ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_CODE);
            }

            this.soh = bytes[0];
            this.dst = BoxUtil.boxedByteArray(bytes.Skip(1).Take(3).ToArray());
            this.src = BoxUtil.boxedByteArray(bytes.Skip(4).Take(3).ToArray());
            this.type = bytes[7];
            this.seq = bytes[8];
            this.stx = bytes[9];

            if (bytes.Length == PACKAGE_SIZE_WITHOUT_FORMAT)
            {
                // A frame of exactly 16 bytes has no format, so format stays null and getBytes
                // leaves it out.
                this.format = null;
                this.etx = bytes[10];

                this.crc = BoxUtil.boxedByteArray(bytes.Skip(11).Take(4).ToArray());
                this.eot = bytes[15];
            }
            else
            {
                // For example, a 20-byte frame has formatCount 4: the format is bytes 10–13, ETX
                // is byte 14, the CRC is bytes 15–18 and EOT is byte 19.
                int formatCount = bytes.Length - PACKAGE_SIZE_WITHOUT_FORMAT;
                this.format = BoxUtil.boxedByteArray(bytes.Skip(10).Take(formatCount).ToArray());
                this.etx = bytes[10 + formatCount];
                this.crc = BoxUtil.boxedByteArray(bytes.Skip(11 + formatCount).Take(4).ToArray());
                this.eot = bytes[15 + formatCount];
            }
        }
    }
}
