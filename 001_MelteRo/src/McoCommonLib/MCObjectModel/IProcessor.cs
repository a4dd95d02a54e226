/*
 * A processor handles one item given by its mcoName and returns a bool result.
 */
namespace McoCommonLib.MCObjectModel
{
    public interface IProcessor
    {
        bool Process(string mcoName);
    }
}
