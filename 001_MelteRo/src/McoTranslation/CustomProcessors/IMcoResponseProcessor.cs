/*
 * A processor that also exposes the McoDeviceResponse it acts on.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors
{
    public interface IMcoResponseProcessor : IProcessor
    {
        McoDeviceResponse McoResponse { get; }
    }
}
