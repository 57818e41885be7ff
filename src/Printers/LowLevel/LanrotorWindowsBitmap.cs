/*
 * Wraps a System.Drawing Bitmap as an AbstractBitmap, keeping the base Width and Height in step
 * with the wrapped image after each edit. Padding builds a larger 32-bit ARGB canvas, clears it to
 * white and draws the old image into it, so new rows or columns are opaque white. Cropping and
 * mirroring copy pixels one by one. Bottom padding and ReviseHeight add rows at the top in steps
 * of eight, and every method except HorizontalMirror replaces the wrapped bitmap in place.
 */
using System.Drawing;
using System.Drawing.Imaging;
using XT3000PrinterLibrary.Lables;
using XT3000PrinterLibrary.LoggerUtils;

namespace XT3000PrinterLibrary.Printers.LowLevel
{
    public class LanrotorWindowsBitmap : AbstractBitmap
    {
        private Bitmap bitmap;
        public LanrotorWindowsBitmap(Bitmap bitmap)
        {
            this.bitmap = bitmap;
            this.Width = bitmap.Width;
            this.Height = bitmap.Height;
        }


        /// <summary>
        /// Width 100 plus 20 gives 120, with the old image drawn from column 20. A count of zero or
        /// less makes the Bitmap constructor throw ArgumentException before Width changes.
        /// </summary>
        public override void AddWhiteFromLeft(int whiteColumnsLeftAdd)
        {
            var addBitmap = new Bitmap(whiteColumnsLeftAdd, this.Height, PixelFormat.Format32bppArgb);

            if (addBitmap != null)
            {
                Width = Width + whiteColumnsLeftAdd;
                var newBitmap = new Bitmap(Width, this.Height, PixelFormat.Format32bppArgb);

                Graphics g = Graphics.FromImage(newBitmap);
                g.Clear(Color.White);
                g.DrawImage(addBitmap, 0, 0);
                g.DrawImage(this.bitmap, whiteColumnsLeftAdd, 0);
                g.Dispose();
                addBitmap.Dispose();
                this.bitmap = newBitmap;
            }
        }

        /// <summary>
        /// Drops the first columns without checking that they are white; counts outside 1 to
        /// Width-1 leave the image unchanged. Width 120 minus 20 gives 100, and the pixel at x=20
        /// moves to x=0.
        /// </summary>
        public override void DeleteWhiteFromLeft(int whiteColumnsLeftDelete)
        {
            if (whiteColumnsLeftDelete > 0 && whiteColumnsLeftDelete < Width)
            {
                var newBitmap = new Bitmap(this.Width - whiteColumnsLeftDelete, this.Height, PixelFormat.Format32bppArgb);
                for (int x = whiteColumnsLeftDelete; x < this.Width; x++)
                {
                    for (int y = 0; y < this.Height; y++)
                    {
                        newBitmap.SetPixel(x - whiteColumnsLeftDelete, y, this.bitmap.GetPixel(x, y));
                    }
                }
                this.bitmap = newBitmap;
                this.Width = newBitmap.Width;
            }
        }

        /// <summary>
        /// Returns the colour as a packed ARGB integer, so opaque white is -1.
        /// </summary>
        public override int GetPixel(int x, int y)
        {
            return this.bitmap.GetPixel(x, y).ToArgb();
        }

        /// <summary>
        /// Returns a new bitmap and leaves this one unchanged. Columns are swapped in pairs from
        /// both ends until they meet: for width 5 the pairs are (0,4), (1,3) and (2,2), and the
        /// middle column copies onto itself.
        /// </summary>
        public override AbstractBitmap HorizontalMirror()
        {
            Bitmap result = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);

            if (result != null)
            {
                for (int x = 0, j = result.Width - 1; j >= x; j--, x++)
                {
                    for (int y = 0; y < result.Height; y++)
                    {
                        Color xColor = this.bitmap.GetPixel(x, y);
                        Color jColor = this.bitmap.GetPixel(j, y);

                        result.SetPixel(x, y, jColor);
                        result.SetPixel(j, y, xColor);
                    }
                }
            }
            return new LanrotorWindowsBitmap(result);
        }

