namespace IXVEVO.Ralvidor.Common.Utility {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    /// <summary>
    /// This attribute is used as a metric for the CodeAnalysys steps to allow us to ignore warnings when 
    /// we are performing proper test for null references and they cannot detect the behavior.
    /// 
    /// Applies only to the cs tool and suppresses the constraint on the parameter that has been annotated. 
    /// Currently only using it for CA1062 Validate arguments on public methods is a warning everywhere w/o a guard or contract
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class ValidatedNotNullAttribute : Attribute {
        // All it's a tag; no code...
    }
}
