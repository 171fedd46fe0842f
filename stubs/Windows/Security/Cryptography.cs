// Stand-in for the Windows Runtime hashing and buffer encoding (Windows.Security.Cryptography, .Core): SHA-512, UTF-8 and base 64 done by .NET.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using Windows.Storage.Streams;

namespace Windows.Security.Cryptography
{
    public enum BinaryStringEncoding
    {
        /// <summary>
        /// The real enum also has Utf16LE and Utf16BE, which this stub lacks.
        /// </summary>
        Utf8,
    }

    public static class CryptographicBuffer
    {
        public static IBuffer ConvertStringToBinary(string value, BinaryStringEncoding encoding)
        {
            return Encoding.UTF8.GetBytes(value).AsBuffer();
        }

        public static string EncodeToBase64String(IBuffer buffer)
        {
            return Convert.ToBase64String(buffer.ToArray());
        }
    }
}

namespace Windows.Security.Cryptography.Core
{
    public static class HashAlgorithmNames
    {
        public static string Sha512
        {
            get { return "SHA512"; }
        }
    }

    public sealed class HashAlgorithmProvider
    {
        private HashAlgorithmProvider()
        {
        }

        /// <summary>
        /// SHA-512 is the one algorithm here; any other name throws.
        /// </summary>
        public static HashAlgorithmProvider OpenAlgorithm(string algorithm)
        {
            // The real provider also opens the MD5, SHA1, SHA256 and SHA384 names.
            if (algorithm != HashAlgorithmNames.Sha512)
            {
                throw new ArgumentException("Unknown hash algorithm: " + algorithm, "algorithm");
            }
            return new HashAlgorithmProvider();
        }

        public IBuffer HashData(IBuffer data)
        {
            return global::System.Security.Cryptography.SHA512.HashData(data.ToArray()).AsBuffer();
        }
    }
}
