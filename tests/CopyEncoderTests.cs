/*
 * Checks that CopyEncoder writes deflate stored blocks into an OutputBuffer: a header, the length
 * and its complement, then the raw bytes. The count is limited by the room left and by 65531, and
 * the input is advanced past what was written.
 */
using System;
using System.IO;
using System.IO.Compression;
using Unity.IO.Compression;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CopyEncoderTests
{
    static (byte[] block, int written) Encode(DeflateInput input, int room, bool isFinal)
    {
        OutputBuffer output = new OutputBuffer();
        byte[] block = new byte[room];
        output.UpdateBuffer(block);
        new CopyEncoder().GetBlock(input, output, isFinal);
        return (block, output.BytesWritten);
    }

    [Fact]
    public void FinalStoredBlockInflatesBackToItsBytes()
    {
        byte[] data = { 1, 2, 3, 250, 0 };
        (byte[] block, int written) = Encode(new DeflateInput { Buffer = data, Count = data.Length }, 64, true);

        // Header bit 1 marks the final stored block, followed by LEN 5 and NLEN 0xFFFA, its ones'
        // complement, low byte first.
        Assert.Equal(new byte[] { 1, 5, 0, 0xFA, 0xFF }, block[..5]);
        MemoryStream inflated = new MemoryStream();
        new DeflateStream(new MemoryStream(block, 0, written), CompressionMode.Decompress).CopyTo(inflated);
        Assert.Equal(data, inflated.ToArray());
    }

    [Fact]
    public void NonFinalAndNullInputWriteAnEmptyBlockWithHeaderBitZero()
    {
        (byte[] block, int written) = Encode(null, 16, false);

        Assert.Equal(new byte[] { 0, 0, 0, 0xFF, 0xFF }, block[..written]);
    }

    [Fact]
    public void CountIsCappedByFreeSpaceAndBy65531()
    {
        DeflateInput input = new DeflateInput { Buffer = new byte[100], StartIndex = 10, Count = 90 };
        (byte[] block, int written) = Encode(input, 50, true);

        // With 50 bytes of room, 44 data bytes fit, so the input then starts at 10 + 44 = 54 with
        // 90 - 44 = 46 left.
        Assert.Equal(50 - 5 - 1, BitConverter.ToUInt16(block, 1));
        Assert.Equal(50 - 1, written);
        Assert.Equal((54, 46), (input.StartIndex, input.Count));

        (block, _) = Encode(new DeflateInput { Buffer = new byte[70000], Count = 70000 }, 70000, true);
        Assert.Equal(65531, BitConverter.ToUInt16(block, 1));
    }
}
