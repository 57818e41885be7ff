/*
 * Holds the article number parsed from a GA reply; ToString rebuilds it as {GA;value|}.
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class GAResponse
    {
        public string ArticleNumber { get; set; }

        public override string ToString()
        {
            return $"{{GA;{ArticleNumber}|}}";
        }
    }
}
