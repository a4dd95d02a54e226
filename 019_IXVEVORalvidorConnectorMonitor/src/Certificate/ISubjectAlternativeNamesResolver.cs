/*
 * Resolves a list of subject alternative names as strings.
 */
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    internal interface ISubjectAlternativeNamesResolver
    {
        IList<string> Resolve();
    }
}
