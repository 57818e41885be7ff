namespace XT3000PrinterLibrary.Printers.Responses
{
    /// <summary>
    /// Paper and ribbon colours reported by the DT reply.
    /// </summary>
    public enum MaterialColorEnum
    {
        Invalid,
        Black,
        White,
        Yellow,
        Red,
        Blue,
        Green,
        Orange,
        Silvery,
        Transparent,
        Violet,
        Brown,
        Gold,
        Pink,
        LightBlue,
        LightGreen,
        Undefined
    }
}
