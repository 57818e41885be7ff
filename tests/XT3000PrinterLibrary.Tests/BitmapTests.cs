/*
 * Checks the bitmap helpers of DataTransferHelper, CommandUtil and the bitmap wrapper on tiny
 * images that Draw builds from character rows, so each expected pixel can be read straight off the
 * strings. Pixels are compared as ARGB integers: the three colours are kept as ToArgb values, and
 * the Color results of ConvertImageTo2Value are turned into integers the same way before
 * comparing.
 */
using System.Drawing;
using System.Linq;
using Xunit;
using XT3000PrinterLibrary.Lables;
using XT3000PrinterLibrary.Printers.LowLevel;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Tests
{
    /// <summary>
    /// J14: bitmap merging, mirroring, white margins and the black-and-white conversion.
    /// </summary>
    public class BitmapTests
    {
        private static readonly int White = Color.White.ToArgb();
        private static readonly int Black = Color.Black.ToArgb();
        private static readonly int Red = Color.Red.ToArgb();

        /// <summary>
        /// A bitmap drawn from rows of 'B' (black), 'R' (red) and '.' (white).
        /// </summary>
        private static Bitmap Draw(params string[] rows)
        {
            // Width is taken from the first row, so every row has to be as long as it; any
            // character other than 'B' or 'R' paints white.
            var bitmap = new Bitmap(rows[0].Length, rows.Length);
            for (int y = 0; y < rows.Length; y++)
            {
                for (int x = 0; x < rows[y].Length; x++)
                {
                    bitmap.SetPixel(x, y, rows[y][x] == 'B' ? Color.Black : rows[y][x] == 'R' ? Color.Red : Color.White);
                }
            }
            return bitmap;
        }

        [Fact]
        public void MergeBitmaps_AppendsEachBitmapOnTheRight()
        {
            // Widths 2 + 1 + 3 give 6, and the top row reads B . R . . B across the three inputs,
            // each of which is 2 high.
            AbstractBitmap merged = DataTransferHelper.MergeBitmaps(new AbstractBitmap[]
            {
                new LanrotorWindowsBitmap(Draw("B.", "BB")), new LanrotorWindowsBitmap(Draw("R", ".")), new LanrotorWindowsBitmap(Draw("..B", "..."))
            });

            Assert.Equal(6, merged.Width);
            Assert.Equal(new[] { Black, White, Red, White, White, Black }, new[] { 0, 1, 2, 3, 4, 5 }.Select(x => merged.GetPixel(x, 0)));
            Assert.Equal(Black, merged.GetPixel(1, 1));
        }

        [Fact]
        public void HorizontalMirror_ReturnsAFlippedCopy()
        {
            var bitmap = new LanrotorWindowsBitmap(Draw("BR."));

            AbstractBitmap mirrored = DataTransferHelper.HorizontalMirror(bitmap);

            Assert.Equal(new[] { White, Red, Black }, new[] { 0, 1, 2 }.Select(x => mirrored.GetPixel(x, 0)));
            // The source still starts with black, so the mirror is a new bitmap and the input is
            // left as it was.
            Assert.Equal(Black, bitmap.GetPixel(0, 0));
        }

        [Fact]
        public void WhiteMargins_AreAddedLeftAndBelow_AndHeightIsKeptAMultipleOf8()
        {
            var bitmap = new LanrotorWindowsBitmap(Draw("B"));

            // After AddOffset(3, 2) the 1x1 image is 3 wide and 9 high, with its pixel at (2, 5);
            // the later margin checks start from this state.
            DataTransferHelper.AddOffset(bitmap, 3, 2);

            Assert.Equal(3, bitmap.Width);
            Assert.Equal(9, bitmap.Height);
            Assert.Equal(Black, bitmap.GetPixel(2, 5));
            // Adding zero rows from the bottom leaves the height at 9.
            bitmap.AddWhiteFromBottom(0);
            Assert.Equal(9, bitmap.Height);
            Assert.Equal(2, DataTransferHelper.CalculateWhiteColumnsLeft(bitmap));
            // ReviseHeight raises 9 to 16, the next multiple of 8, and the pixel moves from row 5
            // to row 12, so all seven new rows went above it.
            bitmap.ReviseHeight();
            Assert.Equal(16, bitmap.Height);
            Assert.Equal(Black, bitmap.GetPixel(2, 12));
            // Deleting the two white columns counted above leaves the pixel in the first column.
            bitmap.DeleteWhiteFromLeft(2);
            Assert.Equal(0, DataTransferHelper.CalculateWhiteColumnsLeft(bitmap));
        }

        [Fact]
        public void ConvertImageTo2Value_ThresholdsTheNeighbourhoodMean()
        {
            Bitmap result = CommandUtil.ConvertImageTo2Value(Draw("BB..", "BB..", "BB..", "BB.."));

            // Neighbours outside the image count as white, which lightens the corner pixel.
            Assert.Equal(White, result.GetPixel(0, 0).ToArgb());
            Assert.Equal(Black, result.GetPixel(0, 1).ToArgb());
            Assert.Equal(Black, result.GetPixel(1, 1).ToArgb());
            // Column 2 stays white even though it borders the black block.
            Assert.Equal(White, result.GetPixel(2, 1).ToArgb());
        }
    }
}
