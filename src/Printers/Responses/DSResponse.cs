/*
 * Holds a status reply with type, material flags, length and size fields, plus checks on them;
 * ToString leaves out SGSerial.
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class DSResponse
    {
        public int Type { get; set; }
        public MaterialStatus Status { get; set; }
        public int Length { get; set; }
        public int ColumnLeft { get; set; }
        public float Width { get; set; }
        public byte SGSerial { get; set; }

        public override string ToString()
        {
            return "{DS;" + this.Type + "," + this.Status + "," + this.Length + "," + this.ColumnLeft + "," + this.Width + "|}";
        }

        /// <summary>
        /// Any Type other than 7 counts as valid.
        /// </summary>
        public bool IsTypeValid()
        {
            return this.Type != 7;
        }

        /// <summary>
        /// CancelPrint and LowBattery are not checked; a null Status throws NullReferenceException.
        /// </summary>
        public bool IsStatusValid()
        {
            return !(this.Status.CabinOpen || this.Status.InvalidMaterial || this.Status.NoMaterial || this.Status.ScissorsError || this.Status.ValidationError);
        }

        /// <summary>
        /// Both ends are inclusive: with Length 50, 0 and 50 pass but 50.5 fails.
        /// </summary>
        public bool IsLengthValid(float printLength)
        {
            return printLength >= 0 && printLength <= this.Length;
        }

        public bool IsValidationError()
        {
            return this.Status.ValidationError;
        }
    }
}
