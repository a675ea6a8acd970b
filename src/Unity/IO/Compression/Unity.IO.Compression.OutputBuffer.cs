using System;

namespace Unity.IO.Compression
{
    /// <summary>
    /// Writes deflate output into a byte array: bits packed least significant first, then whole
    /// bytes once the bits are flushed.
    /// </summary>
    internal class OutputBuffer
    {
        private byte[] byteBuffer;
        private int pos;
        private uint bitBuf;
        private int bitCount;

        public void UpdateBuffer(byte[] output)
        {
            byteBuffer = output;
            pos = 0;
        }

        public int BytesWritten => pos;

        public int FreeBytes => byteBuffer.Length - pos;

        /// <summary>
        /// The bytes that the pending bits take when flushed.
        /// </summary>
        public int BitsInBuffer => (bitCount / 8) + 1;

        public void WriteBits(int n, uint bits)
        {
            bitBuf |= (bits & ((1u << n) - 1)) << bitCount;
            bitCount += n;
            while (bitCount >= 8)
            {
                byteBuffer[pos++] = (byte)bitBuf;
                bitBuf >>= 8;
                bitCount -= 8;
            }
        }

        /// <summary>
        /// Writes the pending bits out, padded with zeros to a whole byte.
        /// </summary>
        public void FlushBits()
        {
            if (bitCount > 0)
            {
                WriteBits(8 - bitCount, 0);
            }
        }

        public void WriteUInt16(ushort value)
        {
            byteBuffer[pos++] = (byte)value;
            byteBuffer[pos++] = (byte)(value >> 8);
        }

        public void WriteBytes(byte[] byteArray, int offset, int count)
        {
            Array.Copy(byteArray, offset, byteBuffer, pos, count);
            pos += count;
        }
    }
}
