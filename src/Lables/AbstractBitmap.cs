namespace XT3000PrinterLibrary.Lables
{
    /// <summary>
    /// A bitmap whose pixels are ARGB values (-1 is white) and that can be padded, trimmed,
    /// mirrored and merged.
    /// </summary>
    public abstract class AbstractBitmap
    {
        public int Width { get; protected set; }

        public int Height { get; protected set; }

        public abstract int GetPixel(int x, int y);

        public abstract void AddWhiteFromLeft(int whiteColumnsLeftAdd);

        public abstract void DeleteWhiteFromLeft(int whiteColumnsLeftDelete);

        public abstract void AddWhiteFromBottom(int xoffset);

        public abstract void ReviseHeight();

        public abstract AbstractBitmap HorizontalMirror();

        public abstract void Merge(AbstractBitmap abstractBitmap);
    }
}
