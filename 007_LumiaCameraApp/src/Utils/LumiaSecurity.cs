using System;
using System.Collections.Generic;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;

namespace Lumia.CameraApp.Utils
{
    internal static class LumiaSecurity
    {
        /// <summary>
        /// This check is compiled only in DEBUG builds, and it is never called from the code shown
        /// here.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private static void AssertUserListIsSorted()
        {
            for (var i = 1; i < m_approvalList.Length; ++i)
            {
                // BinarySearch only works on a list sorted with the same ordinal comparer that the
                // search uses.
                System.Diagnostics.Debug.Assert(string.Compare(m_approvalList[i - 1], m_approvalList[i], StringComparison.Ordinal) <= 0);
            }
        }

        private static string HashString(string input)
        {
            HashAlgorithmProvider algo = HashAlgorithmProvider.OpenAlgorithm(HashAlgorithmNames.Sha512);
            IBuffer sourceBuffer = CryptographicBuffer.ConvertStringToBinary(input, BinaryStringEncoding.Utf8);
            IBuffer hashBuffer = algo.HashData(sourceBuffer);
            return CryptographicBuffer.EncodeToBase64String(hashBuffer);
        }

        /// <summary>
        /// Lower-casing before hashing makes the match ignore case, so every stored hash must come
        /// from a lower-cased name.
        /// </summary>
        public static bool IsUserAllowedToRunApp(string userName)
        {
            if (userName == null)
            {
                return false;
            }

            // Ignore case
            var hashedInput = HashString(userName.ToLower());

            // A non-negative index means the hash was found; a negative index is the bitwise
            // complement of the insertion point.
            var index = Array.BinarySearch(m_approvalList, hashedInput, new OrdinalComparer());
            return index >= 0;
        }

        // NOTE: THIS LIST MUST ALWAYS CONTAIN ONLY HASHED VALUES AND NEVER USERNAMES IN ANY FORM (EXCEPT AS HASHED VALUES).
        static readonly string[] m_approvalList = new string[]
        {
            "5GwHbBaTYRKTuPcYeGasC10CxfUDvpnR3D5v3ipqWrJotAhZbSAHwQy1ip+OWFXalpTcJG1m9WxBfMrIzHAuxQ==",
        };

        /// <summary>
        /// Ordinal comparison gives byte order that does not depend on culture, which keeps the
        /// sort order and the search order the same.
        /// </summary>
        private class OrdinalComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                return string.Compare(x, y, StringComparison.Ordinal);
            }
        }
    }
}
