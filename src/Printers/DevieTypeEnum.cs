/*
 * Supported device types; INVALID is 0, so an unset value of this enum reads as INVALID.
 */
namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// 支持的机器类型
    /// </summary>
    public enum DevieTypeEnum
    {
        INVALID = 0,
        TMGOS = 1,
        TMGO = 2
    }
}
