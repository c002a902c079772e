/*
 * Checks that an int mask splits into its set bits, each as a single-bit value, lowest bit first;
 * an empty mask gives nothing and a negative mask includes bit 31.
 */
using System.Linq;
using Xunit;
using VELNONIA.DataVisualBuilder;

namespace VELNONIA.DataVisualBuilder.Tests
{
    public class DataTypeHelperTests
    {
        [Theory]
        [InlineData(0b1010, new[] { 2, 8 })]
        [InlineData(0, new int[0])]
        [InlineData(unchecked((int)0x80000001), new[] { 1, int.MinValue })]   // a negative mask also yields bit 31
        public void GetDataTypes_SplitsMaskIntoSingleBitsLowestFirst(int mask, int[] expected)
        {
            Assert.Equal(expected, mask.GetDataTypesArray());
        }

        [Fact]
        public void GetDataTypes_AllBitsSetYieldsAll32Bits()
        {
            // -1 has every bit set, so the expected sequence runs from 1 << 0 up to 1 << 31, which
            // is int.MinValue.
            Assert.Equal(Enumerable.Range(0, 32).Select(i => 1 << i), (-1).GetDataTypes());
        }
    }
}
