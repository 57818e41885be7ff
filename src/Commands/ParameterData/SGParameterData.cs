/*
 * Builds the SG parameter, a positioned image block. It holds X, Y, W and H as ASCII digit fields,
 * a TYPE byte, the image bytes, a SERIAL byte and a two-byte sum. The constructor stores the
 * fields and calls CompressData, which runs DATA through RLECompressor when TYPE equals
 * Global.TYPE_COMPRESS and otherwise sends it as is. Value must be rebuilt with CompressData after
 * any field changes, since the setters do not touch it.
 */
using System;
using System.Text;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Utils.Constants;


namespace XT3000PrinterLibrary.Commands.ParameterData
{
    public class SGParameterData : AbstractParameterData
    {
        public byte[] X { get; set; }
        public byte[] Y { get; set; }
        public byte[] W { get; set; }
        public byte[] H { get; set; }
        public byte TYPE { get; set; }
        public byte[] DATA { get; set; }
        public byte SERIAL { get; set; }
        public byte SUMH { get; set; }
        public byte SUML { get; set; }

        public int LeftColumnsLastSG { get; set; }

        /// <summary>
        /// SERIAL is not set here, so the first Value is built with SERIAL at 0.
        /// </summary>
        public SGParameterData(byte[] x, byte[] y, byte[] w, byte[] h, byte type, byte[] data)
        {
            X = x;
            Y = y;
            W = w;
            H = h;
            TYPE = type;
            DATA = data;
            Name = CommandConstant.COMMAND_SG;
            CompressData(TYPE == Utils.Global.TYPE_COMPRESS);
        }

        public void CompressData(bool compress)
        {
            if (compress)
            {
                byte[] cData = Compress(DATA);
                // The checksum is the plain sum of every payload byte plus SERIAL; for example,
                // payload 0x10,0x20 with SERIAL 0 gives 48, and only its low two bytes are sent.
                int crc = 0;
                for (int i = 0; i < cData.Length; i++)
                {
                    crc += cData[i];
                }
                crc += SERIAL;
                byte[] crcBytes = Utils.DataTransferHelper.GetLowTwoBytes(crc);
                Logger.Info("Compressed Data Validation Low 2 bytes are:" + crcBytes[1] + "," + crcBytes[0]);
                // Layout: X, Y, W, H and TYPE, each followed by a comma, then the compressed
                // payload with SERIAL directly after it and no comma, then a comma before each
                // checksum byte.
                Value = Utils.DataTransferHelper.MergeByteArray(X, System.Text.Encoding.ASCII.GetBytes(","),
                                    Y, System.Text.Encoding.ASCII.GetBytes(","),
                                    W, System.Text.Encoding.ASCII.GetBytes(","),
                                    H, System.Text.Encoding.ASCII.GetBytes(","),
                                    new byte[] { TYPE }, System.Text.Encoding.ASCII.GetBytes(","),
                                    cData, new byte[] { SERIAL },
                                    System.Text.Encoding.ASCII.GetBytes(","), new byte[] { crcBytes[0] },
                                    System.Text.Encoding.ASCII.GetBytes(","), new byte[] { crcBytes[1] });
            }
            else
            {
                // Same checksum and layout as the compressed branch, only over the raw DATA bytes.
                int crc = 0;
                for (int i = 0; i < DATA.Length; i++)
                {
                    crc += DATA[i];
                }
                crc += SERIAL;
                byte[] crcBytes = Utils.DataTransferHelper.GetLowTwoBytes(crc);
                Logger.Info("Not Compressed Data Validation Low 2 bytes are:" + crcBytes[1] + "," + crcBytes[0]);
                Value = Utils.DataTransferHelper.MergeByteArray(X, System.Text.Encoding.ASCII.GetBytes(","),
                                    Y, System.Text.Encoding.ASCII.GetBytes(","),
                                    W, System.Text.Encoding.ASCII.GetBytes(","),
                                    H, System.Text.Encoding.ASCII.GetBytes(","),
                                    new byte[] { TYPE }, System.Text.Encoding.ASCII.GetBytes(","),
                                    DATA, new byte[] { SERIAL },
                                    System.Text.Encoding.ASCII.GetBytes(","), new byte[] { crcBytes[0] },
                                    System.Text.Encoding.ASCII.GetBytes(","), new byte[] { crcBytes[1] });
            }
        }

        /// <summary>
        /// W and H are parsed from their ASCII digits to give the compressor its row width and row
        /// count; DATA is the source, and the logs show the size before and after.
        /// </summary>
        private byte[] Compress(byte[] data)
        {
            Logger.Info("SG Data size before compress:" + data.Length + "bytes");
            XT3000PrinterLibrary.Commands.Compress.RLECompressor compressor = new XT3000PrinterLibrary.Commands.Compress.RLECompressor(
                                        System.Int32.Parse(System.Text.Encoding.ASCII.GetString(W)),
                                        System.Int32.Parse(System.Text.Encoding.ASCII.GetString(H)),
                                        DATA
                                    );
            byte[] result = compressor.Compress();
            Logger.Info("SG Data size after compress:" + result.Length + "bytes");
            return result;
        }

        public float GetHumanLength()
        {
            // H as a decimal number divided by 8, so "0400" gives 50.
            int lengthDec = System.Int32.Parse(System.Text.Encoding.ASCII.GetString(H));
            return lengthDec / 8f;
        }
    }
}
