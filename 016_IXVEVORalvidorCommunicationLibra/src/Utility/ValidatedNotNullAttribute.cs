using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Utility
{
    /// <summary>
    /// Defines an attribute to indicate parameters that are validated not null.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class ValidatedNotNullAttribute : Attribute
    {
    }
}
