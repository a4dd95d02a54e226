/*
 * Enumerates compliance results for a config item, covering assessment and remediation outcomes
 * plus an invalid application state.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.AssessAndRemediate
{
    internal enum ComplianceStatus
    {
        Compliant,
        NonCompliant,
        AssessmentFailure,
        AssessmentNotPerformed,
        RemediationFailure,
        RemediationNotPerformed,
        Remediated,
        InvalidApplicationState
    }
}
