/*
 * String and byte constants for building printer commands and checking their replies. They cover
 * framing symbols, command names, index arguments, minimum reply lengths, dot counts, session
 * keywords, and command text with a caret or tilde prefix. Every member is a compile-time const,
 * so its value is copied into the code that uses it at build time. Changing a value therefore
 * means rebuilding that code too.
 */
namespace XT3000PrinterLibrary.Utils.Constants
{
    public class CommandConstant
    {
        /// <summary>
        /// The opening and closing markers differ in length: the closing one is two characters, a
        /// pipe followed by a brace.
        /// </summary>
        public const string COMMAND_PREFIX = "{";
        public const string COMMAND_COMMA = ",";
        public const string COMMAND_SEMI_COLON = ";";
        public const string COMMAND_POSTFIX = "|}";

        /// <summary>
        /// Command names are two ASCII letters, except COMMAND_C, which is one. DataTransferHelper
        /// compares AbstractCommand.Name against these in IsMatched and
        /// GetPrintLengthForConsecutive.
        /// </summary>
        public const string COMMAND_DP = "DP";
        public const string COMMAND_SG = "SG";
        public const string COMMAND_DS = "DS";
        public const string COMMAND_ZZ = "ZZ";
        public const string COMMAND_MP = "MP";
        public const string COMMAND_WO = "WO";
        public const string COMMAND_XT = "XT";
        public const string COMMAND_DT = "DT";
        public const string COMMAND_DH = "DH";
        public const string COMMAND_DB = "DB";
        public const string COMMAND_C = "C";
        public const string COMMAND_PD = "PD";
        public const string COMMAND_PC = "PC";
        public const string COMMAND_PB = "PB";
        public const string COMMAND_PA = "PA";
        public const string COMMAND_PI = "PI";
        public const string COMMAND_GZ = "GZ";
        public const string COMMAND_SZ = "SZ";
        public const string COMMAND_GT = "GT";
        public const string COMMAND_ST = "ST";
        public const string COMMAND_GL = "GL";
        public const string COMMAND_GA = "GA";
        /// <summary>
        /// PA and PT indexes are two-character decimal strings. PA's "00" and "01" equal PT's, so
        /// an index alone does not show which command it belongs to.
        /// </summary>
        public const string COMMAND_PA_INDEX_00 = "00";
        public const string COMMAND_PA_INDEX_01 = "01";

        public const string COMMAND_PT = "PT";
        public const string COMMAND_PT_INDEX_00 = "00";
        public const string COMMAND_PT_INDEX_01 = "01";
        public const string COMMAND_PT_INDEX_02 = "02";
        public const string COMMAND_PT_INDEX_03 = "03";

        public const string COMMAND_PS = "PS";
        /// <summary>
        /// PS indexes are raw byte values, not digit strings. Index 10 is 0x0a and 11 is 0x0b, not
        /// the characters "10" and "11".
        /// </summary>
        public const byte COMMAND_PS_INDEX_00 = 0x00;
        public const byte COMMAND_PS_INDEX_01 = 0x01;
        public const byte COMMAND_PS_INDEX_02 = 0x02;
        public const byte COMMAND_PS_INDEX_03 = 0x03;
        public const byte COMMAND_PS_INDEX_04 = 0x04;
        public const byte COMMAND_PS_INDEX_05 = 0x05;
        public const byte COMMAND_PS_INDEX_06 = 0x06;
        public const byte COMMAND_PS_INDEX_07 = 0x07;
        public const byte COMMAND_PS_INDEX_08 = 0x08;
        public const byte COMMAND_PS_INDEX_09 = 0x09;
        public const byte COMMAND_PS_INDEX_10 = 0x0a;
        public const byte COMMAND_PS_INDEX_11 = 0x0b;

        public const string COMMAND_PN = "PN";
        public const string COMMAND_DE = "DE";

        public const string COMMAND_DC = "DC";
        public const string COMMAND_DO = "DO";
        public const string COMMAND_GO = "GO";

