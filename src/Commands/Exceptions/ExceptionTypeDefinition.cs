/*
 * Holds pairs of user-facing Chinese messages and six-digit string codes for the library's errors,
 * which are passed to exception constructors such as those in CommandDG. The leading digit groups
 * them: 1 for Bluetooth, 2 for label format, 3 for printer responses, 4 for command construction
 * and 5 for WiFi. The fields are static but neither readonly nor const, so any code can reassign
 * them at runtime.
 */
namespace XT3000PrinterLibrary.Commands.Exceptions
{
    public class ExceptionTypeDefinition
    {
        /// <summary>
        /// Bluetooth errors, codes 1000xx: the adapter is not turned on, or a permission must be
        /// requested by hand on Android M and later.
        /// </summary>
        public static string BLUETOOTH_NOT_OPEN_MESSAGE = "蓝牙未打开";
        public static string BLUETOOTH_NOT_OPEN_CODE = "100000";

        public static string BLUETOOTH_PERMISSION_NOT_GRANTED_AFTER_M_MESSAGE = "Android M之后必须手动请求权限";
        public static string BLUETOOTH_PERMISSION_NOT_GRANTED_AFTER_M_CODE = "100001";




        /// <summary>
        /// Label format errors, codes 2000xx: the format exceeds the maximum length, or its data
        /// content is empty.
        /// </summary>
        public static string FORMAT_LENGTH_TOO_LARGE_MASSAGE = "标签格式长度超过最大长度";
        public static string FORMAT_LENGTH_TOO_LARGE_CODE = "200001";

        public static string FORMAT_IS_NULL_MASSAGE = "标签的数据内容为空";
        public static string FORMAT_IS_NULL_CODE = "200002";



        /// <summary>
        /// Response errors, codes 3000xx: a final timeout after retries, an invalid packet size, a
        /// waiting timeout, a full response queue, a negative response from the printer, and a
        /// failed response check.
        /// </summary>
        public static string RESPONSE_FINAL_TIMEOUT_MESSAGE = "响应事务数据包经过重试之后仍然超时";
        public static string RESPONSE_FINAL_TIMEOUT_CODE = "300001";

        public static string RESPONSE_SIZE_INVALID_MESSAGE = "响应事务数据包大小无效";
        public static string RESPONSE_SIZE_INVALID_CODE = "300002";

        public static string RESPONSE_TIMEOUT_MESSAGE = "等待响应事务数据包超时";
        public static string RESPONSE_TIMEOUT_CODE = "300003";

        public static string RESPONSE_CONSUME_TIMEOUT_MESSAGE = "消耗响应等待超时，响应队列满，继续放入响应";
        public static string RESPONSE_CONSUME_TIMEOUT_CODE = "300004";

        public static string RESPONSE_ERROR_MESSAGE = "打印机返回否定响应（即响应错误）";
        public static string RESPONSE_ERROR_CODE = "300005";

        public static string RESPONSE_CHECK_INVALID_MESSAGE = "打印机返回的响应校验失败";
        public static string RESPONSE_CHECK_INVALID_CODE = "300006";

        /// <summary>
        /// Barcode content checks, one code per symbology from 400001 to 400006, followed by an
        /// empty FD text at 400007.
        /// </summary>
        public static string COMMAND_CODE_39_VALUE_INVALID_MESSAGE = "code39条码内容无效";
        public static string COMMAND_CODE_39_VALUE_INVALID_CODE = "400001";

        public static string COMMAND_CODE_128_VALUE_INVALID_MESSAGE = "code128条码内容无效";
        public static string COMMAND_CODE_128_VALUE_INVALID_CODE = "400002";

        public static string COMMAND_EAN_8_VALUE_INVALID_MESSAGE = "EAN-8条码内容无效";
        public static string COMMAND_EAN_8_VALUE_INVALID_CODE = "400003";

        public static string COMMAND_EAN_13_VALUE_INVALID_MESSAGE = "EAN-13条码内容无效";
        public static string COMMAND_EAN_13_VALUE_INVALID_CODE = "400004";

        public static string COMMAND_INTERLEAVED_2OF5_VALUE_INVALID_MESSAGE = "交叉二五码条码内容无效";
        public static string COMMAND_INTERLEAVED_2OF5_VALUE_INVALID_CODE = "400005";

        public static string COMMAND_UPC_A_VALUE_INVALID_MESSAGE = "UPC-A条码内容无效";
        public static string COMMAND_UPC_A_VALUE_INVALID_CODE = "400006";

        public static string COMMAND_FD_VALUE_INVALID_MESSAGE = "FD命令文本内容为空";
        public static string COMMAND_FD_VALUE_INVALID_CODE = "400007";

        /// <summary>
        /// DG construction errors: a wrong byte count, or an image file that cannot be found.
        /// </summary>
        public static string COMMAND_DG_CREATE_ERROR_MESSAGE = "DG命令构造出错，字节数不正确";
        public static string COMMAND_DG_CREATE_ERROR_CODE = "400008";

        public static string COMMAND_DG_BITMAP_IS_NULL_MESSAGE = "DG命令构造出错，找不到图片文件";
        public static string COMMAND_DG_BITMAP_IS_NULL_CODE = "400009";


        /// <summary>
        /// DU errors: a wrong byte count, a font file that cannot be found, or an empty file path.
        /// </summary>
        public static string COMMAND_DU_CREATE_ERROR_MESSAGE = "DU命令构造出错，字节数不正确";
        public static string COMMAND_DU_CREATE_ERROR_CODE = "400010";

        public static string COMMAND_DU_FILE_IS_NULL_MESSAGE = "DU命令构造出错，找不到字体文件";
        public static string COMMAND_DU_FILE_IS_NULL_CODE = "400011";

        public static string COMMAND_DU_FILE_PATH_IS_NULL_MESSAGE = "DU命令构造出错，文件路径为空";
        public static string COMMAND_DU_FILE_PATH_IS_NULL_CODE = "400012";


        public static string COMMAND_GF_FILE_PATH_IS_NULL_MESSAGE = "GF命令构造出错，文件路径为空";
        public static string COMMAND_GF_FILE_PATH_IS_NULL_CODE = "400013";

        /// <summary>
        /// WiFi errors, codes 500000 to 500002; the last one is for not being connected to the
        /// printer's WiFi.
        /// </summary>
        public static string WIFI_NOT_OPEN_MESSAGE = "WiFi未启用";
        public static string WIFI_NOT_OPEN_CODE = "500000";

        public static string WIFI_DISCONNECTED_MESSAGE = "WiFi未启用";
        public static string WIFI_DISCONNECTED_CODE = "500001";

        public static string WIFI_CONNECT_TARGET_MESSAGE = "未连接打印机的WiFi";
        public static string WIFI_CONNECT_TARGET_CODE = "500002";

    }
}
