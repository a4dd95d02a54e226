/*
 * A processor that also exposes the McoDeviceRequest it acts on.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors
{
    public interface IMcoRequestProcessor : IProcessor
    {
        McoDeviceRequest McoRequest { get; }
    }
}
