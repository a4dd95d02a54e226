/*
 * Maps a primitive name to a pipeline step by reflection and creates it through its parameterless
 * constructor.
 */
namespace MelteRo.Steps
{
    using System;

    internal class PipelineStepPrimitiveFactory : IPipelineStepPrimitiveFactory
    {
        public PipelineStep Create(string primitiveName)
        {
            if (string.IsNullOrEmpty(primitiveName))
            {
                return null;
            }

            PipelineStep pipelineStep = null;
            // For example "XmlToJson" resolves to PipelineStepXmlToJson. An unknown name gives
            // null, just like an empty name.
            var typeInfo = Type.GetType("MelteRo.Steps.PipelineStep" + primitiveName);
            if (typeInfo != null)
            {
                pipelineStep = (PipelineStep)Activator.CreateInstance(typeInfo);
            }
            
            return pipelineStep;
        }
    }
}