        /// <summary>
        /// Appends the other image on the right, so widths 100 and 50 give 150. The result keeps
        /// this image's height, so a taller image is cut off and a shorter one gets white below it.
        /// Anything that is not a LanrotorWindowsBitmap is ignored.
        /// </summary>
        public override void Merge(AbstractBitmap abstractBitmap)
        {
            LanrotorWindowsBitmap lanrotorWindowsBitmap = (abstractBitmap as LanrotorWindowsBitmap);
            if (lanrotorWindowsBitmap != null)
            {

                int newWidth = this.Width + lanrotorWindowsBitmap.Width;
                Bitmap newBitmap = new Bitmap(newWidth, this.Height, PixelFormat.Format32bppArgb);

                Graphics g = Graphics.FromImage(newBitmap);
                g.Clear(Color.White);
                g.DrawImage(this.bitmap, 0, 0);
                g.DrawImage(lanrotorWindowsBitmap.bitmap, this.Width, 0);
                g.Dispose();
                this.bitmap = newBitmap;
                this.Width = newWidth;
            }
        }

        public override void AddWhiteFromBottom(int xoffset)
        {
            // No blank bitmap can be zero rows high, so none is made for an offset of zero or less.
            var addBitmap = xoffset > 0 ? new Bitmap(Width, xoffset, PixelFormat.Format32bppArgb) : null;

            if (addBitmap != null && xoffset > 0)
            {
                // Height grows before the canvas is made, so the old image stays at the top and is
                // followed by xoffset white rows left by the clear.
                Height = Height + xoffset;
                var newBitmap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);

                Graphics g = Graphics.FromImage(newBitmap);
                g.Clear(Color.White);
                g.DrawImage(this.bitmap, 0, 0);
                g.DrawImage(addBitmap, 0, this.Height);
                g.Dispose();
                addBitmap.Dispose();
                this.bitmap = newBitmap;


                //防小于8bit
                if (xoffset > 0 && xoffset < 8)
                {
                    // Here xoffset is 1 to 7, so the top gets 8 minus xoffset rows and 8 rows are
                    // added in all; for example 3 adds 5.
                    AddWhiteFromTop(8 - xoffset);
                }
                //防高度不是8的倍数
                else
                {
                    // For larger offsets the top gets 8 minus the remainder: 10 adds 6, for 16
                    // rows in all, and 16 adds none. The total added is a multiple of eight; the
                    // resulting height is a multiple of eight only if the starting height was.
                    int remaining = xoffset % 8;
                    if (remaining != 0) AddWhiteFromTop(8 - remaining);
                }
            }
        }

        /// <summary>
        /// Rounds the height up to a multiple of eight with white rows on top: 30 becomes 32, and
        /// 32 is left as is.
        /// </summary>
        public override void ReviseHeight()
        {
            int remaining = Height % 8;
            if (remaining != 0) AddWhiteFromTop(8 - remaining);
        }

        /// <summary>
        /// Callers here pass only 1 to 7; the old image moves down by that many rows beneath white
        /// rows.
        /// </summary>
        private void AddWhiteFromTop(int xoffset)
        {
            var addBitmap = new Bitmap(Width, xoffset, PixelFormat.Format32bppArgb);

            if (addBitmap != null && xoffset > 0)
            {
                Height = Height + xoffset;
                var newBitmap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);

                Graphics g = Graphics.FromImage(newBitmap);
                g.Clear(Color.White);
                g.DrawImage(addBitmap, 0, 0);
                g.DrawImage(this.bitmap, 0, addBitmap.Height);
                g.Dispose();
                addBitmap.Dispose();
                this.bitmap = newBitmap;
            }
        }

    }
}
