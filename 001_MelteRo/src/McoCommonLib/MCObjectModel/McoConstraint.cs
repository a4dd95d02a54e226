/*
 * Converts a definition-layer constraint into a read-only model object. The generated enum values
 * for dependency and value source are mapped onto the model's own enums, and the name, value and
 * optional flag are copied over. A null input yields an object whose properties all keep their
 * defaults.
 */
using System;
using McoCommonLib.MCObjectModel;

namespace McoCommonLib.MCObjectModel
{
    public class McoConstraint
    {
        public string McoName { get; private set; }

        public object McoValue { get; private set; }

        public DependentOn DependentOn { get; private set; }

        public ValueSource ValueSource { get; private set; }

        public Boolean Optional { get; private set; }

        internal McoConstraint(Constraint mcDefConstraint)
        {
            if (mcDefConstraint != null)
            {
                // Any dependentOn value other than mco or value matches no case and leaves
                // DependentOn at its default.
                switch (mcDefConstraint.dependentOn)
                {
                    case ConstraintDependentOn.mco:
                        this.DependentOn = DependentOn.Mco;
                        break;
                    case ConstraintDependentOn.value:
                        this.DependentOn = DependentOn.Value;
                        break;
                }
                // The same holds for valueSource: only internal and external are mapped.
                switch (mcDefConstraint.valueSource)
                {
                    case ConstraintValueSource.@internal:
                        this.ValueSource = ValueSource.Internal;
                        break;
                    case ConstraintValueSource.external:
                        this.ValueSource = ValueSource.External;
                        break;
                }
                this.McoName = mcDefConstraint.McoName;
                this.McoValue = mcDefConstraint.McoValue;
                this.Optional = mcDefConstraint.optional;
            }
        }
    }
}
