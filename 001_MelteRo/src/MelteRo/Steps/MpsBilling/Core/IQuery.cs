/*
 * A query read as text or sbyte arrays, singly or next, with a timeout in milliseconds.
 */
namespace MelteRo.Steps.MpsBilling.Core
{
    public interface IQuery
    {
        string Read();

        sbyte[] ReadBytes();

        sbyte[] ReadGetNextBytes();

        string ReadNext();

        string DebugString();

        int GetQueryTimeoutMillis();
    }
}
