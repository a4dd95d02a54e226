namespace IXVEVO.Ralvidor.Common.DependencyInjection
{
    using System;

    /// <summary>
    /// Thrown when the container cannot build what was asked of it.
    /// </summary>
    [Serializable]
    public class ContainerException : Exception
    {
        public ContainerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ContainerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
