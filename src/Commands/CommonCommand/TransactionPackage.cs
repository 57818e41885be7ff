/*
 * Base for every frame in the session protocol; it holds the fields in wire order and turns them
 * into bytes. getBytes writes SOH, destination, source, type, sequence, STX, the optional format,
 * ETX, CRC and EOT. computeCRC covers the fields from destination through ETX, leaving out SOH,
 * the CRC and EOT. Subclasses set the fields in their constructors and then store computeCRC's
 * result, so any later change to a covered field needs setCrc(computeCRC()) again, as Session does
 * after changing a type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using XT3000PrinterLibrary.Utils;
using System.Linq;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public abstract class TransactionPackage
    {
        /// <summary>
        /// Upper bound on a frame's format bytes; Session subtracts PACKAGE_SIZE_WITHOUT_FORMAT
        /// from it to get its chunk size.
        /// </summary>
        public static int MAX_FORMAT_LENGTH = 2048;

        public static byte SESSION_START_TYPE = (byte)'I';

        public static byte SESSION_PRINT_TYPE = (byte)'P';

        public static byte SESSION_LABEL_END_TYPE = (byte)'E';

        public static byte SESSION_OVER_TYPE = (byte)'O';

        /// <summary>
        /// Response types, stored as the int values of their characters.
        /// </summary>
        public static int RESPONSE_YES_TYPE = 'A';

        public static int RESPONSE_NO_TYPE = 'N';

        public static int RESPONSE_HS_TYPE = 'S';

        /// <summary>
        /// 1 + 3 + 3 + 1 + 1 + 1 + 1 + 4 + 1 = 16, when the destination and source are 3 bytes and
        /// the CRC is 4, as ResponseTransactionPackage assumes.
        /// </summary>
        public static int PACKAGE_SIZE_WITHOUT_FORMAT = 16;

        /// <summary>
        /// Session.nextSeq wraps the sequence digit back to '0' after this value.
        /// </summary>
        public static byte MAX_SEQ = (byte)'9';

        public static String HS_FORMAT_STRING = "^XA~HS^XZ";

        /// <summary>
        /// The framing bytes SOH, STX, ETX and EOT default to 0x01 through 0x04;
        /// ResponseTransactionPackage overwrites them with the received values.
        /// </summary>
        protected byte soh = 0x01;
        protected byte[] dst;
        protected byte[] src;
        protected byte type;
        protected byte seq;
        protected byte stx = 0x02;
        protected byte[] format;
        protected byte etx = 0x03;
        protected byte[] crc;
        protected byte eot = 0x04;

        public byte[] getBytes()
        {
            List<byte> list = new List<byte>();

            list.Add(soh);
            // dst, src and crc must be set before this call, because List.AddRange throws
            // ArgumentNullException on null.
            list.AddRange(dst);
            list.AddRange(src);
            list.Add(type);
            list.Add(seq);
            list.Add(stx);
            if (format != null )
            {
                list.AddRange(format);
            }
            list.Add(etx);
            list.AddRange(crc);
            list.Add(eot);

            return list.ToArray();
        }

        public byte[] computeCRC()
        {
            List<byte> list = new List<byte>();
            list.AddRange(dst);
            list.AddRange(src);
            list.Add(type);
            list.Add(seq);
            list.Add(stx);
            if (format != null )
            {
                list.AddRange(format);
            }
            list.Add(etx);
            // The CRC result is turned into lowercase hex text and stored as that text's UTF-8
            // bytes, not as raw CRC bytes.
            return BoxUtil.boxedByteArray(Encoding.UTF8.GetBytes(bytesToHexString(CRCUtil.CRC16_CCITT(list.ToArray()))));
        }

        /***
         * byte数组转换为16进制字符串
         * @param src byte数组
         * @return 16进制字符串
         */
        public String bytesToHexString(byte[] src)
        {
            StringBuilder stringBuilder = new StringBuilder("");
            // Returns null, not an empty string, for null or empty input.
            if (src == null || src.Length == 0)
            {
                return null;
            }
            for (int i = 0; i < src.Length; i++)
            {
                int v = src[i] & 0xFF;
                // "x2" gives two lowercase digits; for example, 0x0A becomes "0a".
                String hv = (v.ToString("x2")) + "";
                if (hv.Length < 2)
                {
                    stringBuilder.Append(0);
                }
                stringBuilder.Append(hv);
            }
            return stringBuilder.ToString();
        }

        public byte getSoh()
        {
            return soh;
        }

        public void setSoh(byte soh)
        {
            this.soh = soh;
        }

        public byte[] getDst()
        {
            return dst;
        }

        public void setDst(byte[] dst)
        {
            this.dst = dst;
        }

        public byte[] getSrc()
        {
            return src;
        }

        public void setSrc(byte[] src)
        {
            this.src = src;
        }

        public byte getType()
        {
            return type;
        }

        public void setType(byte type)
        {
            this.type = type;
        }

        public byte getSeq()
        {
            return seq;
        }

        public void setSeq(byte seq)
        {
            this.seq = seq;
        }

        public byte getStx()
        {
            return stx;
        }

        public void setStx(byte stx)
        {
            this.stx = stx;
        }

        public byte[] getFormat()
        {
            return format;
        }

        public void setFormat(byte[] format)
        {
            this.format = format;
        }

        public byte getEtx()
        {
            return etx;
        }

        public void setEtx(byte etx)
        {
            this.etx = etx;
        }

        public void setCrc(byte[] crc)
        {
            this.crc = crc;
        }

        public byte[] getCrc()
        {
            return crc;
        }

        public byte getEot()
        {
            return eot;
        }

        public void setEot(byte eot)
        {
            this.eot = eot;
        }
    }
}
