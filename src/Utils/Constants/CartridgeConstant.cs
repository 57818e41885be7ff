/*
 * Integer codes for cartridge widths and for cartridge or printer states.
 */
namespace XT3000PrinterLibrary.Utils.Constants
{
    public class CartridgeConstant
    {

        /// <summary>
        /// Width codes are not in width order: 16 mm maps to 13, and 7 belongs to
        /// TYPE_MM_EXCEPTION, between 24 mm (6) and 26 mm (8).
        /// </summary>
        public const int TYPE_MM_6 = 0;
        public const int TYPE_MM_10 = 1;
        public const int TYPE_MM_12 = 2;
        public const int TYPE_MM_14 = 3;
        public const int TYPE_MM_16 = 13;
        public const int TYPE_MM_18 = 4;
        public const int TYPE_MM_22 = 5;
        public const int TYPE_MM_24 = 6;
        public const int TYPE_MM_26 = 8;
        public const int TYPE_MM_28 = 9;
        public const int TYPE_MM_32 = 10;
        public const int TYPE_MM_36 = 11;
        public const int TYPE_MM_40 = 12;
        public const int TYPE_MM_EXCEPTION = 7;


        /// <summary>
        /// Status codes 0 to 6 reuse numbers that the width codes also use, so a bare int does not
        /// show which set it belongs to.
        /// </summary>
        public const int STATUS_CARTRIDGE_VALID = 0;
        public const int STATUS_CARTRIDGE_INVALID = 1;
        public const int STATUS_CARTRIDGE_UNMOUNT = 2;
        public const int STATUS_CUTTER_ERROR = 3;
        public const int STATUS_CABIN_OPEN = 4;
        public const int STATUS_CANCEL_PRINT = 5;
        public const int VALIDATION_ERROR = 6;


    }
}
