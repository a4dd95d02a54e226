using McoCommonLib.MCObjectModel;

namespace McoTranslation.Message
{
    /// <summary>
    /// A supported device model and the management family it belongs to.
    /// </summary>
    public class MCDevice
    {
        public MCDevice(string modelName, MCFamily mcFamily)
        {
            ModelName = modelName;
            MCFamily = mcFamily;
        }

        public string ModelName { get; private set; }

        public MCFamily MCFamily { get; private set; }
    }
}
