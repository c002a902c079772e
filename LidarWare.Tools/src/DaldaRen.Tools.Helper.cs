namespace DaldaRen.Tools
{
    public static class Helper
    {
        /// <summary>
        /// Sets every element of array to value.
        /// </summary>
        public static void Init<T>(T[] array, T value)
        {
            for (int i = 0; i < array.Length; i++)
                array[i] = value;
        }
    }
}
