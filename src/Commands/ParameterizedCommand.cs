/*
 * Builds a command from a name and parameter bytes and sends it through the connection module's
 * parameter path. The data is the prefix, the name and a semicolon, then the parameter value, then
 * the postfix, computed once in the constructor. SplitToChunks cuts that data into MTU-sized
 * pieces.
 */
using System;

using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Utils;
using LanroTorResponse = XT3000PrinterLibrary.Printers.LanroTorResponse;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands
{
    public class ParameterizedCommand : AbstractCommand
    {
        /// <summary>
        /// Setting it later does not rebuild Data, which was fixed in the constructor.
        /// </summary>
        public AbstractParameterData ParameterData { get; set; }

        public ParameterizedCommand(string name, AbstractParameterData parameterData)
        {
            Name = name;
            ParameterData = parameterData;

            Data = ConstructCompleteCommand(name, parameterData);
        }

        internal override LanroTorResponse execute(LanrotorAbstractConnectionModule lanrotorAbstractConnectionModule)
        {
            // Overrides the plain send so the module handles this instance as a parameter command.
            return lanrotorAbstractConnectionModule.SendParameterCommand(this);
        }

        public byte[][] SplitToChunks(LanrotorAbstractConnectionModule lanrotorAbstractConnectionModule)
        {
            return ChunkArray(Data, lanrotorAbstractConnectionModule.MTU);
        }
      

        private byte[][] ChunkArray(byte[] data, int dataOneTime)
        {
            int index = 0;
            int length = data.Length;

            // Chunk count is the rounded-up quotient: 10 bytes with a size of 4 give 3 chunks,
            // starting at 0, 4 and 8.
            byte[][] dataChunks = new byte[length / dataOneTime + (length % dataOneTime == 0 ? 0 : 1)][];

            for (index = 0; index < length; index += dataOneTime)
            {
                // SubArray receives a start and an end index. For the last chunk the end index can
                // pass the data length.
                dataChunks[index / dataOneTime] = DataTransferHelper.SubArray(data, index, index + dataOneTime);
            }

            return dataChunks;
        }

        private byte[] ConstructCompleteCommand(string name, AbstractParameterData parameterData)
        {
            if (name == null)
            {
                throw new LanrotorException(LanrotorException.INVALID_COMMAND_NAME);
            }

            return Construct(name, parameterData);
        }
        private byte[] Construct(string name, AbstractParameterData parameterData)
        {
            // The semicolon separates the name from the parameter bytes, and the postfix closes
            // the command.
            byte[] start = System.Text.Encoding.ASCII.GetBytes(CommandConstant.COMMAND_PREFIX + name + CommandConstant.COMMAND_SEMI_COLON);
            byte[] end = System.Text.Encoding.ASCII.GetBytes(CommandConstant.COMMAND_POSTFIX);

            return DataTransferHelper.MergeByteArray(start, parameterData.Value, end);
        }
    }
}
