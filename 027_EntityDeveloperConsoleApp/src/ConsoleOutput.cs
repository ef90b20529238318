/*
 * Thin wrappers over Console that give the commands one place for plain, error and status output.
 * The colored writers save the foreground color and restore it after their line.
 */
using System;

namespace EntityDeveloper.ConsoleApp
{
    static class ConsoleOutput
    {
        public static void Write(string text)
        {
            Console.Write(text);
        }

        public static void WriteLine(string text)
        {
            Console.WriteLine(text);
        }

        public static void WriteEmptyLine()
        {
            Console.WriteLine();
        }

        public static void WriteError(string text)
        {
            var oldColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(text);
            Console.ForegroundColor = oldColor;
        }

        /// <summary>
        /// Returns the suffix when plural is true and an empty string otherwise; e.g.
        /// Pluralize(count != 1) yields 's' for 2 items.
        /// </summary>
        public static string Pluralize(bool plural, string letter = "s")
        {
            if (plural) return letter;
            return string.Empty;
        }

        /// <summary>
        /// Prints the tag that completes a status line begun with Write, giving output such as
        /// 'Model is loading... [OK]'.
        /// </summary>
        public static class ConsoleStatus
        {
            public static void WriteOk()
            {
                var oldColor = Console.ForegroundColor;
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("[OK]");
                Console.ForegroundColor = oldColor;
            }

            public static void WriteFailed()
            {
                var oldColor = Console.ForegroundColor;
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("[ERROR]");
                Console.ForegroundColor = oldColor;
            }
        }
    }
}
