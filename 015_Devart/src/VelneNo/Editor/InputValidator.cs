/*
 * Recognizes a string as a link target when it starts, ignoring case, with one of the
 * EditorDefaults prefixes, or when it has an e-mail-like shape. The shape test checks where '@'
 * and '.' fall and requires the character after '@' to be a letter, digit or underscore, looked up
 * in a character table built on first use.
 */
using System.Collections;

namespace VelneNo.Editor
{
    internal class InputValidator
    {
        /// <summary>
        /// Filled by EnsureIdentifierChars on first use with A–Z, a–z, 0–9 and '_', each stored as
        /// both key and value.
        /// </summary>
        private static Hashtable identifierChars;

        private static void EnsureIdentifierChars()
        {
            if (identifierChars == null)
            {
                identifierChars = new Hashtable();
                for (char ch = 'A'; ch <= 'Z'; ch = (char) (ch + '\x0001'))
                {
                    identifierChars.Add(ch, ch);
                }
                for (char ch2 = 'a'; ch2 <= 'z'; ch2 = (char)(ch2 + '\x0001'))
                {
                    identifierChars.Add(ch2, ch2);
                }
                for (char ch3 = '0'; ch3 <= '9'; ch3 = (char)(ch3 + '\x0001'))
                {
                    identifierChars.Add(ch3, ch3);
                }
                identifierChars.Add('_', '_');
            }
        }

        public static bool IsValidEmail(string A_0)
        {
            bool flag = string.Compare(A_0, 0, EditorDefaults.MailtoPrefix, 0, EditorDefaults.MailtoPrefix.Length, true) == 0;
            if (!flag)
            {
                int length = A_0.Length;
                int index = A_0.IndexOf("@");
                int num3 = A_0.LastIndexOf("@");
                int num4 = A_0.LastIndexOf(".");
                flag = ((index >= 0) && (index == num3)) && ((num4 > index) && (index != (length - 1)));
                if (flag)
                {
                    EnsureIdentifierChars();
                    // index + 1 is within the string because the last '.' lies beyond the '@'.
                    flag = identifierChars.ContainsKey(A_0[index + 1]);
                }
            }
            return flag;
        }

        /// <summary>
        /// Each prefix test compares only as many characters as the constant has, ignoring case.
        /// </summary>
        public static bool HasFirstPrefix(string A_0)
        {
            return (string.Compare(A_0, 0, EditorDefaults.WwwPrefix, 0, EditorDefaults.WwwPrefix.Length, true) == 0);
        }

        public static bool HasSecondPrefix(string A_0)
        {
            return (string.Compare(A_0, 0, EditorDefaults.HttpPrefix, 0, EditorDefaults.HttpPrefix.Length, true) == 0);
        }

        public static bool HasThirdPrefix(string A_0)
        {
            return (string.Compare(A_0, 0, EditorDefaults.FtpPrefix, 0, EditorDefaults.FtpPrefix.Length, true) == 0);
        }

        public static bool HasFourthPrefix(string A_0)
        {
            return (string.Compare(A_0, 0, EditorDefaults.GopherPrefix, 0, EditorDefaults.GopherPrefix.Length, true) == 0);
        }

        public static bool HasFifthPrefix(string A_0)
        {
            return (string.Compare(A_0, 0, EditorDefaults.FilePrefix, 0, EditorDefaults.FilePrefix.Length, true) == 0);
        }

        public static bool IsRecognized(string A_0)
        {
            return ((((IsValidEmail(A_0) || HasFirstPrefix(A_0)) || (HasSecondPrefix(A_0) || HasThirdPrefix(A_0))) || HasFourthPrefix(A_0)) || HasFifthPrefix(A_0));
        }
    }
}
