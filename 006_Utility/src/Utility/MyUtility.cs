using System;

namespace Utility
{
    /// <summary>
    /// Small helpers shared by the parts: command-line switches, files and strings.
    /// </summary>
    public static class MyUtility
    {
        /// <summary>
        /// True when one of the arguments is the switch, compared without case.
        /// </summary>
        public static bool ArgHave(string[] args, string name)
        {
            return Array.FindIndex(args, a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase)) >= 0;
        }

        /// <summary>
        /// The argument after the switch, or defaultValue when the switch or its value is missing.
        /// </summary>
        public static string ArgGetString(string[] args, string name, string defaultValue)
        {
            int index = Array.FindIndex(args, a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase));
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : defaultValue;
        }
    }
}
