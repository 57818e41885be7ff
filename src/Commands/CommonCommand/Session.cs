/*
 * Builds the byte frames of one print session with the printer. Construction fixes the destination
 * as "001" and takes a three-byte source from the clock. getStartTransactionPackage resets the
 * sequence counter and returns the start frame. The create methods turn command text into print
 * frames that each take the next sequence digit, and getOverTransactionPackage gives the closing
 * frame the next digit too. Command data is UTF-8 encoded, escaped once by filterCommandByte and
 * cut into pieces of at most oneFormatSize bytes, which are passed on as already escaped. All
 * these calls share the sequence counter, so frames must be built in the order they are sent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using XT3000PrinterLibrary.Commands.Exceptions;
using XT3000PrinterLibrary.Utils;
using System.Linq;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public class Session
    {
        private String TAG = "Session";
        
        private byte[] DST;

        private byte[] SRC;

        private Encoding UTF_8 = Encoding.UTF8;

        /// <summary>
        /// Holds the ASCII digit of the last sequence number handed out; it starts at '0', the
        /// start frame's own digit.
        /// </summary>
        private byte packageSeq = (byte)'0';

        /// <summary>
        /// The number of data bytes per frame: 2048 − 16 = 2032.
        /// </summary>
        private int oneFormatSize = TransactionPackage.MAX_FORMAT_LENGTH - TransactionPackage.PACKAGE_SIZE_WITHOUT_FORMAT;

        public Session()
        {
            DST = BoxUtil.boxedByteArray(UTF_8.GetBytes("001"));
            generateSRC();
        }

        public byte[] getStartTransactionPackage()
        {
            // Resetting the counter here means the first data frame after a start frame takes '1'.
            packageSeq = (byte)'0';
            SessionStartTransactionPackage transactionPackage = new SessionStartTransactionPackage(DST, SRC);
            return transactionPackage.getBytes();
        }

        public byte[] getOverTransactionPackage()
        {
            SessionOverTransactionPackage overTransactionPackage = new SessionOverTransactionPackage(DST, SRC, nextSeq());
            return overTransactionPackage.getBytes();
        }

        public List<SessionPrintTransactionPackage> createPackageList(String commandData)
        {
            if (String.IsNullOrEmpty(commandData) )
            {
                throw new FormatIsNullException(ExceptionTypeDefinition.FORMAT_IS_NULL_MASSAGE, ExceptionTypeDefinition.FORMAT_IS_NULL_CODE);
            }
            byte[] commandFormat = BoxUtil.boxedByteArray(UTF_8.GetBytes(commandData.Replace("\\s*", "")));
            return createPackages(commandFormat);
        }


        public List<SessionPrintTransactionPackage> createPrintImagePackageList(String commandData)
        {
            if (String.IsNullOrEmpty(commandData) )
            {
                throw new FormatIsNullException(ExceptionTypeDefinition.FORMAT_IS_NULL_MASSAGE, ExceptionTypeDefinition.FORMAT_IS_NULL_CODE);
            }
            byte[] commandFormat = BoxUtil.boxedByteArray(UTF_8.GetBytes(commandData.Replace("\\s*", "")));
            // createPrintImagePackages keeps every frame as a print frame and adds no label-end
            // frame.
            return createPrintImagePackages(commandFormat);
        }

        public SessionPrintTransactionPackage createOnePackage(String commandData, byte packageType)
        {
            if (String.IsNullOrEmpty(commandData))
            {
                throw new FormatIsNullException(ExceptionTypeDefinition.FORMAT_IS_NULL_MASSAGE, ExceptionTypeDefinition.FORMAT_IS_NULL_CODE);
            }

            byte[] commandFormat = BoxUtil.boxedByteArray(UTF_8.GetBytes(commandData.Replace("\\s*", "")));
            
            // The size limit is checked after escaping, because escaping can double the byte
            // count. For example, 1200 bytes that are all control bytes become 2400 bytes and
            // throw.
            byte[] tempCommandFormat = filterCommandByte(commandFormat);

            if (tempCommandFormat.Length > oneFormatSize)
            {
                throw new FormatSizeTooLargeException(ExceptionTypeDefinition.FORMAT_LENGTH_TOO_LARGE_MASSAGE, ExceptionTypeDefinition.FORMAT_LENGTH_TOO_LARGE_CODE);
            }

            // isEscaped=true stops the frame from escaping the bytes a second time.
            return new SessionPrintTransactionPackage(DST, SRC, packageType, nextSeq(), tempCommandFormat, true);

        }

        public SessionPrintTransactionPackage createOnePackageNoDisguise(String commandData, byte packageType)
        {
            if (String.IsNullOrEmpty(commandData) )
            {
                throw new FormatIsNullException(ExceptionTypeDefinition.FORMAT_IS_NULL_MASSAGE, ExceptionTypeDefinition.FORMAT_IS_NULL_CODE);
            }
            // No escaping is applied here, so bytes 0x00–0x19 go into the frame unchanged, and the
            // size check applies to the raw bytes.
            byte[] commandFormat = BoxUtil.boxedByteArray(UTF_8.GetBytes(commandData.Replace("\\s*", "")));

            if (commandFormat.Length > oneFormatSize)
            {
                throw new FormatSizeTooLargeException(ExceptionTypeDefinition.FORMAT_LENGTH_TOO_LARGE_MASSAGE, ExceptionTypeDefinition.FORMAT_LENGTH_TOO_LARGE_CODE);
            }
            return new SessionPrintTransactionPackage(DST, SRC, packageType, nextSeq(), commandFormat, true);
        }

        public int getOneFormatSize()
        {
            return oneFormatSize;
        }

        private void generateSRC()
        {
            DateTime dt = DateTime.Now;
            // The last three characters of this format are the last digit of the minute and the
            // two digits of the seconds; for example, 14:35:27 gives "527".
            String date = dt.ToString("yyyy-MM-dd HHmmss");
            date = date.Substring(date.Length - 3);
            SRC = BoxUtil.boxedByteArray(UTF_8.GetBytes(date));
        }

        private List<SessionPrintTransactionPackage> createPackages(byte[] commandFormat)
        {
            if (commandFormat == null )
            {
                return null;
            }
            int start = 0;
            int end = 0;
            byte seq;
            byte[] tempCommandFormat =filterCommandByte(commandFormat);

            List<SessionPrintTransactionPackage> packages = new List<SessionPrintTransactionPackage>();
            do
            {
                // Each piece is at most 2032 bytes. For example, 5000 escaped bytes give pieces of
                // 2032, 2032 and 936 bytes, with sequence digits continuing from the shared
                // counter.
                end = Math.Min(start + oneFormatSize, tempCommandFormat.Length);
                byte[] format = tempCommandFormat.ToList().GetRange(start, end - start).ToArray();
                seq = nextSeq();
                // Every frame is a print frame; only the last one is marked as the label end below.
                packages.Add(new SessionPrintTransactionPackage(DST, SRC, TransactionPackage.SESSION_PRINT_TYPE, seq, format, true));
                start = end;
            } while (start < tempCommandFormat.Length);

            //标记最后一个数据包
            packages[packages.Count - 1].setType(TransactionPackage.SESSION_LABEL_END_TYPE);
            // The type is part of the CRC input, so the CRC must be recomputed after the last
            // frame's type changes to 'E'. A label that fits in one frame gets just that single
            // 'E' frame.
            packages[packages.Count - 1].setCrc(packages[packages.Count - 1].computeCRC());
            return packages;
        }




        private List<SessionPrintTransactionPackage> createPrintImagePackages(byte[] commandFormat)
        {
            if (commandFormat == null )
            {
                return null;
            }
            int start = 0;
            int end = 0;
            byte seq;
            byte[] tempCommandFormat = filterCommandByte(commandFormat);

            List<SessionPrintTransactionPackage> packages = new List<SessionPrintTransactionPackage>();
            do
            {
                end = Math.Min(start + oneFormatSize, tempCommandFormat.Length);
                byte[] format = tempCommandFormat.ToList().GetRange(start, end - start).ToArray();
                seq = nextSeq();
                packages.Add(new SessionPrintTransactionPackage(DST, SRC, TransactionPackage.SESSION_PRINT_TYPE, seq, format, true));
                start = end;
            } while (start < tempCommandFormat.Length);
            
            return packages;
        }

        public byte[] filterCommandByte(byte[] commandFormat)
        {
            List<byte> tempList = new List<byte>();
            for (int i = 0; i < commandFormat.Length; i++)
            {
                // Each byte from 0x00 to 0x19 becomes 0x1A followed by 0x40 plus the byte; for
                // example, CR (0x0D) becomes 0x1A 0x4D.
                if (commandFormat[i] >= 0 && commandFormat[i] <= 25)
                {
                    tempList.Add(26);
                    tempList.Add((byte)(64 + commandFormat[i]));
                }
                else
                {
                    tempList.Add(commandFormat[i]);
                }
            }
            return tempList.ToArray();
        }

        private byte nextSeq()
        {
            // The counter runs from '1' through '9' and then wraps to '0'. From '9' (57), (57 + 1)
            // % 58 is 0, which the next line maps to '0' (48); from '0', (48 + 1) % 58 gives '1'.
            int next = (packageSeq + 1) % (TransactionPackage.MAX_SEQ + 1);
            byte[] bytes = BitConverter.GetBytes(next != 0 ? next : '0');
            packageSeq = bytes[0];
            return packageSeq;
        }

    }
}
