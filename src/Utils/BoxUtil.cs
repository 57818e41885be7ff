/*
 * Both methods return a new array of the same length holding each input byte in order, or null
 * when the input is null. Their bodies are identical, so neither changes any value.
 */
using System;

namespace XT3000PrinterLibrary.Utils
{
    public class BoxUtil
    {
        public static byte[] boxedByteArray(byte[] arr)
        {
            Byte[] result = null;
            if (arr != null)
            {
                result = new Byte[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    result[i] = arr[i];
                }
            }
            return result;
        }
        public static byte[] unBoxedByteArray(byte[] arr)
        {
            Byte[] result = null;
            if (arr != null)
            {
                result = new Byte[arr.Length];

                for (int i = 0; i < arr.Length; i++)
                {
                    result[i] = arr[i];
                }
            }
            return result;
        }
    }

}
