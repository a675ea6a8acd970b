/*
 * Writes one stored deflate block: a 3-bit header whose first bit marks the final block, padding
 * to the next byte, then the length and its complement, then raw input bytes.
 */
using System;

namespace Unity.IO.Compression
{
    internal class CopyEncoder
    {
        private const int PaddingSize = 5;
        private const int MaxUncompressedBlockSize = 65536;

        public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal)
        {
            int count = 0;
            if (input != null)
            {
                // The count is limited by free output space minus the padding and any pending
                // bits. It is also capped at 65531, so the length fits in 16 bits.
                count = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);

                if (count > (MaxUncompressedBlockSize - PaddingSize))
                {
                    count = (MaxUncompressedBlockSize - PaddingSize);
                }
            }

            if (isFinal)
            {
                // Writes the value 1 or 0 in 3 bits: bit one is the final flag, and the two zero
                // bits mark a stored block.
                output.WriteBits(3, 1);
            }
            else
            {
                output.WriteBits(3, 0);
            }

            // Stored blocks begin on a byte boundary, so pending bits are flushed before the
            // length fields.
            output.FlushBits();
            WriteLenNLen((UInt16)count, output);

            if (input != null && count > 0)
            {
                output.WriteBytes(input.Buffer, input.StartIndex, count);
                input.ConsumeBytes(count);
            }
        }

        private void WriteLenNLen(UInt16 len, OutputBuffer output)
        {
            output.WriteUInt16(len);

            // The second field is the one's complement of the length; for example, 5 (0x0005) is
            // followed by 0xFFFA.
            output.WriteUInt16((UInt16)~len);
        }
    }
}
