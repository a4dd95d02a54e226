using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// The custom processors (by class name) that an MCO request or response goes through.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class McoCustomProcessors
    {
        public McoCustomProcessors()
        {
        }

        public McoCustomProcessors(McoCustomProcessors other)
        {
            McoRequestProcessorName = other.McoRequestProcessorName;
            McoResponseProcessorName = other.McoResponseProcessorName;
            EapRequestProcessorName = other.EapRequestProcessorName;
            EapResponseProcessorName = other.EapResponseProcessorName;
        }

        public string McoRequestProcessorName { get; set; }

        public string McoResponseProcessorName { get; set; }

        public string EapRequestProcessorName { get; set; }

        public string EapResponseProcessorName { get; set; }
    }
}
