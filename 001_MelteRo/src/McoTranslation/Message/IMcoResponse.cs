/*
 * A response maps each requested Mco to its own McoResponseResult.
 */
using System.Collections.Generic;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.Message
{
    public interface IMcoResponse : IResponse
    {
        IReadOnlyDictionary<Mco, McoResponseResult> McoResponses { get; }
    }
}
