/*
 * Set of material and device error flags, all false until set. ToString lists each flag as a
 * Name:value pair joined by commas. DSResponse.IsStatusValid reads five of them, leaving out
 * CancelPrint and LowBattery.
 */
namespace XT3000PrinterLibrary.Printers.Responses
{
    public class MaterialStatus
    {
        public bool ScissorsError = false;
        public bool CabinOpen = false;
        public bool NoMaterial = false;
        public bool CancelPrint = false;
        public bool InvalidMaterial = false;
        public bool LowBattery = false;
        public bool ValidationError = false;

        public override string ToString()
        {
            return $"ScissorsError:{ScissorsError}," +
                $"CabinOpen:{CabinOpen}," +
                $"NoMaterial:{NoMaterial}," +
                $"CancelPrint:{CancelPrint}," +
                $"InvalidMaterial:{InvalidMaterial}," +
                $"LowBattery:{LowBattery}," +
                $"ValidationError:{ValidationError}";
        }
    }
}
