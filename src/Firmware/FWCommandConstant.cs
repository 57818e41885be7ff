namespace XT3000PrinterLibrary.Firmware
{
    public class FWCommandConstant
    {

        /// <summary>
        /// Requests and printer replies share these codes. For example, BootApply_CMD is answered
        /// by BootApplyOK_CMD, and BootUpdate_CMD by BootUpdateOK_CMD or Repeat_CMD.
        /// </summary>
        public const byte WO_CMD = 0x00; //Get Serial Number & Firmware version
        public const byte ZZ_CMD = 0x01;
        public const byte XT_CMD = 0x02;
        public const byte DS_CMD = 0x03;
        public const byte DH_CMD = 0x04;
        public const byte SG_CMD = 0x05;
        public const byte Repeat_CMD = 0x06;
        public const byte BootApplyFail_CMD = 0x07;
        public const byte BootApplyOK_CMD = 0x08; //擦除OK
        public const byte BootApply_CMD = 0x09; //擦除
        public const byte BootUpdate_CMD = 0x0A; //2K Data Update with Bulk(2048 byte)
        public const byte BootUpdateComp_CMD = 0x0B; //UpdateParameter
        public const byte BootUpdateOK_CMD = 0x0C; //Update OK
        public const byte BootUpdateFail_CMD = 0x0D; //Update Fail
        public const byte BootModeAPP_CMD = 0x0E; //應用模式
        public const byte BootModeBoot_CMD = 0x0F; //進入BOOT模式
        public const byte BootApplyBootOK_CMD = 0x10; //設為BOOT模式
        public const byte BootApplyBootFail_CMD = 0x11; //設為BOOT模式Fail		
        public const byte BootApplyAPPOK_CMD = 0x12; //設為應用模式 OK
        public const byte BootApplyAPPFail_CMD = 0x13; //設為應用模式 Fail

        public const int BLE_COMMAND_TIMEOUT = 15000;
        /// <summary>
        /// Payload bytes per burn package. The frame length field is two bytes, so this must stay
        /// at or below 65535.
        /// </summary>
        public const int BLE_UPDATE_PACKAGE_SIZE = 2048;
    }
}
