/*
 * Lists the outcomes an assessment step can reach: remediation unavailable, needed or not needed,
 * each with its reason, plus an unknown fallback.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.AssessAndRemediate
{
    internal enum AssessmentAction
    {
        RemediationUnavailableAssessmentFailure,
        RemediationUnavailableDependentFailures,
        RemediationNeededValueNotSet,
        RemediationNeededSecretsDoNotMatch,
        RemediationNeededValuesDoNotMatch,
        RemediationNotNeedConfigItemNotSupported,
        RemediationNotNeededValuesMatch,
        UnknownAssessmentAction,
    }
}
