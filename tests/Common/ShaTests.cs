using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Tests.Common
{
    public class ShaTests
    {
        // SHA1HexString names the cached event textures and the configs' hashes sent to the server.
        [Theory]
        [InlineData("")]
        [InlineData("a text longer than one 64-byte block of SHA-1, so that the padding spills into a second block")]
        public void Sha1HexStringMatchesTheFramework(string text)
        {
            var data = Encoding.UTF8.GetBytes(text);
            var expected = Convert.ToHexString(SHA1.HashData(data)).ToLowerInvariant();

            Assert.Equal(expected, SHA.SHA1HexString(data));
        }
    }
}
