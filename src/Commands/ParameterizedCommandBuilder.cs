/*
 * Static factories that turn plain values into ParameterizedCommand objects, each pairing a
 * command name from CommandConstant with the matching ParameterData subclass. Numbers are
 * range-checked, converted to ASCII digit bytes by DataTransferHelper and wrapped, while enum
 * choices map to two-character codes. Out-of-range numbers throw LanrotorException. Offsets or
 * index values that are not accepted for SG, PA, PT and PS produce null, so callers must check for
 * null before sending.
 */
using System.Text;
using XT3000PrinterLibrary.Commands.ParameterData;
using XT3000PrinterLibrary.Printers.Responses;
using XT3000PrinterLibrary.Utils;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands
{
    sealed class ParameterizedCommandBuilder
    {
        /// <summary>
        /// Accepts 0 to 1249 inclusive and throws otherwise, before any conversion. The length is
        /// scaled by Global.MM_DOT_UNIT and the four ASCII bytes are split in half, so digits
        /// "0400" become LH "04" and LL "00".
        /// </summary>
        public static ParameterizedCommand MPCommandBuilder(int length)
        {
            if (length > 1249 || length < 0)
            {
                throw new LanrotorException(LanrotorException.OVERFLOW_MAX_FEED_LENGTH);
            }
            byte[] lengthBytes = DataTransferHelper.ConvertDecimalToFourASCIIBytes(length * Global.MM_DOT_UNIT);
            byte[] lengthLH = { lengthBytes[0], lengthBytes[1] };
            byte[] lengthLL = { lengthBytes[2], lengthBytes[3] };
            AbstractParameterData data = new MPParameterData(lengthLH, lengthLL);
            // COMMAND_MP serves as the command name here and, inside MPParameterData, as the
            // parameter's Name.
            return new ParameterizedCommand(CommandConstant.COMMAND_MP, data);
        }

        public static ParameterizedCommand SGCommandBuilder(int xoffset, int yoffset, int w, int h, byte[] data)
        {
            // Both offsets must be below 9999, or the method returns null. w and h are not
            // checked. data must be h rows of w bits packed eight to a byte, since TYPE_COMPRESS
            // makes SGParameterData run it through RLECompressor.
            if (xoffset < 9999 && yoffset < 9999)
            {
                byte[] xbytes = DataTransferHelper.ConvertDecimalToFourASCIIBytes(xoffset);
                byte[] ybytes = DataTransferHelper.ConvertDecimalToFourASCIIBytes(yoffset);
                byte[] wbytes = DataTransferHelper.ConvertDecimalToFourASCIIBytes(w);
                byte[] hbytes = DataTransferHelper.ConvertDecimalToFourASCIIBytes(h);

                AbstractParameterData paramData = new SGParameterData(xbytes, ybytes, wbytes, hbytes,
                            Global.TYPE_COMPRESS, data);

                return new ParameterizedCommand(CommandConstant.COMMAND_SG, paramData);
            }
            return null;
        }

        public static ParameterizedCommand PDCommandBuilder(TestGraphEnum testGraphEnum)
        {
            // Every branch overwrites this start value; an enum value without a case falls to
            // default and gets "03", the same code as Logo.
            string type = "03";
            switch (testGraphEnum)
            {
                case TestGraphEnum.ThreeSegment:
                    type = "00";
                    break;
                case TestGraphEnum.Grid:
                    type = "01";
                    break;
                case TestGraphEnum.Ruler:
                    type = "02";
                    break;
                case TestGraphEnum.Logo:
                    type = "03";
                    break;
                default:
                    type = "03";
                    break;
            }
            // The two-character code goes out as two ASCII bytes; for example, Grid becomes
            // 0x30,0x31.
            byte[] testBytes = System.Text.Encoding.ASCII.GetBytes(type);
            AbstractParameterData paramData = new PDParameterData(testBytes);

            return new ParameterizedCommand(CommandConstant.COMMAND_PD, paramData);
        }

        /// <summary>
        /// Maps each language to a two-digit code, from "00" for English to "20" for Korean in case
        /// order; values without a case fall back to English "00".
        /// </summary>
        public static ParameterizedCommand DECommandBuilder(LanguageEnum languageEnum)
        {
            string type = "00";
            switch (languageEnum)
            {
                case LanguageEnum.English:
                    type = "00";
                    break;
                case LanguageEnum.Chinese:
                    type = "01";
                    break;
                case LanguageEnum.German:
                    type = "02";
                    break;
                case LanguageEnum.Finnish:
                    type = "03";
                    break;
                case LanguageEnum.French:
                    type = "04";
                    break;
                case LanguageEnum.Greek:
                    type = "05";
                    break;
                case LanguageEnum.Italian:
                    type = "06";
                    break;
                case LanguageEnum.Dutch:
                    type = "07";
                    break;
                case LanguageEnum.Norwegian:
                    type = "08";
                    break;
                case LanguageEnum.Polish:
                    type = "09";
                    break;
                case LanguageEnum.Portuguese:
                    type = "10";
                    break;
                case LanguageEnum.Slovenian:
                    type = "11";
                    break;
                case LanguageEnum.Spanish:
                    type = "12";
                    break;
                case LanguageEnum.Swedish:
                    type = "13";
                    break;
                case LanguageEnum.Czech:
                    type = "14";
                    break;
                case LanguageEnum.Hungarian:
                    type = "15";
                    break;
                case LanguageEnum.Turkish:
                    type = "16";
                    break;
                case LanguageEnum.Russian:
                    type = "17";
                    break;
                case LanguageEnum.Danish:
                    type = "18";
                    break;
                case LanguageEnum.Japanese:
                    type = "19";
                    break;
                case LanguageEnum.Korean:
                    type = "20";
                    break;
                default:
                    type = "00";
                    break;
            }
            byte[] languageBytes = System.Text.Encoding.ASCII.GetBytes(type);
            AbstractParameterData paramData = new DEParameterData(languageBytes);

            return new ParameterizedCommand(CommandConstant.COMMAND_DE, paramData);
        }

        public static ParameterizedCommand DCCommandBuilder(double length, int time)
        {
            // Length is scaled by Global.MM_DOT_UNIT and compared with
            // Global.MAX_FEED_PAPER_LENGTH, and negative input is rejected. Length is checked
            // before time, so when both are out of range the feed-length exception is the one
            // thrown.
            if (length * Global.MM_DOT_UNIT > Global.MAX_FEED_PAPER_LENGTH || length < 0)
            {
                throw new LanrotorException(LanrotorException.OVERFLOW_MAX_FEED_LENGTH);
            }
            if (time > Global.MAX_TIME || time < 0)
            {
                throw new LanrotorException(LanrotorException.OVERFLOW_MAX_TIME);
            }
            // The cast truncates toward zero, so a scaled length of 12.9 is sent as 12.
            byte[] lengthBytes = DataTransferHelper.ConvertDecimalToFourASCIIBytes((int)(length * Global.MM_DOT_UNIT));
            byte[] waitTimeBytes = DataTransferHelper.ConvertDecimalToFourASCIIBytes(time);
            AbstractParameterData paramData = new DCParameterData(lengthBytes, waitTimeBytes);

            return new ParameterizedCommand(CommandConstant.COMMAND_DC, paramData);
        }

        public static ParameterizedCommand SZCommandBuilder(double length)
        {
            // Same length rule and truncation as DCCommandBuilder, without the time part.
            if (length * Global.MM_DOT_UNIT > Global.MAX_FEED_PAPER_LENGTH || length < 0)
            {
                throw new LanrotorException(LanrotorException.OVERFLOW_MAX_FEED_LENGTH);
            }

            byte[] lengthBytes = DataTransferHelper.ConvertDecimalToFourASCIIBytes((int)(length * Global.MM_DOT_UNIT));
            AbstractParameterData paramData = new SZParameterData(lengthBytes);

            return new ParameterizedCommand(CommandConstant.COMMAND_SZ, paramData);
        }

        public static ParameterizedCommand STCommandBuilder(int time)
        {
            // Time must lie in 0..Global.MAX_TIME inclusive; it is sent as four ASCII bytes with
            // no scaling.
            if (time > Global.MAX_TIME || time < 0)
            {
                throw new LanrotorException(LanrotorException.OVERFLOW_MAX_TIME);
            }
            byte[] waitTimeBytes = DataTransferHelper.ConvertDecimalToFourASCIIBytes(time);
            AbstractParameterData paramData = new STParameterData(waitTimeBytes);

            return new ParameterizedCommand(CommandConstant.COMMAND_ST, paramData);
        }

        public static ParameterizedCommand PACommandBuilder(string index)
        {
            // Only the two PA index constants are accepted, compared by string value; anything
            // else, including null, returns null rather than throwing.
            if (index == CommandConstant.COMMAND_PA_INDEX_00 || index == CommandConstant.COMMAND_PA_INDEX_01)
            {
                byte[] indexBytes = Encoding.ASCII.GetBytes(index);
                AbstractParameterData paramData = new PAParameterData(indexBytes);

                return new ParameterizedCommand(CommandConstant.COMMAND_PA, paramData);
            }
            return null;
        }

        public static ParameterizedCommand PTCommandBuilder(string index)
        {
            // Four PT index strings are accepted, with the same null-on-mismatch rule as PA.
            if (index == CommandConstant.COMMAND_PT_INDEX_00
                || index == CommandConstant.COMMAND_PT_INDEX_01
                || index == CommandConstant.COMMAND_PT_INDEX_02
                || index == CommandConstant.COMMAND_PT_INDEX_03)
            {
                byte[] indexBytes = Encoding.ASCII.GetBytes(index);
                AbstractParameterData paramData = new PTParameterData(indexBytes);

                return new ParameterizedCommand(CommandConstant.COMMAND_PT, paramData);
            }
            return null;
        }

        public static ParameterizedCommand PSCommandBuilder(byte index)
        {
            // Twelve byte constants are accepted; unlike PA and PT, the index is stored as that
            // single raw byte, not as ASCII text.
            if (index == CommandConstant.COMMAND_PS_INDEX_00
                || index == CommandConstant.COMMAND_PS_INDEX_01
                || index == CommandConstant.COMMAND_PS_INDEX_02
                || index == CommandConstant.COMMAND_PS_INDEX_03
                || index == CommandConstant.COMMAND_PS_INDEX_04
                || index == CommandConstant.COMMAND_PS_INDEX_05
                || index == CommandConstant.COMMAND_PS_INDEX_06
                || index == CommandConstant.COMMAND_PS_INDEX_07
                || index == CommandConstant.COMMAND_PS_INDEX_08
                || index == CommandConstant.COMMAND_PS_INDEX_09
                || index == CommandConstant.COMMAND_PS_INDEX_10
                || index == CommandConstant.COMMAND_PS_INDEX_11)
            {
                AbstractParameterData paramData = new PSParameterData(new byte[] { index });

                return new ParameterizedCommand(CommandConstant.COMMAND_PS, paramData);
            }
            return null;
        }

        public static ParameterizedCommand PICommandBuilder(MaterialInfoEnum materialInfoEnum, string address)
        {
            // The address goes out ASCII-encoded: characters outside ASCII become '?', and a null
            // address makes GetBytes throw ArgumentNullException.
            byte[] addressBytes = Encoding.ASCII.GetBytes(address);
            AbstractParameterData paramData = new PIParameterData(addressBytes);

            return new ParameterizedCommand(CommandConstant.COMMAND_PI, paramData);
        }

        public static ParameterizedCommand DOCommandBuilder(int length)
        {
            // No range check is made; only the last two of the four ASCII bytes are kept, so
            // digits "0123" send "23".
            byte[] lengthBytes = DataTransferHelper.ConvertDecimalToFourASCIIBytes(length);
            byte[] lowBytes = { lengthBytes[2], lengthBytes[3] };
            AbstractParameterData paramData = new DOParameterData(lowBytes);

            return new ParameterizedCommand(CommandConstant.COMMAND_DO, paramData);
        }
    }
}
