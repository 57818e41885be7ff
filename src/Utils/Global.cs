/*
 * Process-wide limits, timeouts, intervals and identifiers used by the printer connection code.
 */
using System;

namespace XT3000PrinterLibrary.Utils
{
    public class Global
    {
        /// <summary>
        /// These arrays are readonly fields, but their elements can still be reassigned at run
        /// time.
        /// </summary>
        public static readonly String[] PRINTER_TYPES_SUPPORTED = { "TM" };

        public static readonly String[] PRINTER_TYPES_MANUAL_CUT = { "TMGOS" ,"TM GO S"};

        public const int DATA_VALIDATION_ERROR_REPEAT = 5;
        public const int BLE_PRINT_SPEED = 7;
        /// <summary>
        /// Timeouts are in milliseconds: 10 * 1000 is ten seconds for BLE commands, against three
        /// seconds for USB.
        /// </summary>
        public const int BLE_COMMAND_TIMEOUT_SPAN = 10 * 1000;
        public const int USB_COMMAND_TIMEOUT_SPAN = 3 * 1000;
        public const int BLE_COMMAND_TIMEOUT_SPAN_SHORT = 500;
        public const int BLE_CONNECT_TIMEOUT_SPAN = 10 * 1000;
        public const int BLE_SET_NOTIFICATION_SPAN = 600;
        public const int BLE_DISCOVER_SERVICES_SPAN = 600;

        public const int BLE_MANUAL_CUT_TIMEOUT = 15 * 1000;

        public const int REQUEST_FAIL_RETRY_COUNT = 5;

        public const int MAX_FEED_PAPER_LENGTH = 9999;

        public static readonly string[] SUPPORTED_CONNECTIONS = { "BLE", "USB" };

        public const int MM_DOT_UNIT = 8;

        public const int TYPE_COMPRESS = 6;
        public const int TYPE_NOT_COMPRESS = 1;
        public const int BLE_MAX_SG_DATA_LENGTH = 1920;
        public const int BLE_DATA_SEND_INTERVAL = 30;   //ms
        public const int USB_DATA_SEND_INTERVAL = 0;   //ms
        public const int USB_DATA_READ_INTERVAL = 10;   //ms
        public const int USB_DATA_NO_READ_INTERVAL = 30;   //ms
        public const int USB_WRITE_TIMEOUT = 3000;   //ms
        public const int USB_MTU = 2000;
        public const int MAX_TIME = 9999;

        public const int DEFAULT_OFF_TIME = 300;

        /// <summary>
        /// 56 at MM_DOT_UNIT 8 per millimetre gives 7 mm, matching the inline note.
        /// </summary>
        public const int MIN_LABEL_LENGTH = 56; //7mm
        public const int PHYSICAL_MARGIN = 124;
        public const int MIN_LENGTH_CUT = 48;

        public const string DEVICE_NAME_TMGOS = "TMGOS";
        public const string DEVICE_NAME_TMGO = "TMGO";

        /// <summary>
        /// Lowercase vid_ and pid_ substrings, in the form used in Windows USB device instance
        /// paths.
        /// </summary>
        public const string LANROTOR_VID = "vid_1b93";
        public const string TMGO_PID = "pid_101a";
        public const string LOG_FOLDER_NAME = "TMGO";
        public const string LOG_CONFIG_FILE_NAME = "Log.config";

        public const string DEFAULT_LOG_OUTPUT_FILE_NAME = "TMGO-PC.log";

        public const int BLE_DISCOVERY_TIMEOUT = 10;

        /// <summary>
        /// Taken high byte first, WO_PARAMETER_HI and WO_PARAMETER_LO form the 16-bit value 0x0002.
        /// </summary>
        public const byte WO_PARAMETER_HI = 0x00;
        public const byte WO_PARAMETER_LO = 0x02;

        public const byte SG_MAX_SERIAL_NUMBER = 99;

        public const int BLE_FW_MAX_SEND_COUNT = 5;

        public const int USB_READ_WRITE_TIMEOUT_RETRY = 1;
    }
}
