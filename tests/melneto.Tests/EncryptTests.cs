/*
 * Checks Encrypt.HashString against a fixed digest written as three hex digits per byte.
 */
using melneto.Controllers;
using Xunit;

namespace melneto.Tests;

public class EncryptTests
{
    [Fact]
    public void HashString_WritesEachByteOfTheSha256DigestInX3()
    {
        const string digest = "BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD";

        // Each digest byte is two hex digits, and its three-digit form adds a leading 0: BA
        // becomes 0BA, so the 32 bytes give 96 characters.
        var expected = string.Concat(Enumerable.Range(0, 32).Select(i => "0" + digest.Substring(2 * i, 2)));
        Assert.Equal(expected, Encrypt.HashString("abc"));
    }
}
