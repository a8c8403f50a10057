/*
 * Hashes the UTF-8 bytes of a string with SHA-512 and returns the 64-byte digest as 128 lowercase
 * hex characters, without dashes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace FT.PGBL
{
    public class PGCommonMethods
    {
        public static string GenerateSHA512Hash(string text)
        {
            using (SHA512 sha512 = SHA512.Create())
            {
                return BitConverter.ToString(sha512.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
