/*
 * Hashes bytes with SHA-1 and returns the digest as 40 uppercase hex characters, reusing one
 * lazily created hasher.
 */
using System;
using System.Security.Cryptography;

namespace Vision.Tools.Security
{
    class sha_1
    {
        private static SHA1 sha;
        public static string Get_SHA1(byte[] data)
        {
            if (sha == null)
            {
                sha = new SHA1CryptoServiceProvider();
            }
            return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "");
        }
    }
}
