namespace OnboardMemoryManager.Helpers
{
    public static class RegionalHelpers
    {
        /// <summary>
        /// The brand name that prefixes brand-specific resource keys, e.g. Brand + "_Update_URL".
        /// </summary>
        public static string Brand
        {
            get { return "Garlanix"; }
        }
    }
}
