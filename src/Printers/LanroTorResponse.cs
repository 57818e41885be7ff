/*
 * Decodes one raw printer reply, held as a byte array, into strings or typed response objects.
 * Each ...ResponseParse method first calls IsResponseBytesLengthValid, which throws on a reply
 * shorter than the given minimum. It then reads fixed byte offsets as ASCII text, as ASCII digits
 * through int.Parse, or as raw binary values, and fills a new response object. The firmware
 * getters skip that check and return an empty string or "N" for a null or short reply. Private
 * helpers map codes to language, colour, label type, cartridge width and status flags. The methods
 * share only the byte array and change no state, so they can run in any order and more than once;
 * the caller chooses the parser, and the bytes are read by position only.
 */
using System;
using System.Linq;
using System.Text;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Printers.Responses;
using XT3000PrinterLibrary.Utils;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// This class is used for parse the responses
    /// </summary>
    public class LanroTorResponse
    {
        /// <summary>
        /// The raw reply that every parser reads by fixed offset; it is settable, so replacing it
        /// changes what later calls return.
        /// </summary>
        public byte[] ResponseByte { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Keeps the caller's array itself, not a copy, and accepts null; with null the firmware
        /// getters return their defaults and the parse methods fail at the length check.
        /// </summary>
        public LanroTorResponse(byte[] bytes)
        {
            ResponseByte = bytes;
        }

        /// <summary>
        /// Returns the single character at offset 13 when the reply has at least 14 bytes,
        /// otherwise an empty string; unlike the parse methods it does not run the throwing length
        /// check.
        /// </summary>
        public string GetFirmwareUpgradeResponseCmdType()
        {
            string result = "";
            if (ResponseByte != null && ResponseByte.Length > 13)
            {
                result = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 13, 14));
            }
            return result;
        }

        /// <summary>
        /// Currently doing for firmware upgrade response
        /// </summary>
        /// <returns></returns>
        public string GetFirmwareUpgradeResult()
        {
            string result = "";
            if (ResponseByte != null && ResponseByte.Length > 10)
            {
                // Reads from offset 10 up to the last byte, which is dropped as the closing
                // character; a shorter reply gives an empty result.
                result = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 10, ResponseByte.Length - 1));
            }
            return result;
        }

        /// <summary>
        /// Reads the six characters at offsets 34 to 39 only when the reply has at least 41 bytes,
        /// so a reply of exactly 40 bytes still gives an empty string.
        /// </summary>
        public string GetFirmwareVersionResult()
        {
            string result = "";
            if (ResponseByte != null && ResponseByte.Length > 40)
            {
                result = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 34, 40));
            }
            return result;
        }

        /// <summary>
        /// Takes the one character at offset 14, but only when the reply has at least 16 bytes, one
        /// more than the read needs; a null or shorter reply gives an empty string.
        /// </summary>
        public string GetFirmwareCheckResult()
        {
            string result = "";
            if (ResponseByte != null && ResponseByte.Length > 15)
            {
                result = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 14, 15));
            }
            return result;
        }

        public string GetFirmwareReponseType()
        {
            // Defaults to "N"; it returns "A" only when the reply has at least 9 bytes and byte 7
            // equals ByteConstant.UpperA.
            string result = "N";
            if (ResponseByte != null && ResponseByte.Length > 8)
            {
                result = (ResponseByte[7] == ByteConstant.UpperA) ? "A" : "N";
            }
            return result;
        }

        public override string ToString()
        {
            // Decodes every byte of the reply as ASCII, framing characters included;
            // Encoding.ASCII turns bytes above 127 into '?'.
            return Encoding.ASCII.GetString(ResponseByte);
        }

        /// <summary>
        /// The PC command response
        /// {PC;YYYY|MM|DD|}
        /// </summary>
        /// <returns></returns>
        public PCResponse PCResponseParse()
        {
            // The fields stay as strings, so leading zeros are kept; a reply shorter than
            // RESPONSE_PC_MIN_LENGTH throws in the length check instead of returning an empty
            // PCResponse.
            var response = new PCResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_PC_MIN_LENGTH))
            {
                // The ranges 4-8, 9-11 and 12-14 step over offsets 8 and 11, which are the '|'
                // separators in the layout shown above.
                response.Year = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8));
                response.Month = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 9, 11));
                response.Day = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 12, 14));
            }

            return response;
        }

        public PBResponse PBResponseParse()
        {
            var response = new PBResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_PB_MIN_LENGTH))
            {
                // Reads two four-character fields on either side of the separator at offset 8,
                // then drops the first character of the first field, giving seven characters, e.g.
                // "A123" and "4567" give "1234567".
                string prefix = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8));
                string suffix = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 9, 13));
                response.ModelNO = prefix.Substring(1) + suffix;
            }

            return response;
        }

        public PAResponse PAResponseParse()
        {
            var response = new PAResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_PA_MIN_LENGTH))
            {
                // A two-character index code and a ten-character name, split at offset 6; Trim
                // removes padding spaces from both.
                string indexCode = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 6));
                string modelNameSection = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 7, 17));
                response.IndexCode = indexCode.Trim();
                response.ModelNameSection = modelNameSection.Trim();
            }

            return response;
        }

        public PTResponse PTResponseParse()
        {
            var response = new PTResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_PT_MIN_LENGTH))
            {
                // Hours, minutes and seconds are two ASCII digits each, at offsets 7, 10 and 13; a
                // non-digit makes int.Parse throw FormatException.
                int H = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 7, 9)));
                int M = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 10, 12)));
                int S = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 13, 15)));

                // Packs the time as a decimal HHMMSS number, e.g. 9, 5 and 30 give 9*10000 + 5*100
                // + 30 = 90530, so a leading hour zero is not kept.
                response.Time = H * 10000 + M * 100 + S;
            }

            return response;
        }

        public PSResponse PSResponseParse()
        {
            var response = new PSResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_PS_MIN_LENGTH))
            {
                // DD is the raw byte at offset 4, not a parsed digit, so the index constants below
                // are compared against that byte's numeric value.
                response.DD = ResponseByte[4];

                // XXXX, YYYY and ZZ keep the raw four-, four- and two-byte fields for every DD
                // value, before the switch decides which of them to turn into numbers.
                response.XXXX = DataTransferHelper.SubArray(ResponseByte, 6, 10);

                response.YYYY = DataTransferHelper.SubArray(ResponseByte, 11, 15);

                response.ZZ = DataTransferHelper.SubArray(ResponseByte, 16, 18);

                int ddValue = response.DD;
                // Each reply fills only the one numeric field that DD selects; a DD that matches
                // none of the index constants leaves the raw fields as the only data.
                switch (ddValue)
                {
                    case CommandConstant.COMMAND_PS_INDEX_10:
                        {
                            // Uses only the last two characters of each four-character field,
                            // offsets 8-9 and 13-14, despite the YYYY name, so "0012" and "0034"
                            // give 12 + 0.01*34 = 12.34.
                            int XX = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                            int YYYY = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 13, 15)));
                            float Cf = XX + 0.01f * YYYY;

                            // The two-character ZZ field becomes the percentage, e.g. "85" gives
                            // 85.
                            int XXX = int.Parse(Encoding.ASCII.GetString(response.ZZ));

                            response.AA = Cf;
                            response.AAPercent = XXX;
                        }
                        break;

                    case CommandConstant.COMMAND_PS_INDEX_11:
                        {
                            // Same layout and arithmetic as the index 10 case, stored in the Li
                            // properties instead.
                            int XX = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                            int YYYY = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 13, 15)));
                            float Cf = XX + 0.01f * YYYY;

                            int XXX = int.Parse(Encoding.ASCII.GetString(response.ZZ));

                            response.Li = Cf;
                            response.LiPercent = XXX;
                        }
                        break;
                    default:
                        {
                            // The remaining indices are tested with if/else inside default, one
                            // after another until one matches; no match leaves every numeric field
                            // at its default.
                            if(ddValue == CommandConstant.COMMAND_PS_INDEX_00)
                            {
                                // Index 00 joins all eight digits, e.g. "0012" and "3456" give
                                // 12*10000 + 3456 = 123456.
                                int XXXX = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 6, 10)));
                                int YYYY = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 11, 15)));
                                response.TotalLength = XXXX * 10000 + YYYY;
                            }
                            else if (ddValue == CommandConstant.COMMAND_PS_INDEX_01)
                            {
                                // Indices 01 to 05 read only the last two digits of the first
                                // field, so the largest result is 99*10000 + 9999 = 999999, and
                                // digits at offsets 6-7 are ignored.
                                int XXX = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                                int YYYY = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 11, 15)));
                                response.PrintPages = XXX * 10000 + YYYY;
                            }
                            else if (ddValue == CommandConstant.COMMAND_PS_INDEX_02)
                            {
                                int XXX = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                                int YYYY = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 11, 15)));
                                response.ColdStarts = XXX * 10000 + YYYY;
                            }
                            else if (ddValue == CommandConstant.COMMAND_PS_INDEX_03)
                            {
                                int XXX = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                                int YYYY = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 11, 15)));
                                response.CutTimes = XXX * 10000 + YYYY;
                            }
                            else if (ddValue == CommandConstant.COMMAND_PS_INDEX_04)
                            {
                                int XXX = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                                int YYYY = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 11, 15)));
                                response.DoorTimes = XXX * 10000 + YYYY;
                            }
                            else if (ddValue == CommandConstant.COMMAND_PS_INDEX_05)
                            {
                                int XXX = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                                int YYYY = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 11, 15)));
                                response.OptTimes = XXX * 10000 + YYYY;
                            }
                            else if (ddValue == CommandConstant.COMMAND_PS_INDEX_06)
                            {
                                // Indices 06 to 08 parse the whole first field kept in
                                // response.XXXX, e.g. "0042" gives 42; the second field is not
                                // used.
                                int XXXX = int.Parse(Encoding.ASCII.GetString(response.XXXX));
                                response.CutErrorTimes = XXXX;
                            }
                            else if (ddValue == CommandConstant.COMMAND_PS_INDEX_07)
                            {
                                int XXXX = int.Parse(Encoding.ASCII.GetString(response.XXXX));
                                response.AABatTimes = XXXX;
                            }
                            else if (ddValue == CommandConstant.COMMAND_PS_INDEX_08)
                            {
                                int XXXX = int.Parse(Encoding.ASCII.GetString(response.XXXX));
                                response.LiBatTimes = XXXX;
                            }
                            else if (ddValue == CommandConstant.COMMAND_PS_INDEX_09)
                            {
                                // Same two-plus-two digit decimal as indices 10 and 11, e.g. "05"
                                // and "50" give 5 + 0.5 = 5.5.
                                int XX = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 8, 10)));
                                int YYYY = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 13, 15)));
                                response.DC = XX + 0.01f * YYYY;
                            }
                        }
                        break;
                }
            }

            return response;
        }

        /// <summary>
        /// Pads values below 10 with one leading zero, e.g. 7 becomes "07" while 12 stays "12".
        /// </summary>
        private string ConvertToString(int num)
        {
            if (num < 10)
            {
                return "0" + num;
            }
            else
            {
                return num + "";
            }
        }

        public PNResponse PNResponseParse()
        {
            var response = new PNResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_PN_MIN_LENGTH))
            {
                // Joins a four-, a four- and a two-character field, stepping over the separators
                // at offsets 8 and 13, into one ten-character serial number with no separators.
                string indexCode = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8));
                string modelNameSection = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 9, 13));
                string sequenceNO = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 14, 16));
                response.SerialNO = indexCode + modelNameSection + sequenceNO;
            }

            return response;
        }

        public GZResponse GZResponseParse()
        {
            var response = new GZResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_GZ_MIN_LENGTH))
            {
                // The four ASCII digits at offsets 4-7 become the length, e.g. "0120" gives 120;
                // non-digits throw FormatException.
                response.Length = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8)));
            }

            return response;
        }

        public GTResponse GTResponseParse()
        {
            var response = new GTResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_GT_MIN_LENGTH))
            {
                // Same four-digit parse as GZResponseParse, stored as the time.
                response.Time = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8)));
            }

            return response;
        }

        public GLResponse GLResponseParse()
        {
            var response = new GLResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_GL_MIN_LENGTH))
            {
                // The two-character code at offsets 4-5 is turned into a language by GetLanguage.
                response.Language = GetLanguage(DataTransferHelper.SubArray(ResponseByte, 4, 6));
            }

            return response;
        }

        /// <summary>
        /// Maps the two-digit text codes "00" to "20" to languages; any other text, including a
        /// single digit without its leading zero, gives LanguageEnum.Invalid.
        /// </summary>
        private LanguageEnum GetLanguage(byte[] bytes)
        {
            LanguageEnum result = LanguageEnum.Invalid;
            switch (Encoding.ASCII.GetString(bytes))
            {
                case "00":
                    result = LanguageEnum.English;
                    break;

                case "01":
                    result = LanguageEnum.Chinese;
                    break;

                case "02":
                    result = LanguageEnum.German;
                    break;

                case "03":
                    result = LanguageEnum.Finnish;
                    break;

                case "04":
                    result = LanguageEnum.French;
                    break;

                case "05":
                    result = LanguageEnum.Greek;
                    break;

                case "06":
                    result = LanguageEnum.Italian;
                    break;

                case "07":
                    result = LanguageEnum.Dutch;
                    break;

                case "08":
                    result = LanguageEnum.Norwegian;
                    break;

                case "09":
                    result = LanguageEnum.Polish;
                    break;

                case "10":
                    result = LanguageEnum.Portuguese;
                    break;

                case "11":
                    result = LanguageEnum.Slovenian;
                    break;

                case "12":
                    result = LanguageEnum.Spanish;
                    break;

                case "13":
                    result = LanguageEnum.Swedish;
                    break;

                case "14":
                    result = LanguageEnum.Czech;
                    break;

                case "15":
                    result = LanguageEnum.Hungarian;
                    break;

                case "16":
                    result = LanguageEnum.Turkish;
                    break;

                case "17":
                    result = LanguageEnum.Russian;
                    break;

                case "18":
                    result = LanguageEnum.Danish;
                    break;

                case "19":
                    result = LanguageEnum.Japanese;
                    break;

                case "20":
                    result = LanguageEnum.Korean;
                    break;

                default:
                    result = LanguageEnum.Invalid;
                    break;
            }
            return result;
        }

        public DCResponse DCResponseParse()
        {
            var response = new DCResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_DC_MIN_LENGTH))
            {
                // Length and time are four ASCII digits each, on either side of the separator at
                // offset 8.
                response.Length = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8)));
                response.Time = int.Parse(Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 9, 13)));
            }

            return response;
        }

        public DSResponse DSResponseParse()
        {
            var response = new DSResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_DS_MIN_LENGTH))
            {
                // Byte 4 is read twice: here as the cartridge type, and again inside GetWidth as
                // the fallback width.
                response.Type = GetDSType(ResponseByte[4]);
                // Status comes from the bit flags in byte 6 through GetDSStatusV2, not from the
                // single-code mapping in GetDSStatus.
                response.Status = GetDSStatusV2(ResponseByte[6]);
                response.Length = GetDSLength(ResponseByte);
                response.ColumnLeft = GetColumnLeft(ResponseByte[13], ResponseByte[14]);
                response.Width = GetWidth(ResponseByte[16], ResponseByte[17], ResponseByte[4]);
                response.SGSerial = GetSGSerial(ResponseByte);
            }

            return response;
        }

        /// <summary>
        /// Returns the raw byte at offset 8 unchanged, as a number rather than text.
        /// </summary>
        private byte GetSGSerial(byte[] responseByte)
        {
            return responseByte[8];
        }

        /// <summary>
        /// Treats each of the low seven bits as its own flag, so several can be true at once: 0x06
        /// sets CabinOpen and NoMaterial, and 0 leaves every flag false. Bit 7 (0x80) is not read.
        /// </summary>
        private MaterialStatus GetDSStatusV2(byte v)
        {
            var status = new MaterialStatus()
            {
                ScissorsError = (v & 0x01) == 0x01,
                CabinOpen = (v & 0x02) == 0x02,
                NoMaterial = (v & 0x04) == 0x04,
                CancelPrint = (v & 0x08) == 0x08,
                InvalidMaterial = (v & 0x10) == 0x10,
                LowBattery = (v & 0x20) == 0x20,
                ValidationError = (v & 0x40) == 0x40,
            };
            return status;
        }

        /// <summary>
        /// Combines two bytes big-endian into a count and divides it by 80, e.g. 0x03 and 0xC0 give
        /// 960 / 80 = 12. A zero count falls back to the cartridge width from GetDSType, which is
        /// -1 or -2 for the exception type or an unknown type.
        /// </summary>
        private float GetWidth(byte widH, byte widL, byte type)
        {
            float result = 0;
            int value = (widH * 256) + widL;
            if (value == 0)
            {
                result =GetDSType(type);
            }
            else
            {
                result = (value * 1.0f) / (80.0f);
            }
            return result;
        }

        /// <summary>
        /// Big-endian 16-bit value, e.g. 0x01 and 0x2C give 256 + 44 = 300.
        /// </summary>
        private int GetColumnLeft(byte colH, byte colL)
        {
            return (colH * 256) + colL;
        }

        public DTResponse DTResponseParse()
        {
            var response = new DTResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_DT_MIN_LENGTH))
            {
                // Each helper reads its own offsets: label type at 15, paper colour at 9-10,
                // ribbon colour at 12-13 and the label count at 4-7.
                response.LabelType = GetLabelType(ResponseByte);
                response.PaperColor = GetPaperColor(ResponseByte);
                response.RibbColor = GetRibbonColor(ResponseByte);
                response.TotalLabel = GetTotalLabel(ResponseByte);
            }
            return response;
        }

        public DPResponse DPResponseParse()
        {
            var response = new DPResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_DP_MIN_LENGTH))
            {
                var str = Encoding.ASCII.GetString(ResponseByte);
                if (str != null)
                {
                    // Takes the text between the first ';' and the first '|' in the whole reply,
                    // e.g. "{DP;ABC|}" gives "ABC"; if either character is missing or sits at
                    // offset 0, MaterialName is left unset.
                    int index1 = str.IndexOf(";");
                    int index2 = str.IndexOf("|");
                    if (index1 > 0 && index2 > 0)
                    {
                        response.MaterialName = str.Substring(index1 + 1, index2 - index1 - 1);
                    }
                }
            }

            return response;
        }

        public WOResponse WOResponseParse()
        {
            var response = new WOResponse();
            // The minimum here is 11, so 11- and 12-byte replies reach the old-firmware branch;
            // lengths 13, 14 or above 16 pass the check but fill nothing.
            if (IsResponseBytesLengthValid(11))
            {
                // Reply length picks the layout: 16 bytes has a seven-character name, 15 bytes has
                // a six-character one. The version is built from bytes 11 and 13, or 10 and 12,
                // with the byte between them skipped. An 11 or 12 byte reply comes from old
                // firmware and carries neither.
                if (ResponseByte.Length == 16)
                {
                    byte[] modelNameBytes = DataTransferHelper.SubArray(ResponseByte, 4, 10);
                    response.ModelName = Encoding.ASCII.GetString(modelNameBytes);
                    // For example, bytes 1 and 4 give 1*256 + 4 = 260, stored as the decimal text
                    // "260".
                    response.Version = Convert.ToString((ResponseByte[11] * 256) + ResponseByte[13]);
                }
                else if (ResponseByte.Length == 15)
                {
                    byte[] modelNameBytes = DataTransferHelper.SubArray(ResponseByte, 4, 9);
                    response.ModelName = Encoding.ASCII.GetString(modelNameBytes);
                    response.Version = Convert.ToString((ResponseByte[10] * 256) + ResponseByte[12]);
                }
                else if (ResponseByte.Length == 12 || ResponseByte.Length == 11)
                {
                    Logger.Warn("An Old firmware is used.");
                }
            }

            return response;
        }

        public DHResponse DHResponseParse()
        {
            var response = new DHResponse();
            // Cache is set to -1 before the length check, so any byte that matches no case leaves
            // -1.
            response.Cache = -1;
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_DH_MIN_LENGTH))
            {
                // Byte 4 is compared with the ByteConstant values Num1 to Num9, each mapped to its
                // digit times 1000, e.g. Num3 gives 3000; any other byte gives -1.
                switch (ResponseByte[4])
                {
                    case ByteConstant.Num1: response.Cache = 1000; break;

                    case ByteConstant.Num2: response.Cache = 2000; break;

                    case ByteConstant.Num3: response.Cache = 3000; break;

                    case ByteConstant.Num4: response.Cache = 4000; break;

                    case ByteConstant.Num5: response.Cache = 5000; break;

                    case ByteConstant.Num6: response.Cache = 6000; break;

                    case ByteConstant.Num7: response.Cache = 7000; break;

                    case ByteConstant.Num8: response.Cache = 8000; break;

                    case ByteConstant.Num9: response.Cache = 9000; break;

                    default: response.Cache = -1; break;
                }
            }

            return response;
        }

        public DBResponse DBResponseParse()
        {
            var response = new DBResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_DB_MIN_LENGTH))
            {
                // Shifts byte 4 into the high eight bits and adds byte 6, skipping byte 5, e.g. 2
                // and 16 give 512 + 16 = 528, returned as the text "528".
                response.FirmwareVersion = Convert.ToString((ResponseByte[4] << 8) + ResponseByte[6]);
            }
            return response;
        }

        /// <summary>
        /// Reads bytes 9, 10 and 11 as a 24-bit big-endian number and divides it by 8 with integer
        /// division, e.g. 0x00, 0x01, 0x40 give 320 / 8 = 40; any remainder is dropped.
        /// </summary>
        private int GetDSLength(byte[] responseByte)
        {
            int length = 0;
            byte[] dataLengthBytes = new byte[3];
            for (int i = 9; i < 12; i++)
            {
                dataLengthBytes[i - 9] = responseByte[i];
            }

            for (int i = 0; i < 3; i++)
            {
                // The shift is 16, then 8, then 0, so the first copied byte is the most
                // significant.
                int shift = (3 - 1 - i) * 8;
                length += ((dataLengthBytes[i] & 0xFF) << shift);
            }

            return length / 8;
        }

        /// <summary>
        /// Maps a single status code from 0 to 6 to one enum value; code 1 and any code outside
        /// that range give InvalidMaterial.
        /// </summary>
        private MaterialStatusEnum GetDSStatus(byte value)
        {
            MaterialStatusEnum result = MaterialStatusEnum.InvalidMaterial;
            switch (value)
            {
                case 0:
                    result = MaterialStatusEnum.NormalMaterial;
                    break;

                case 1:
                    result = MaterialStatusEnum.InvalidMaterial;
                    break;

                case 2:
                    result = MaterialStatusEnum.NoMaterial;
                    break;

                case 3:
                    result = MaterialStatusEnum.ScissorsError;
                    break;

                case 4:
                    result = MaterialStatusEnum.CabinOpen;
                    break;

                case 5:
                    result = MaterialStatusEnum.CancelPrint;
                    break;

                case 6:
                    result = MaterialStatusEnum.ValidationError;
                    break;
                default:
                    result = MaterialStatusEnum.InvalidMaterial;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Turns a cartridge type byte into the number in the matching constant's name, e.g.
        /// TYPE_MM_12 gives 12; the exception type gives -1 and any other byte gives -2, so callers
        /// can tell the two apart.
        /// </summary>
        private int GetDSType(byte value)
        {
            int result = -2;
            switch (value)
            {
                case CartridgeConstant.TYPE_MM_6:
                    result = 6;
                    break;

                case CartridgeConstant.TYPE_MM_10:
                    result = 10;
                    break;

                case CartridgeConstant.TYPE_MM_12:
                    result = 12;
                    break;

                case CartridgeConstant.TYPE_MM_14:
                    result = 14;
                    break;

                case CartridgeConstant.TYPE_MM_16:
                    result = 16;
                    break;

                case CartridgeConstant.TYPE_MM_18:
                    result = 18;
                    break;

                case CartridgeConstant.TYPE_MM_22:
                    result = 22;
                    break;

                case CartridgeConstant.TYPE_MM_24:
                    result = 24;
                    break;

                case CartridgeConstant.TYPE_MM_26:
                    result = 26;
                    break;

                case CartridgeConstant.TYPE_MM_28:
                    result = 28;
                    break;

                case CartridgeConstant.TYPE_MM_32:
                    result = 32;
                    break;

                case CartridgeConstant.TYPE_MM_36:
                    result = 36;
                    break;

                case CartridgeConstant.TYPE_MM_40:
                    result = 40;
                    break;

                case CartridgeConstant.TYPE_MM_EXCEPTION:
                    result = -1;
                    break;

                default:
                    result = -2;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Passes the four bytes at offsets 4-7 to
        /// DataTransferHelper.ConvertFourASCIIBytesToDecimal and returns its result unchanged.
        /// </summary>
        private int GetTotalLabel(byte[] responseByte)
        {
            return DataTransferHelper.ConvertFourASCIIBytesToDecimal(DataTransferHelper.SubArray(responseByte, 4, 8));
        }

        private MaterialColorEnum GetRibbonColor(byte[] responseByte)
        {
            // The two-character code at offsets 12-13 is decoded through the same colour table as
            // the paper colour.
            var bytes = DataTransferHelper.SubArray(responseByte, 12, 14);
            var colorCode = Encoding.ASCII.GetString(bytes);
            return GetMaterialColorEnum(colorCode);
        }

        private MaterialColorEnum GetPaperColor(byte[] responseByte)
        {
            var bytes = DataTransferHelper.SubArray(responseByte, 9, 11);
            var colorCode = Encoding.ASCII.GetString(bytes);
            return GetMaterialColorEnum(colorCode);
        }

        /// <summary>
        /// Matches the code string exactly against the LabelConstant colour strings, so any text
        /// equal to none of them gives Invalid; COLOR_UNDEFINE maps to Undefined, which is a
        /// separate value from Invalid.
        /// </summary>
        private MaterialColorEnum GetMaterialColorEnum(string colorCode)
        {
            MaterialColorEnum result = MaterialColorEnum.Invalid;
            switch (colorCode)
            {
                case LabelConstant.COLOR_BLACK:
                    result = MaterialColorEnum.Black;
                    break;

                case LabelConstant.COLOR_WHITE:
                    result = MaterialColorEnum.White;
                    break;

                case LabelConstant.COLOR_YELLOW:
                    result = MaterialColorEnum.Yellow;
                    break;

                case LabelConstant.COLOR_RED:
                    result = MaterialColorEnum.Red;
                    break;

                case LabelConstant.COLOR_BLUE:
                    result = MaterialColorEnum.Blue;
                    break;

                case LabelConstant.COLOR_GREEN:
                    result = MaterialColorEnum.Green;
                    break;

                case LabelConstant.COLOR_ORANGE:
                    result = MaterialColorEnum.Orange;
                    break;

                case LabelConstant.COLOR_SILVERY:
                    result = MaterialColorEnum.Silvery;
                    break;

                case LabelConstant.COLOR_TRANSPARENT:
                    result = MaterialColorEnum.Transparent;
                    break;

                case LabelConstant.COLOR_VIOLET:
                    result = MaterialColorEnum.Violet;
                    break;

                case LabelConstant.COLOR_BROWN:
                    result = MaterialColorEnum.Brown;
                    break;

                case LabelConstant.COLOR_GOLD:
                    result = MaterialColorEnum.Gold;
                    break;

                case LabelConstant.COLOR_PINK:
                    result = MaterialColorEnum.Pink;
                    break;

                case LabelConstant.COLOR_LIGHT_BLUE:
                    result = MaterialColorEnum.LightBlue;
                    break;

                case LabelConstant.COLOR_LIGHT_GREEN:
                    result = MaterialColorEnum.LightGreen;
                    break;

                case LabelConstant.COLOR_UNDEFINE:
                    result = MaterialColorEnum.Undefined;
                    break;

                default:
                    result = MaterialColorEnum.Invalid;
                    break;
            }

            return result;
        }

        private MaterialTypeEnum GetLabelType(byte[] responseByte)
        {
            var materialType = MaterialTypeEnum.Invalid;
            // Byte 15 is an ASCII digit parsed to an int, so the case labels only ever match
            // the values 0 to 4. A non-digit throws FormatException.
            switch (Int32.Parse(Encoding.ASCII.GetString(new byte[] { responseByte[15] })))
            {
                case LabelConstant.LABEL_TYPE_CONTINUOUS:
                    materialType = MaterialTypeEnum.Consecutive;
                    break;

                case LabelConstant.LABEL_TYPE_CONTINUOUS_CABLE:
                    materialType = MaterialTypeEnum.Wrap;
                    break;

                case LabelConstant.LABEL_TYPE_DIE_CUT_CABLE:
                    materialType = MaterialTypeEnum.PreCut;
                    break;

                case LabelConstant.LABEL_TYPE_F:
                    materialType = MaterialTypeEnum.FType;
                    break;

                case LabelConstant.LABEL_TYPE_GENERAL_DIE_CUTTING:
                    materialType = MaterialTypeEnum.GeneralDieCutting;
                    break;

                default:
                    materialType = MaterialTypeEnum.Invalid;
                    break;
            }

            return materialType;
        }

        /// <summary>
        /// Never returns false: a short reply is logged and then throws LanrotorException. A null
        /// reply throws NullReferenceException instead.
        /// </summary>
        private bool IsResponseBytesLengthValid(int minLength)
        {
            if (ResponseByte.Length < minLength)
            {
                Logger.Info("Response length is:" + ResponseByte.Length);
                throw new LanrotorException(LanrotorException.RESPONSE_BYTES_LENGTH_ERROR);
            }
            return true;
        }

        public PIResponse PIResponseParse()
        {
            var response = new PIResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_PI_MIN_LENGTH))
            {
                // Keeps the four characters at offsets 4-7 as raw text, without parsing or
                // trimming.
                string info = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 8));
                response.Info = info;
            }

            return response;
        }

        public GAResponse GAResponseParse()
        {
            var response = new GAResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_GA_MIN_LENGTH))
            {
                // Seven characters at offsets 4-10 are kept as text without trimming, so leading
                // zeros and spaces stay.
                string articleNumber = Encoding.ASCII.GetString(DataTransferHelper.SubArray(ResponseByte, 4, 11));
                response.ArticleNumber = articleNumber;
            }

            return response;
        }


        public GOResponse GOResponseParse()
        {
            var response = new GOResponse();
            if (IsResponseBytesLengthValid(CommandConstant.RESPONSE_GO_MIN_LENGTH))
            {
                // Bytes 4 and 5 are decoded directly as two characters and left as text, not
                // parsed to a number.
                string optocouplerCalibrationValue = Encoding.ASCII.GetString(new byte[] { ResponseByte[4], ResponseByte[5] });
                response.OptocouplerCalibrationValue = optocouplerCalibrationValue;
            }

            return response;
        }
    }
}
