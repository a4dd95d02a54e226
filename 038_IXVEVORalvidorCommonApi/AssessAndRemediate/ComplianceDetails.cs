namespace IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate
{
    /// <summary>
    /// Whether an item complies, and the states of its assessment and remediation.
    /// </summary>
    public class ComplianceDetails
    {
        public string ComplianceStatus { get; set; }
        public State AssessmentState { get; set; }
        public State RemediationState { get; set; }
        public object PreviousValue { get; set; }
    }
}
