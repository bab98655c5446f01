/*
 * Intel HEX text fed through an in-memory reader to Hex2Bin.GetBinary, checking the start address,
 * the gap filling and the rejection of a line that is not a record.
 */
using System.IO;
using System.Text;
using Thorlabs.WPF.SharedLibrary.Common;
using Xunit;

namespace Thorlabs.WPF.Tests
{
    public class Hex2BinTests
    {
        private static StreamReader Reader(string text)
        {
            return new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(text)));
        }

        [Fact]
        public void GetBinary_FillsDataGapWithZeros()
        {
            // The extended-address record sets the upper half to 0x0800, so fileStart is
            // 0x08000000. Data lands at offsets 0 and 4, which leaves bytes 2 and 3 unwritten;
            // they come back as zeros.
            string hex = ":020000040800F2\n:02000000AABB99\n:02000400CCDD51\n:00000001FF\n";

            Assert.True(Hex2Bin.GetBinary(Reader(hex), out byte[] bin, out uint fileStart, out uint runStart));

            Assert.Equal(0x08000000u, fileStart);
            Assert.Equal(new byte[] { 0xAA, 0xBB, 0, 0, 0xCC, 0xDD }, bin);
        }

        [Fact]
        public void GetBinary_RejectsBadRecord()
        {
            // The third line has no record form, so the whole read fails and bin stays null.
            string hex = ":020000040800F2\n:02000000AABB99\nXYZ\n";

            Assert.False(Hex2Bin.GetBinary(Reader(hex), out byte[] bin, out uint fileStart, out uint runStart));
            Assert.Null(bin);
        }
    }
}
