/*
 * Three internal log levels, Info, Warn and Error, numbered 0 to 2 by default.
 */
namespace XT3000PrinterLibrary.LoggerUtils
{
    internal enum LogLevelEnum
    {
        Info,
        Warn,
        Error
    };

}