        /// <summary>
        /// Minimum reply lengths keyed by command name. Some names, such as SG, MP and ZZ, have no
        /// entry here.
        /// </summary>
        public const int RESPONSE_DC_MIN_LENGTH = 15;
        public const int RESPONSE_GZ_MIN_LENGTH = 8;
        public const int RESPONSE_SZ_MIN_LENGTH = 8;
        public const int RESPONSE_GT_MIN_LENGTH = 8;
        public const int RESPONSE_ST_MIN_LENGTH = 8;
        public const int RESPONSE_GL_MIN_LENGTH = 6;

        public const int RESPONSE_DS_MIN_LENGTH = 18;
        public const int RESPONSE_DT_MIN_LENGTH = 18;
        public const int RESPONSE_DP_MIN_LENGTH = 7;
        public const int RESPONSE_WO_MIN_LENGTH = 15;
        public const int RESPONSE_DH_MIN_LENGTH = 7;
        public const int RESPONSE_DB_MIN_LENGTH = 8;
        public const int RESPONSE_PC_MIN_LENGTH = 16;
        public const int RESPONSE_PB_MIN_LENGTH = 15;
        public const int RESPONSE_PA_MIN_LENGTH = 19;
        public const int RESPONSE_PT_MIN_LENGTH = 17;
        public const int RESPONSE_PS_MIN_LENGTH = 19;
        public const int RESPONSE_PN_MIN_LENGTH = 20;
        public const int RESPONSE_PI_MIN_LENGTH = 10;
        public const int RESPONSE_GA_MIN_LENGTH = 12;
        public const int RESPONSE_GO_MIN_LENGTH = 6;

        /// <summary>
        /// The 600 dpi value, 24, is exactly twice the 300 dpi value, 12, in step with the doubled
        /// resolution.
        /// </summary>
        public const int XT_DPI300_POINT = 12;
        public const int XT_DPI600_POINT = 24;

        /// <summary>
        /// Session keywords come in start/end pairs, and each firmware ZPL_UD* step has a matching
        /// ...ENDSESSION word.
        /// </summary>
        public const string XT_COMMAND_PRINT_START = "STARTSESSION";
        public const string XT_COMMAND_PRINT_RECTANGLE = "RECTANGLE";
        public const string XT_COMMAND_PRINT_END = "ENDSESSION";

        public const string XT_COMMAND_PRINT_ZPL_COMMAND= "ZPLCOMMAND";

        public const string XT_COMMAND_DOWNLOAD_DU = "ZPL_DU";
        public const string XT_COMMAND_DOWNLOAD_TRUETYPE = "DOWNLOADTRUETYPE";

        public const string XT_COMMAND_UP_FIRMWARE_UDR = "ZPL_UDR";
        public const string XT_COMMAND_UP_FIRMWARE_UDI = "ZPL_UDI";
        public const string XT_COMMAND_UP_FIRMWARE_UDD = "ZPL_UDD";
        public const string XT_COMMAND_UP_FIRMWARE_UDS = "ZPL_UDS";
        public const string XT_COMMAND_UP_FIRMWARE_UDD_DATA= "ZPL_UDD_DATA";

        public const string XT_COMMAND_UP_FIRMWARE_UDR_PRINT_END = "ZPLUDRENDSESSION";
        public const string XT_COMMAND_UP_FIRMWARE_UDI_PRINT_END = "ZPLUDIENDSESSION";
        public const string XT_COMMAND_UP_FIRMWARE_UDD_PRINT_END = "ZPLUDDENDSESSION";
        public const string XT_COMMAND_UP_FIRMWARE_UDS_PRINT_END = "ZPLUDSENDSESSION";

        /// <summary>
        /// In ZPL, commands start with a caret or a tilde. ^XA opens a label format and ^XZ closes
        /// it, ^PW sets the print width, ^LL the label length, and ^PM mirror printing.
        /// </summary>
        public const string XT_COMMAND_PREFIX = "^";

        public const string COMMAND_PREFIX_S = "~";
        /// <summary>
        /// XT_COMMAND_SEPARATOR has the same value as COMMAND_COMMA.
        /// </summary>
        public const string XT_COMMAND_SEPARATOR= ",";

        public const string XT_COMMAND_LL = "LL";
        public const string XT_COMMAND_PW = "PW";
        public const string XT_COMMAND_XA = "XA";
        public const string XT_COMMAND_XZ = "XZ";
        public const string XT_COMMAND_PM = "PM";
    }
}
