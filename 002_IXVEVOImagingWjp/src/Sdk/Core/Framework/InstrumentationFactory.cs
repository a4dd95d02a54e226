/*
 * Builds ITracer instances that are all Tracer objects named by a source string: a type's full
 * name, a plain name, or a parent's Source plus a dotted child segment.
 */
using System;
using IXVEVO.Imaging.Wjp.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    public static class InstrumentationFactory
    {
        static ITracer CreateTracerObject(String name)
        {
            return new IXVEVO.Imaging.Wjp.Core.Framework.Tracer(name);
        }

        public static ITracer CreateTracer(Type type)
        {
            return CreateTracerObject(type.FullName);
        }

        public static ITracer CreateTracer(String name)
        {
            return CreateTracerObject(name);
        }

        public static ITracer CreateChildTracer(String name, ITracer parent)
        {
            return CreateTracerObject(parent.Source + "." + name);
        }

        public static ITracer CreateMigrationTracer(Type type)
        {
            // Child of a new tracer named MigrationLog, so type A.B gets source MigrationLog.A.B;
            // upgrade tracers follow the same pattern with UpgradeLog.
            return CreateChildTracer(type.FullName, CreateTracer("MigrationLog"));
        }

        public static ITracer CreateUpgradeTracer(Type type)
        {
            return CreateChildTracer(type.FullName, CreateTracer("UpgradeLog"));
        }

    }

}
