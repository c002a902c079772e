/*
 * Expands an int bit mask into its set single-bit values, lowest first; a mask of 10 yields 2,
 * then 8.
 */
using System.Collections.Generic;
using System.Linq;

namespace VELNONIA.DataVisualBuilder
{
    public static class DataTypeHelper
    {
        public static int[] GetDataTypesArray(this int dataType)
        {
            return GetDataTypes(dataType).ToArray();
        }

        public static IEnumerable<int> GetDataTypes(this int dataType)
        {
            int bits = sizeof(int) * 8;
            int n = 1;

            // Tests all 32 positions, so a negative mask also yields int.MinValue.
            for (int i = 0; i < bits; i++, n <<= 1)
            {
                if ((n & dataType) != 0)
                {
                    yield return n;
                }
            }
        }
    }
}
