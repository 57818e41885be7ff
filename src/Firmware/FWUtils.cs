/*
 * Helpers for the firmware update: splitting the payload into fixed-size chunks, printing bytes,
 * and reading the printer mode and serial from a handshake reply's payload text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Firmware
{
    public class FWUtils
    {
        /// <summary>
        /// Makes ceiling(length / size) chunks starting at multiples of size. Example: 5000 bytes
        /// with size 2048 gives 2 + 1 = 3 chunks starting at 0, 2048 and 4096; empty data gives
        /// none.
        /// </summary>
        public static byte[][] ChunkArray(byte[] data, int dataOneTime)
        {
            int i = 0;
            int len = data.Length;
            byte[][] allchunk = new byte[len / dataOneTime + (len % dataOneTime == 0 ? 0 : 1)][];
            for (i = 0; i < len; i += dataOneTime)
            {//循环分组
                allchunk[i / dataOneTime] = DataTransferHelper.SubArray(data, i, i + dataOneTime);
            }
            return allchunk;
        }

        public static string GetStringFromBytes(byte[] bytes)
        {
            var returnStr = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                returnStr += bytes[i] + " ";
            }
            return returnStr;
        }

        /// <summary>
        /// Decodes the payload as UTF-8 and checks the app-mode tags before the boot tags, so a
        /// payload containing both counts as App; with neither it is Invalid.
        /// </summary>
        public static PrinterMode CurrentMode(FWDataPackage resHandShake)
        {
            string resStr = Encoding.UTF8.GetString(resHandShake.ucSourceData);
            if (resStr.IndexOf("GT3000") > -1 || resStr.IndexOf("GT100") > -1)
            {
                Logger.Info("Current mode is App.");
                return PrinterMode.App;
            }
            else if (resStr.IndexOf("BOOT1V") > -1 || resStr.IndexOf("BOOT2V") > -1)
            {
                Logger.Info("Current mode is Boot.");
                return PrinterMode.Boot;
            }
            else
            {
                Logger.Info("Method invoke error, must pass Handshake reponse to it.");
                return PrinterMode.Invalid;
            }
        }

        /// <summary>
        /// Tags are tried in the same order and the first found sets start; its string index is
        /// reused as a byte offset, and 12 bytes after the tag are returned, or null when no tag is
        /// present.
        /// </summary>
        internal static byte[] GetSerial(FWDataPackage resHandShake)
        {
            string resStr = Encoding.UTF8.GetString(resHandShake.ucSourceData);
            int start = 0;
            if ((start = resStr.IndexOf("GT3000")) > -1 ||
                (start = resStr.IndexOf("GT100")) > -1 ||
                (start = resStr.IndexOf("BOOT1V")) > -1 ||
                (start = resStr.IndexOf("BOOT2V")) > -1)
            {
                // The serial follows the model tag, which is five characters for GT100 and six for
                // the others.
                int serialStart = start + (resStr.IndexOf("GT100") == start ? 5 : 6);
                return DataTransferHelper.SubArray(resHandShake.ucSourceData, serialStart, serialStart + 12);
            }
            else
            {
                return null;
            }
        }

    }
}
