/*
 * Resolves a single common name string without taking any input.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    internal interface ICommonNameResolver
    {
        string Resolve();
    }
}
