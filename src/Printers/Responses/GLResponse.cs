/*
 * Holds the decoded language of a GL reply; ToString prints the enum name, not the code.
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class GLResponse
    {
        public LanguageEnum Language { get; set; }

        public override string ToString()
        {
            return $"{{GL;{Language}|}}";
        }
    }
}
