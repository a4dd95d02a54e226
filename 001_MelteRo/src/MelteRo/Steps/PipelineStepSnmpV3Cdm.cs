/*
 * Declares a pipeline step with no members of its own, so all its behaviour comes from
 * PipelineStep.
 */
using EapNetworkLib;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    class PipelineStepSnmpV3Cdm : PipelineStep
    {
    }
}
