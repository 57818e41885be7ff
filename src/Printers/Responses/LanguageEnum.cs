namespace XT3000PrinterLibrary.Printers.Responses
{
    /// <summary>
    /// Display languages, in the order of their codes "00" to "20".
    /// </summary>
    public enum LanguageEnum
    {
        Invalid,
        English,
        Chinese,
        German,
        Finnish,
        French,
        Greek,
        Italian,
        Dutch,
        Norwegian,
        Polish,
        Portuguese,
        Slovenian,
        Spanish,
        Swedish,
        Czech,
        Hungarian,
        Turkish,
        Russian,
        Danish,
        Japanese,
        Korean
    }
}
