namespace McoTranslation.Validator
{
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;

    /// <summary>
    /// Default validator implementation
    /// Used for eap properties otherwise known as properties with value content type
    /// of Value
    /// </summary>
    internal class DefaultValidator : IValidator
    {
        /// <summary>
        /// Always validates successfully
        /// </summary>
        /// <param name="mco">MCO instance</param>
        /// <returns>MCO validator response</returns>
        public McoResponseResult Validate(Mco mco)
        {
            // Used for entries whose value content type is Value. The result never depends on the
            // input, so even a null mco succeeds.
            return new McoResponseResult
                       {
                           ResultCode = McoResultCode.Success,
                           ResultReason = McoResultReason.None
                       };
        }
    }
}
