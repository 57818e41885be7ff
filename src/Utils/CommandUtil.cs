/*
 * Image helpers that load a bitmap from disk, reduce it to pure black and white, and copy its raw
 * 24-bit pixel rows into a byte array. Get2ValueImageArray feeds the result of
 * ConvertImageTo2Value into BitmapToArray. ConvertImageTo2Value averages each pixel's channels and
 * then thresholds a 3x3 neighbourhood mean. ToGray and ConvertTo2Value are a GetPixel/SetPixel
 * path that rewrites the bitmap passed in rather than making a copy. CheckValueRange clamps an
 * integer into an inclusive range.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;

namespace XT3000PrinterLibrary.Utils
{
    public class CommandUtil
    {
 
        /// <summary>
        /// Clamps into [MIN, MAX]: (15, 0, 10) gives 10 and (-3, 0, 10) gives 0. If MIN exceeds
        /// MAX, a value below MIN returns MIN because that test runs first.
        /// </summary>
        public static int CheckValueRange(int checkValue, int MIN, int MAX)
        {
            if (checkValue < MIN)
            {
                return MIN;
            }
            else if (checkValue > MAX)
            {
                return MAX;
            }
            return checkValue;
        }
        public static Bitmap ReadImageFile(string path)
        {
            Bitmap bitmap = null;
            // A missing file returns null instead of throwing.
            if (!File.Exists(path))
            {
                return bitmap;
            }
            // img supplies only the width, height and pixel format. The pixels come from the bytes
            // read into buffer, and Clone builds a separate bitmap in that format before img is
            // disposed.
            Image img = Image.FromFile(path);
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] buffer = new byte[fs.Length];
            fs.Read(buffer, 0, buffer.Length);
            bitmap = new Bitmap(new MemoryStream(buffer)).Clone(new Rectangle(0, 0, img.Width, img.Height), img.PixelFormat);
            fs.Close();
            img.Dispose();
            return bitmap;
        }
        public static Bitmap ConvertImageTo2Value(Bitmap bmp)
        {
            unsafe
            {
                int rgblen = 3;
                int bmpWidth = bmp.Width;
                int bmpHeight = bmp.Height;
                // 8-bit indexed input comes back as the same object without any thresholding, so a
                // caller cannot assume it gets a new bitmap.
                if (bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                {
                    return bmp;
                }
                // Locking as Format24bppRgb gives three bytes per pixel whatever the source
                // format. The three bytes are averaged, so their channel order does not matter.
                var data = bmp.LockBits(new Rectangle(0, 0, bmpWidth, bmpHeight), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                byte* ptr = (byte*)(void*)data.Scan0;
                byte[,] vSrc = new byte[bmpWidth, bmpHeight];
                // offset is the padding at the end of each row, where Stride runs past width * 3.
                // Skipping it leaves ptr at the start of the next row.
                int offset = data.Stride - bmpWidth * rgblen;
                for (int y = 0; y < bmpHeight; ++y)
                {
                    for (int x = 0; x < bmpWidth; ++x)
                    {
                        vSrc[x, y] = (byte)((*ptr + ptr[1] + ptr[2]) / 3);
                        ptr += rgblen;
                    }
                    ptr += offset;
                }
                bmp.UnlockBits(data);

                Bitmap bitmap = new Bitmap(bmpWidth, bmpHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                var data2 = bitmap.LockBits(new Rectangle(0, 0, bmpWidth, bmpHeight), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                ptr = (byte*)(void*)data2.Scan0;
                offset = data2.Stride - bmpWidth * rgblen;
                for (int y = 0; y < bmpHeight; ++y)
                {
                    // Each output pixel is set to 255 in all three channels when its 3x3
                    // neighbourhood mean in vSrc is above 120, and to 0 otherwise. vSrc still
                    // holds the source values, so pixels already written never affect later ones.
                    for (int x = 0; x < bmpWidth; ++x)
                    {
                        *ptr = (ptr[1] = ptr[2] = GetAverageColor(vSrc, x, y, bmpWidth, bmpHeight) > 120 ? (byte)255 : (byte)0);
                        ptr += rgblen;
                    }
                    ptr += offset;
                }

                bitmap.UnlockBits(data2);

                return bitmap;
            }
        }

        /// <summary>
        /// Returns the integer mean of the 3x3 block centred on (x, y), counting any neighbour
        /// outside the w-by-h bounds as 255. At corner (0, 0) of an all-black image, four in-bounds
        /// zeros plus five 255s give 1275 / 9 = 141, which is above the 120 threshold, so that
        /// pixel turns white.
        /// </summary>
        public static byte GetAverageColor(byte[,] vSource, int x, int y, int w, int h)
        {
            byte center = vSource[x, y];
            int left;
            if (x != 0)
            {
                left = vSource[x - 1, y];
            }
            else
            {
                left = 255;
            }
            int sum = center + left;
            int upperLeft;
            if ((x != 0) && (y != 0))
            {
                upperLeft = vSource[x - 1, y - 1];
            }
            else
            {
                upperLeft = 255;
            }
            sum += upperLeft;
            int lowerLeft;
            if ((x != 0) && (y != h - 1))
            {
                lowerLeft = vSource[x - 1, y + 1];
            }
            else
            {
                lowerLeft = 255;
            }
            sum += lowerLeft;
            int above;
            if (y != 0)
            {
                above = vSource[x, y - 1];
            }
            else
            {
                above = 255;
            }
            sum += above;
            int below;
            if (y != h - 1)
            {
                below = vSource[x, y + 1];
            }
            else
            {
                below = 255;
            }
            sum += below;
            int right;
            if (x != w - 1)
            {
                right = vSource[x + 1, y];
            }
            else
            {
                right = 255;
            }
            sum += right;
            int upperRight;
            if ((x != w - 1) && (y != 0))
            {
                upperRight = vSource[x + 1, y - 1];
            }
            else
            {
                upperRight = 255;
            }
            sum += upperRight;
            int lowerRight;
            if ((x != w - 1) && (y != h - 1))
            {
                lowerRight = vSource[x + 1, y + 1];
            }
            else
            {
                lowerRight = 255;
            }
            return (byte)((sum + lowerRight) / 9);
        }

        /// <summary>
        /// Copies the locked 24-bit pixel memory row by row, including each row's padding, so the
        /// length is Stride * Height rather than Width * 3 * Height. img_stride gives the caller
        /// the real row length. Any exception returns null, and img_stride stays -1 if the failure
        /// comes before the lock succeeds.
        /// </summary>
        public static byte[] BitmapToArray(Bitmap bitmap, out int img_stride)
        {
            img_stride = -1;
            try
            {
                Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);//生成图像区域
                System.Drawing.Imaging.BitmapData bmpData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);//锁定图像区域并且锁定内存
                IntPtr ptr = bmpData.Scan0;
                img_stride = bmpData.Stride;
                int bytes = bmpData.Stride * bitmap.Height;
                byte[] arrayResult = new byte[bytes];
                System.Runtime.InteropServices.Marshal.Copy(ptr, arrayResult, 0, bytes);
                bitmap.UnlockBits(bmpData);
                return arrayResult;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return null;
            }
        }
        /// <summary>
        /// Returns the thresholded pixel bytes with the row padding included, but the stride is not
        /// passed back to the caller. Any exception gives null.
        /// </summary>
        public static byte[] Get2ValueImageArray(Bitmap bmp)
        {
            try
            {
                int stride = 0;
                // The thresholded copy is only read here; an indexed input comes back as itself
                // and stays the caller's.
                Bitmap converted = ConvertImageTo2Value(bmp);
                byte[] array = BitmapToArray(converted, out stride);
                if (converted != bmp)
                {
                    converted.Dispose();
                }
                return array;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return null;
            }
        }
        /// <summary>
        /// Overwrites every pixel of bmp in place with the gray value 0.3 R + 0.59 G + 0.11 B,
        /// truncated: (200, 100, 50) gives 60 + 59 + 5.5 = 124.5, stored as 124. The same instance
        /// is returned.
        /// </summary>
        public static Bitmap ToGray(Bitmap bmp)
        {
            for (int i = 0; i < bmp.Width; i++)
            {
                for (int j = 0; j < bmp.Height; j++)
                {
                    Color color = bmp.GetPixel(i, j);
                    int tmpValue = (int)(color.R * 0.3 + color.G * 0.59 + color.B * 0.11);
                    Color newColor = Color.FromArgb(tmpValue, tmpValue, tmpValue);
                    bmp.SetPixel(i, j, newColor);
                }
            }
            return bmp;
        }

        /// <summary>
        /// Changes bmp in place and reads only the blue channel, which equals the gray level once
        /// ToGray has run.
        /// </summary>
        public static Bitmap ConvertTo2Value(Bitmap bmp)
        {
            long tmpValue = 0;

            for (int i = 0; i < bmp.Width; i++)
            {
                for (int j = 0; j < bmp.Height; j++)
                {
                    Color color = bmp.GetPixel(i, j);
                    tmpValue += color.B;
                }
            }
            // tmpValue becomes the integer mean of all blue values.
            tmpValue = tmpValue / (bmp.Width * bmp.Height);

            for (int i = 0; i < bmp.Width; i++)
            {
                for (int j = 0; j < bmp.Height; j++)
                {
                    Color color = bmp.GetPixel(i, j);
                    // A pixel turns black when its darkness, 255 - B, exceeds the mean. With a
                    // mean of 100, B = 100 gives 155 and turns black, while B = 200 gives 55 and
                    // turns white.
                    Color newColor = (255 - color.B) > tmpValue ? Color.FromArgb(0, 0, 0) : Color.FromArgb(255, 255, 255);
                    bmp.SetPixel(i, j, newColor);
                }
            }

            return bmp;
        }

    }
}
