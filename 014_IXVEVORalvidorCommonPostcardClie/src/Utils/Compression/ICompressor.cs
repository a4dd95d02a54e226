namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils.Compression
{
    /// <summary>
    /// Compresses and uncompresses the serialized content of a postcard.
    /// </summary>
    public interface ICompressor
    {
        byte[] CompressByteArray(byte[] array);

        byte[] UncompressByteArray(byte[] array);
    }
}
