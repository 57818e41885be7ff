/*
 * Decodes an article number from bytes 3 to 6 of the advertisement payload. Each byte gives two
 * values, from GetHighBits then GetLowBits, which ConvertLetter turns into text and which are
 * joined in byte order. One F character is then dropped.
 */
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Printers.BleAd.model
{
    public class ArtNoStatus : AbstractItemStatus
    {
        public string ArtNo
        {
            get;
        }
        public ArtNoStatus(byte[] customData)
        {
            // At least seven bytes are needed because index 6 is read; a shorter or null array
            // leaves ArtNo null.
            if (customData != null && customData.Length > 6)
            {
                StatusValid = true;
                string firstCode = ConvertLetter(DataTransferHelper.GetHighBits(customData[3])) + ConvertLetter(DataTransferHelper.GetLowBits(customData[3]));
                string secondCode = ConvertLetter(DataTransferHelper.GetHighBits(customData[4])) + ConvertLetter(DataTransferHelper.GetLowBits(customData[4]));
                string thirdCode = ConvertLetter(DataTransferHelper.GetHighBits(customData[5])) + ConvertLetter(DataTransferHelper.GetLowBits(customData[5]));
                string fourthCode = ConvertLetter(DataTransferHelper.GetHighBits(customData[6])) + ConvertLetter(DataTransferHelper.GetLowBits(customData[6]));
                var fullCode = firstCode + secondCode + thirdCode + fourthCode;

                // Only the first F is removed. Values 1,2,3,4,5,6,7,15 give "1234567F" and then
                // "1234567", while "12F4F" would become "124F".
                var indexOf = fullCode.IndexOf("F");
                if (indexOf > -1)
                {
                    fullCode = fullCode.Remove(indexOf, 1);
                }

                ArtNo = fullCode;
            }
            else
            {
                StatusValid = false;
                ArtNo = null;
            }
        }

        /// <summary>
        /// Values 10 to 15 become A to F, and any other value is written in decimal, so 9 gives "9"
        /// and 16 would give "16".
        /// </summary>
        private string ConvertLetter(int number)
        {
            switch (number)
            {
                case 10:
                    return "A";
                case 11:
                    return "B";
                case 12:
                    return "C";
                case 13:
                    return "D";
                case 14:
                    return "E";
                case 15:
                    return "F";
                default:
                    return "" + number;
            }
        }
    }
}
