/*
 * Handles an exception in the context of the given pipeline.
 */
using System;

namespace MelteRo.Pipes
{
    internal interface IPipelineExceptionHandler
    {
        void Handle(Exception e, IPipeline pipeline);
    }
}
