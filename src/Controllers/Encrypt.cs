/*
 * Turns a string into an uppercase hexadecimal SHA-256 digest: GetHash encodes the text as UTF-8
 * and hashes it, and HashString formats each resulting byte.
 */
using System.Text;
using System.Security.Cryptography;
namespace melneto.Controllers
{
    public class Encrypt
    {

        public static string HashString(string passwordString)
        {
            StringBuilder hashStringBuilder = new StringBuilder();
            foreach (byte hashByte in GetHash(passwordString))
            {
                // X3 pads each byte to three hex digits, so 0x2A becomes 02A and the 32-byte
                // digest yields 96 characters.
                hashStringBuilder.Append(hashByte.ToString("X3"));
            }
            return hashStringBuilder.ToString();
        }

        public static byte[] GetHash(string passwordString)
        {
            using (HashAlgorithm algorithm = SHA256.Create())
            {
                return algorithm.ComputeHash(Encoding.UTF8.GetBytes(passwordString));
            }
        }

    }
}
