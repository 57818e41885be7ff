/*
 * Wraps a language code as the DE parameter; Value is the given array itself, so LanguageCode and
 * Value share it.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.ParameterData
{
    public class DEParameterData : AbstractParameterData
    {
        public byte[] LanguageCode { get; set; }
        public DEParameterData(byte[] languageCode)
        {
            LanguageCode = languageCode;
            Name = CommandConstant.COMMAND_DE;
            Value = languageCode;
        }
    }
}
