using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// Advertisement record
    /// </summary>
    public class AdRecord
    {
        /// <summary>
        /// Flags
        /// </summary>
        public const int TYPE_FLAGS = 0x01;
        /// <summary>
        /// UUID include
        /// </summary>
        public const int TYPE_UUID16_INC = 0x02;
        /// <summary>
        /// UUID
        /// </summary>
        public const int TYPE_UUID16 = 0x03;
        /// <summary>
        /// 32UUID include
        /// </summary>
        public const int TYPE_UUID32_INC = 0x04;
        /// <summary>
        /// 32bit UUID
        /// </summary>
        public const int TYPE_UUID32 = 0x05;
        /// <summary>
        /// 128UUID include
        /// </summary>
        public const int TYPE_UUID128_INC = 0x06;
        /// <summary>
        /// 128 bit UUID
        /// </summary>
        public const int TYPE_UUID128 = 0x07;
        /// <summary>
        /// Short Name
        /// </summary>
        public const int TYPE_NAME_SHORT = 0x08;
        /// <summary>
        /// Complete Name
        /// </summary>
        public const int TYPE_NAME = 0x09;
        /// <summary>
        /// Transmit Power
        /// </summary>
        public const int TYPE_TRANSMITPOWER = 0x0A;
        /// <summary>
        /// Connection Interval
        /// </summary>
        public const int TYPE_CONNINTERVAL = 0x12;
        /// <summary>
        /// Service Data
        /// </summary>
        public const int TYPE_SERVICEDATA = 0x16;
        /// <summary>
        /// Custom Data
        /// </summary>
        public const int TYPE_CUSTOMDATA = 0xFF;

        /// <summary>
        /// The fields hold the stored length, the AD type and the data that follows the type byte.
        /// </summary>
        private int _length;
        private int _type;
        private byte[] _data;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="length"></param>
        /// <param name="type"></param>
        /// <param name="data"></param>
        public AdRecord(int length, int type, byte[] data)
        {
            this._length = length;
            this._type = type;
            this._data = data;
        }

        /// <summary>
        /// Get the length of record
        /// </summary>
        /// <returns></returns>
        public int GetLength()
        {
            return this._length;
        }

        /// <summary>
        /// Get the AD type
        /// </summary>
        /// <returns></returns>
        public int GetAdType()
        {
            return this._type;
        }

        /// <summary>
        /// Converts the AD type to string directly
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // UUID32 and UUID128 types have no name here and fall through to the Unknown text.
            switch (this._type)
            {
                case AdRecord.TYPE_FLAGS:
                    return "Flags";
                case AdRecord.TYPE_NAME_SHORT:
                case AdRecord.TYPE_NAME:
                    return "Name";
                case AdRecord.TYPE_UUID16_INC:
                case AdRecord.TYPE_UUID16:
                    return "UUIDs";
                case AdRecord.TYPE_TRANSMITPOWER:
                    return "Transmit Power";
                case AdRecord.TYPE_CONNINTERVAL:
                    return "Connect Interval";
                case AdRecord.TYPE_SERVICEDATA:
                    return "Service Data";
                case AdRecord.TYPE_CUSTOMDATA:
                    return "Custom Data";
                default:
                    return "Unknown Structure: " + this._type;
            }
        }

        /// <summary>
        /// Parse the Scan Record
        /// </summary>
        /// <param name="scanRecord"></param>
        /// <returns></returns>
        public static List<AdRecord> ParseScanRecord(byte[] scanRecord)
        {
            // The record is a sequence of length-type-data groups. The length byte counts the type
            // byte plus the data.
            List<AdRecord> records = new List<AdRecord>();
            int index = 0;
            while (index < scanRecord.Length)
            {
                int length = scanRecord[index++];
                // A zero length or a zero type ends parsing early, so any padding after it is
                // ignored; so does a length byte that is the last byte of the record.
                if (length == 0 || index >= scanRecord.Length)
                {
                    break;
                }
                int type = scanRecord[index] & 0xFF;
                if (type == 0)
                {
                    break;
                }
                // The data runs from just after the type byte up to index + length, so it holds
                // length - 1 bytes.
                byte[] data = Utils.DataTransferHelper.SubArray(scanRecord, (index + 1), (index + length));
                records.Add(new AdRecord(length, type, data));
                // Advancing by length skips the type byte and the data, which leaves index on the
                // next length byte.
                index += length;
            }

            return records;
        }

        /// <summary>
        /// Custom Data
        /// </summary>
        /// <returns></returns>
        public bool IsCustomDataRecord()
        {
            return this._type == AdRecord.TYPE_CUSTOMDATA;
        }

        /// <summary>
        /// Flags
        /// </summary>
        /// <returns></returns>
        public bool IsFlagsRecord()
        {
            return this._type == AdRecord.TYPE_FLAGS ;
        }

        /// <summary>
        /// Name
        /// </summary>
        /// <returns></returns>
        public bool IsNameRecord()
        {
            if ((this._type != AdRecord.TYPE_NAME) && (this._type != AdRecord.TYPE_NAME_SHORT))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get Custom Data
        /// </summary>
        /// <returns></returns>
        public byte[] GetCustomData()
        {
            return this._data;
        }

        /// <summary>
        /// Get Name
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            // The name is decoded as ASCII, so any byte above 0x7F turns into '?'.
            return Encoding.ASCII.GetString(this._data);
        }
    }
}
