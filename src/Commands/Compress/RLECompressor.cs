/*
 * Run-length encodes a 1-bit image row by row into the SG payload. Compress unpacks each byte of
 * Data into eight 0/1 values, then walks Width values at a time. Each row becomes one of three
 * things: the two-byte copy marker when it matches the row above, the compress marker followed by
 * Segment run bytes, or the row's raw bytes from Data. ConstructSegments, IsCompressNeed and
 * IsColumnEqual supply those decisions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Commands.Compress
{
    class RLECompressor
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public byte[] Data { get; set; }

        /// <summary>
        /// Marker written before a row given as run bytes; CopyPrefix marks a row identical to the
        /// previous one and is followed by no further bytes for that row.
        /// </summary>
        private readonly byte[] CompressPrefix = { 0xaa, 0x55 };
        private readonly byte[] CopyPrefix = { 0xaa, 0xaa };

        public RLECompressor(int w, int h, byte[] data)
        {
            Width = w;
            Height = h;
            Data = data;
        }

        public byte[] Compress()
        {
            int index = 0;
            List<byte> list = new List<byte>();
            // One entry per bit, Width*Height in all; Data is unpacked into it most significant
            // bit first, so Data must hold no more bits than that.
            byte[] intData = new byte[Width * Height];
            for (int i = 0; i < Data.Length; i++)
            {
                var binaryString = GetBinaryString(Data[i]);
                for (int j = 0; j < 8; j++)
                {
                    intData[i * 8 + j] = byte.Parse(char.ToString(binaryString[j]));
                }
            }
            // index always points at the start of a row, so index/8 is that row's first byte in
            // Data when Width is a multiple of 8.
            while (index < Width * Height)
            {
                var column = DataTransferHelper.SubArray(intData, index, index + Width);
                var segments = ConstructSegments(column);
                byte[] lastCol = null;
                if (index > 0)
                {
                    lastCol = DataTransferHelper.SubArray(intData, index - Width, index);
                }

                // The first row has no previous row, so IsColumnEqual gets null and returns false,
                // and that row is never sent as a copy.
                if (IsColumnEqual(lastCol, column))
                {
                    list.AddRange(CopyPrefix);
                }
                else
                {
                    if (IsCompressNeed(segments))
                    {
                        list.AddRange(CompressPrefix);
                        for (int i = 0; i < segments.Count; i++)
                        {
                            list.AddRange(segments[i].Compress());
                        }
                    }
                    else
                    {
                        // Raw fallback: the row's Width/8 packed bytes are copied straight from
                        // Data with no marker in front.
                        list.AddRange(DataTransferHelper.SubArray(Data, index / 8, index / 8 + Width / 8));
                    }
                }
                index += Width;
            }
            return list.ToArray();
        }

        private string GetBinaryString(byte b)
        {
            // Convert.ToString drops leading zeros, so 5 gives "101", which the loop pads to
            // "00000101".
            var s = Convert.ToString(b, 2);
            int length = s.Length;
            if (s.Length < 8)
            {
                for (int i = 0; i < 8 - length; i++)
                {
                    s = "0" + s;
                }
            }
            return s;
        }

        /// <summary>
        /// Splits a row into runs of equal values with an exclusive End; for 0,0,1,1,1,0 this
        /// yields (0,0,2), (1,2,5), (0,5,6).
        /// </summary>
        private List<Segment> ConstructSegments(byte[] column)
        {
            List<Segment> list = new List<Segment>();
            for (int i = 0; i < column.Length; i++)
            {
                if (i == 0)
                {
                    list.Add(new Segment(column[0], 0, 1));
                }
                else
                {
                    if (column[i] != list[list.Count - 1].Value)
                    {
                        list.Add(new Segment(column[i], i, i + 1));
                    }
                    else
                    {
                        list[list.Count - 1].End = i + 1;
                    }
                }
            }
            return list;
        }

        private bool IsCompressNeed(List<Segment> segments)
        {
            int num = 0;
            for (int i = 0; i < segments.Count; i++)
            {
                if (segments[i].Value == 1)
                {
                    num++;
                }
            }
            // k runs of ones mean at most 2k+1 runs in all, which serves as the run-byte estimate;
            // compression is chosen only if it is below the raw Width/8 bytes. For Width 384,
            // three one-runs give 7 < 48.
            if (num * 2 + 1 < Width / 8)
            {
                return true;
            }
            return false;
        }

        private bool IsColumnEqual(byte[] last, byte[] current)
        {
            if (last != null)
            {
                for (int i = 0; i < current.Length; i++)
                {
                    if (current[i] != last[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
    }
}
