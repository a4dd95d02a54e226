// Stand-in for DeviceId's IByteArrayEncoder: turns a hash into text.
namespace DeviceId
{
    public interface IByteArrayEncoder
    {
        string Encode(byte[] bytes);
    }
}
