/*
 * Frame that carries command data, with three constructors: one always escapes the data, one
 * escapes only when isEscaped is false, and one does the same but fixes the type to 'P'. Escaping
 * maps each byte from 0x00 to 0x19 to 0x1A followed by 0x40 plus the byte, the same rule as
 * Session.filterCommandByte. Each constructor sets every field, including format, before computing
 * the CRC, because the CRC covers the format bytes.
 */
using System.Collections.Generic;
using XT3000PrinterLibrary.Commands.CommonCommand;
using XT3000PrinterLibrary.Commands.Exceptions;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
	public class SessionPrintTransactionPackage : TransactionPackage
    {

        /**
         * 对数据部分的所有的0x00-0x19的数据进行转换，数据转换成0x1A + (0x40 + byte)
         */
        public SessionPrintTransactionPackage(byte[] dst, byte[] src, byte type, byte seq, byte[] format)
        {
            this.dst = dst;
            this.src = src;
            this.type = type;
            this.seq = seq;
            // If the escaped data exceeds 2048 bytes, FormatSizeTooLargeException is thrown.
            this.format = escapeFormat(format);
            this.crc = computeCRC();
        }

        public SessionPrintTransactionPackage(byte[] dst, byte[] src, byte type, byte seq, byte[] format, bool isEscaped)
        {
            this.dst = dst;
            this.src = src;
            this.type = type;
            this.seq = seq;
            if (isEscaped)
            {
                // When isEscaped is true, the caller must pass data that is already escaped; only
                // its length is checked.
                checkFormat(format);
                this.format = format;
            }
            else
            {
                this.format = escapeFormat(format);
            }
            this.crc = computeCRC();
        }

        /**
         * 用于发送图片的数据包
         */
        public SessionPrintTransactionPackage(byte[] dst, byte[] src, byte seq, byte[] format, bool isEscaped)
        {
            this.dst = dst;
            this.src = src;
            this.type = TransactionPackage.SESSION_PRINT_TYPE;
            this.seq = seq;
            if (isEscaped)
            {
                // checkFormat allows up to MAX_FORMAT_LENGTH (2048) bytes, a higher limit than the
                // 2032 that Session enforces; a null format fails on .Length there.
                checkFormat(format);
                this.format = format;
            }
            else
            {
                this.format = escapeFormat(format);
            }
            this.crc = computeCRC();
        }

        private byte[] escapeFormat(byte[] format)
        {
            // A null format stays null, so the frame is built with no data.
            if (format == null )
            {
                return null;
            }
            List<byte> list = new List<byte>();
            for (int i = 0; i < format.Length; i++)
            {
                // For example, 0x00 becomes 0x1A 0x40 and 0x19 becomes 0x1A 0x59; 0x1A and every
                // byte above it are copied unchanged.
                if (format[i] >= 0 && format[i] <= 25)
                {
                    list.Add(26);
                    list.Add((byte)(64 + format[i]));
                }
                else
                {
                    list.Add(format[i]);
                }
            }
            // The limit applies to the escaped length, so input of nearly 2048 bytes that contains
            // control bytes can fail here.
            if (list.Count > MAX_FORMAT_LENGTH)
            {
                throw new FormatSizeTooLargeException(ExceptionTypeDefinition.FORMAT_LENGTH_TOO_LARGE_MASSAGE, ExceptionTypeDefinition.FORMAT_LENGTH_TOO_LARGE_CODE);
            }

            return list.ToArray();
        }

        private void checkFormat(byte[] format)
        {
            if (format.Length > MAX_FORMAT_LENGTH)
            {
                throw new FormatSizeTooLargeException(ExceptionTypeDefinition.FORMAT_LENGTH_TOO_LARGE_MASSAGE, ExceptionTypeDefinition.FORMAT_LENGTH_TOO_LARGE_CODE);
            }
        }
    }
}
