using System;

namespace MelteRo.Reflection
{
    /// <summary>
    /// Names the pipeline step a class implements, as XForm.xml names it (the class is PipelineStep + name).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class EapPipelineStepAttribute : Attribute
    {
        public EapPipelineStepAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
