/*
 * Base for printer commands. It holds a name and the raw bytes to send, and it passes itself to a
 * connection module through one of three execute variants: plain send, firmware upgrade send or
 * no-read send. LabelTypeUsed is an optional tag that SetLabelTypeUsed sets.
 */
using System.Text;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Printers.LowLevel;
using XT3000PrinterLibrary.Printers.Responses;
using static XT3000PrinterLibrary.Utils.DataTransferHelper;

namespace XT3000PrinterLibrary.Commands
{
    public abstract class AbstractCommand
    {
        //command name
        public string Name { get; set; }
        //command bytes
        public byte[] Data { get; set; }

        /// <summary>
        /// Set to Invalid by the two-argument constructor; the parameterless constructor leaves it
        /// at the enum's default value.
        /// </summary>
        public MaterialTypeEnum LabelTypeUsed { get; private set; }

        public AbstractCommand()
        {
        }

        public AbstractCommand(string name, byte[] data)
        {
            Name = name;
            Data = data;
            LabelTypeUsed = MaterialTypeEnum.Invalid;
        }

        public override string ToString()
        {
            // Decodes the whole Data array as ASCII; a null Data makes GetString throw
            // ArgumentNullException.
            return Encoding.ASCII.GetString(Data);
        }

        internal virtual LanroTorResponse execute(LanrotorAbstractConnectionModule module) => module.SendCommand(this);

        internal virtual LanroTorResponse executeForUpgradeFirmware(LanrotorAbstractConnectionModule module) => module.SendUpgradeFirmwareCommand(this);

        internal virtual LanroTorResponse executeForNoRead(LanrotorAbstractConnectionModule module) => module.SendNoReadCommand(this);

        /// <summary>
        /// Returns this so the call can be chained onto the construction of a command.
        /// </summary>
        public AbstractCommand SetLabelTypeUsed(MaterialTypeEnum materialTypeEnum)
        {
            LabelTypeUsed = materialTypeEnum;
            return this;
        }
    }

    public class AbstractParameterData
    {
        //data item name
        public string Name { get; set; }
        //data item value
        public byte[] Value { get; set; }

        public AbstractParameterData()
        {
        }
    }
}
