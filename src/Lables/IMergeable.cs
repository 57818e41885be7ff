/*
 * Internal contract for objects that can merge themselves into a SingleLabel.
 */
namespace XT3000PrinterLibrary.Lables
{
    internal interface IMergeable
    {
        void MergeLabelTo(SingleLabel label);
    }

}
