using System;

namespace OnboardMemoryManager
{
    /// <summary>
    /// An entry point with an empty body. The Program class in Program.cs holds the startup logic.
    /// </summary>
    class Sentry
    {
        [STAThread]
        public static void Main()
        {
        }
    }
}
