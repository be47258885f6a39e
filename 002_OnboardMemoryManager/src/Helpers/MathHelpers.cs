namespace OnboardMemoryManager.Helpers
{
    public static class MathHelpers
    {
        /// <summary>
        /// Returns value limited to the inclusive range min..max.
        /// </summary>
        public static int Clamp(int value, int min, int max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }
    }
}
