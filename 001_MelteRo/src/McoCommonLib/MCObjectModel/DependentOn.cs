/*
 * Names what something depends on: Mco (0, the default) or Value.
 */
namespace McoCommonLib.MCObjectModel
{
    public enum DependentOn
    {
        Mco,
        Value
    }
}
