/*
 * Builds a "GF" command that carries a bitmap as ASCII hex, one bit per pixel. Either constructor
 * sets the hex digit table, converts the image with bitmapToData (which also fills the byte
 * counts), and only then calls createCommand, so the counts in the text match the data. The path
 * constructor loads the file itself and disposes its bitmap after conversion; the Bitmap
 * constructor leaves disposing to the caller. The command text is the prefix, "GF", the
 * compression value, then B, C, D and the hex data, separated by commandSeparator.
 */
using System;
using System.Text;
using XT3000PrinterLibrary.Utils;
using XT3000PrinterLibrary.Commands.Exceptions;
using System.Drawing;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public class CommandGF : CommandAbstract
    {
        private const string commandType = "GF";//当前命令类型
        private const string defaultName = "UNKNOWN";//删除名称

        private char[] hexArray;
        private int valueB;//入参值B
        private int valueC;//入参值C
        private int valueD;//入参值D
        private string data;
        private Bitmap bitmap;
        private string filePath = null;
        /// <summary>
        /// Both constructors overwrite this with their argument, so "A" holds only until
        /// construction. A null argument is appended as nothing by StringBuilder.
        /// </summary>
        private String compression = "A";//默认压缩方式A

        /// <summary>
        /// Bytes of the image (B), bytes per row (D) and the image as ASCII hex.
        /// </summary>
        internal int TotalBytes => valueB;
        internal int BytesPerRow => valueD;
        internal string Data => data;

        public CommandGF(string filePath, string compression)
        {
            this.compression = compression;
            // Must be set before bitmapToData, which maps each 4-bit group to a digit through this
            // table.
            hexArray = new char[]{
            '0', '1', '2', '3', '4', '5', '6', '7', '8',
            '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };

            if (String.IsNullOrEmpty(filePath))
            {
                throw new CommandGFFilePathException(ExceptionTypeDefinition.COMMAND_GF_FILE_PATH_IS_NULL_MESSAGE, ExceptionTypeDefinition.COMMAND_GF_FILE_PATH_IS_NULL_CODE);
            }

            this.filePath = filePath;
            // Bitmap's constructor throws for a missing or unreadable file, so that failure
            // surfaces here as the framework exception.
            Bitmap bitmap = new Bitmap(filePath);
            if (bitmap == null)
            {
                throw new CommandGFCreateException(ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_MESSAGE, ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_CODE);
            }
            this.bitmap = bitmap;
            this.data = bitmapToData(this.bitmap);
            // The bitmap opened here is needed only for its data, so the file is released now.
            bitmap.Dispose();
            createCommand();

        }
        public CommandGF(Bitmap resourceBitmap, string compression)
        {
            this.compression = compression;
            hexArray = new char[]{
            '0', '1', '2', '3', '4', '5', '6', '7', '8',
            '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };


            if (resourceBitmap == null)
            {
                throw new CommandGFCreateException(ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_MESSAGE, ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_CODE);
            }
            // The caller's bitmap is read and kept but not disposed; ownership stays with the
            // caller.
            this.bitmap = resourceBitmap;
            this.data = this.bitmapToData(resourceBitmap);
            createCommand();
        }

        public override void createCommand()
        {
            //拼接命令
            StringBuilder sb = new StringBuilder();
            sb.Append(commandPrefix);
            sb.Append(commandType);
            sb.Append(compression);
            sb.Append(commandSeparator);
            sb.Append(valueB);//指定图像数据的字节数

            sb.Append(commandSeparator);
            // bitmapToData sets C equal to B, so both count fields carry the same number.
            sb.Append(valueC);//将使用此处所选择的所有数据的字节数来填充图像数据

            sb.Append(commandSeparator);
            sb.Append(valueD);//指定图像的总宽度（以字节为单位）

            sb.Append(commandSeparator);
            sb.Append(data);//指定ASCII十六进制形式的图像数据的开头
            commandValue = sb.ToString();
        }

        private string bitmapToData(Bitmap bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            // Bytes per row round the width up to whole bytes; for example, width 10 gives D 2,
            // and with height 3 gives B 6.
            valueD = (width + 7) / 8;
            valueB = valueD * height;
            valueC = valueB;

            // Padding bits fill out the last byte of each row. Width 10 gives extra 6 and suffix
            // "000000", so each row has 16 bits. extra is at most 7, which matches the length of
            // the seven-character string.
            int extra = valueD * 8 - width;
            string suffix = "";

            if (extra > 0)
            {
                suffix = "0000000".Substring(0, extra);
            }
            StringBuilder buffer = new StringBuilder();
            for (int y = 0; y < height; y++)
            {
                StringBuilder rowBits = new StringBuilder();
                for (int x = 0; x < width; x++)
                {
                    Color color = bitmap.GetPixel(x, y);
                    // A pixel is set when its weighted luminance, truncated to an int, is at most
                    // 95 and its alpha is above 51. For example, opaque black gives 0 and is set,
                    // while opaque grey (128,128,128) gives 128 and is not.
                    if ((int)(color.R * 0.3f + color.G * 0.59f + color.B * 0.11f) <= 95 && color.A > 51)
                    {
                        rowBits.Append('1');
                    }
                    else
                    {
                        rowBits.Append('0');
                    }
                }
                rowBits.Append(suffix);
                string rowBitString = rowBits.ToString();
                // There are two hex digits per row byte, each built from the next four bits; for
                // example, "1010" becomes 'A'. The whole string has 2 × B characters.
                int length = valueD * 2;//需要轉換為16進制字符串的數組長度
                for (int i = 0; i < length; i++)
                {
                    int start = i * 4;
                    string nibble = rowBitString.Substring(start, 4);
                    buffer.Append(hexArray[Convert.ToInt16(nibble, 2)]);
                }
            }
            return buffer.ToString();
        }

    }
}
