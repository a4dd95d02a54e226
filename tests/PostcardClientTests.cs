using System.Text;
using IXVEVO.Ralvidor.Common.PostcardClient.Exceptions;
using IXVEVO.Ralvidor.Common.PostcardClient.Utils.Compression;
using Xunit;

namespace Tests
{
    public class PostcardClientTests
    {
        [Fact]
        public void CompressedContentIsZlibAndComesBackWhole()
        {
            var compressor = new ZipCompressor();
            byte[] content = Encoding.UTF8.GetBytes(new string('a', 500) + "{\"entity_id\":\"42\"}");

            byte[] packed = compressor.CompressByteArray(content);

            Assert.Equal(0x78, packed[0]);
            Assert.True(packed.Length < content.Length);
            Assert.Equal(content, compressor.UncompressByteArray(packed));
            Assert.Throws<PostcardException>(() => compressor.UncompressByteArray(new byte[0]));
        }
    }
}
