/*
 * Receives printer error events, one method per condition named in its comments: material, cutter,
 * cabin door, a cancelled print, the data check, a command timeout and the handshake. Two calls
 * carry numbers: the material length left and needed as floats, and the material count left and
 * needed as ints. The timeout call carries the command name.
 */
using System;
using XT3000PrinterLibrary.Commands.Exceptions;

namespace XT3000PrinterLibrary.Printers
{
    public interface IExceptionCallback
    {
        /**
         * 非法的耗材类型
         */
        void OnInvalidMaterial();
        /**
         * 找不到耗材
         */
        void OnNoMaterial();
        /**
         * 剪刀错误
         */
        void OnScissorsError();
        /**
         * 舱门开启错误
         */
        void OnCabinOpen();
        /**
         * 中止打印动作
         */
        void OnCancelPrint();
        /**
         * 打印数据校验错误
         */
        void OnPrintDataValidationError();

        /**
         * 耗材长度不够
         */
        void OnMaterialLengthInsufficient(float materialLengthLeft, float lengthNeeded);
        /**
         * 耗材数量不够
         */
        void OnMaterialCountInsufficient(int materialCountLeft, int countNeeded);
        /**
         * 打印机耗材被预设为界刀卷，但实际放置打孔卷
         */
        void OnMaterialTypeError();
        /**
         * 设备超时
         */
        void OnCommandTimeoutError(String CommandName);
        /**
         * 握手错误，可以情况重启打印机重试
         */
        void OnHandShakeError();
    }

}
