/*
 * Holds the two-character optocoupler calibration text from a GO reply; ToString wraps it as
 * {GO;value|}.
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class GOResponse
    {
        public string OptocouplerCalibrationValue { get; set; }

        public override string ToString()
        {
            return $"{{GO;{OptocouplerCalibrationValue}|}}";
        }
    }
}
