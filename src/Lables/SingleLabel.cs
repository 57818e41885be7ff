using System.Collections.Concurrent;
using System.Collections.Generic;
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.Commands.ParameterData;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Lables
{
    /// <summary>
    /// Single label includes a graphic data
    /// </summary>
    public class SingleLabel : AbstractLabel, IMergeable
    {
        /// <summary>
        /// Horizontal offset
        /// </summary>
        public int Xoffset { get; set; }

        /// <summary>
        /// Vertical offset
        /// </summary>
        public int Yoffset { get; set; }

        /// <summary>
        /// The width of the single label
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// The height of the single label
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// The graphic data of the single label
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="xoffset"></param>
        /// <param name="yoffset"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        /// <param name="data"></param>
        public SingleLabel(int xoffset, int yoffset, int w, int h, byte[] data)
        {
            Xoffset = xoffset;
            Yoffset = yoffset;
            Width = w;
            Height = h;
            Data = data;

            // The constructor builds the command queue from the values just assigned, so all
            // properties must be set before this call.
            ConstructLabel();
        }

        /// <summary>
        /// According to the SG limit: each SG holds at most 1920 bytes, so the data is split into SGs.
        /// </summary>
        /// <returns></returns>
        public ParameterizedCommand[] SplitToSGCommands()
        {
            // A zero-height label gives no commands at all, and ConstructLabel then leaves the
            // queue empty.
            if (Height == 0)
            {
                return null;
            }
            // Each row takes Width / 8 bytes, so this is how many rows fit in 1920 bytes; for
            // example Width 384 gives 48 bytes per row and 40 rows per SG command. Width must be
            // at least 8, or the division by zero throws.
            int sgColumn = Global.BLE_MAX_SG_DATA_LENGTH / (Width / 8);
            int[] heightArray = GetHArray(sgColumn);
            int offsetOfData = 0;
            ParameterizedCommand[] parameterizedCommands = new ParameterizedCommand[heightArray.Length];
            for (int i = 0; i < heightArray.Length; i++)
            {
                // The last chunk may be shorter than sgColumn, so each chunk's byte count comes
                // from its own height.
                int dataLength = heightArray[i] * (Width / 8);
                // SubArray takes a start and an end index here, not a start and a length.
                byte[] sgData = DataTransferHelper.SubArray(Data, offsetOfData, offsetOfData + dataLength);
                parameterizedCommands[i] = ParameterizedCommandBuilder.SGCommandBuilder(Xoffset, Yoffset, Width, heightArray[i], sgData);
                offsetOfData += dataLength;
            }
            return parameterizedCommands;
        }

        private int GetSGNumber(int sgColumn)
        {
            int numberOfSG = 0;
            // This is a ceiling division; for example Height 100 with 40 rows per command gives 3
            // commands.
            if (Height % sgColumn == 0)
            {
                numberOfSG = Height / sgColumn;
            }
            else
            {
                numberOfSG = Height / sgColumn + 1;
            }
            return numberOfSG;
        }

        private int[] GetHArray(int sgColumn)
        {
            int numberOfSG = GetSGNumber(sgColumn);
            int[] columnArray = new int[numberOfSG];

            for (int i = 0; i < numberOfSG; i++)
            {
                if (i != (numberOfSG - 1))
                {
                    columnArray[i] = sgColumn;
                }
                else
                {
                    // The last entry takes the remaining rows, so the entries always add up to
                    // Height; for example 100 rows split as 40, 40 and 20.
                    columnArray[i] = Height - ((numberOfSG - 1) * sgColumn);
                }
            }
            return columnArray;
        }

        /// <summary>
        /// Construct SG command queue.
        /// </summary>
        public override void ConstructLabel()
        {
            // A new queue replaces the old one, so calling this again after Height or Data changes
            // rebuilds the commands instead of adding to them.
            CommandQueue = new ConcurrentQueue<AbstractCommand>();
            ParameterizedCommand[] sgs = SplitToSGCommands();
            if (sgs != null)
            {
                foreach (ParameterizedCommand sg in sgs)
                {
                    CommandQueue.Enqueue(sg);
                }
            }
        }

        /// <summary>
        /// Merges current label to the input label param.
        /// </summary>
        /// <param name="label"></param>
        public void MergeLabelTo(SingleLabel label)
        {
            // The target keeps its own data first and this label's rows follow it. Both labels are
            // assumed to have the same Width. The target's command queue is not rebuilt here.
            if (label != null)
            {
                //Merges label length
                label.Height += this.Height;
                //Merges byte data
                byte[] newData = new byte[this.Data.Length + label.Data.Length];
                label.Data.CopyTo(newData, 0);
                this.Data.CopyTo(newData, label.Data.Length);
                //Replaces current label data.
                label.Data = newData;
            }
        }

        /// <summary>
        /// If label height is smaller than 56, then print will lead channel plugged in error. In this case, the minimum length will be inserted.
        /// </summary>
        public void GuaranteeMinimumLength()
        {
            if (this.Height < Global.MIN_LABEL_LENGTH)
            {
                Logger.Info($"The label length with margin is less than min length:{7}mm");
                // The shortfall is split into equal blank margins above and below, rounded up. For
                // example Height 51 needs 5 more rows, so 3 rows go on each side and the new
                // Height is 57.
                int height = Global.MIN_LABEL_LENGTH - this.Height;
                int heightAdd = 0;
                if (height % 2 == 0)
                {
                    heightAdd = height / 2;
                }
                else
                {
                    heightAdd = (height + 1) / 2;
                }
                // The new byte arrays start as zeros, and those zero bytes form the padding rows.
                int byteAdd = heightAdd * this.Width / 8;
                byte[] newAddData = new byte[byteAdd];
                byte[] newData = new byte[this.Data.Length + byteAdd * 2];
                newAddData.CopyTo(newData, 0);
                this.Data.CopyTo(newData, byteAdd);
                newAddData.CopyTo(newData, this.Data.Length + byteAdd);
                this.Height += (heightAdd * 2);
                this.Data = newData;
                // The command queue is rebuilt so the SG commands match the padded data.
                ConstructLabel();
            }
        }

        /// <summary>
        /// Splits a label to two labels. The first label contains margin and several white lines.
        /// </summary>
        /// <param name="physicalMargin"></param>
        /// <returns></returns>
        internal AbstractLabel[] SplitTwoLabels(int physicalMargin)
        {
            AbstractLabel[] splitLabels = new SingleLabel[2];
            // The first part covers physicalMargin rows and the second part covers the rest. Data
            // must hold at least Width / 8 * Height bytes, or the copy loop runs past the second
            // buffer.
            int byteNumberOfFirstPart = this.Width / 8 * physicalMargin;
            int byteNumberOfSecondPart = this.Width / 8 * (this.Height - physicalMargin);
            byte[] firstPart = new byte[byteNumberOfFirstPart];
            byte[] secondPart = new byte[byteNumberOfSecondPart];
            for (int i = 0; i < this.Data.Length; i++)
            {
                if (i < byteNumberOfFirstPart)
                {
                    firstPart[i] = this.Data[i];
                    continue;
                }
                secondPart[i - byteNumberOfFirstPart] = this.Data[i];
            }
            // A zero-row part is left null in the returned array, so callers must check each entry
            // for null.
            if (physicalMargin != 0)
            {
                splitLabels[0] = new SingleLabel(this.Xoffset, this.Yoffset, this.Width, physicalMargin, firstPart);
            }
            if ((this.Height - physicalMargin) != 0)
            {
                splitLabels[1] = new SingleLabel(this.Xoffset, this.Yoffset, this.Width, this.Height - physicalMargin, secondPart);
            }
            return splitLabels;
        }
    }
}
