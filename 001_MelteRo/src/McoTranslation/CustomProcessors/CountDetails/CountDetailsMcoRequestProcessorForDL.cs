namespace McoTranslation.CustomProcessors.CountDetails
{
    #region Using Directives

    using MelteRo;
    using McoTranslation.Message;

    #endregion

    /// <summary>
    /// Processes the CountDetails MCO request
    /// </summary>
    public class CountDetailsMcoRequestProcessorForDL : McoRequestProcessor
    {
        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mcoRequest"></param>
        /// <param name="operationType"></param>
        public CountDetailsMcoRequestProcessorForDL(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(
                mcoRequest, operationType)
        {
        }

        #endregion

        #region Process Override

        /// <summary>
        /// Processes the CountDetails request from client
        /// </summary>
        /// <returns></returns>
        public override bool Process(string mcoName)
        {
            // Nothing is added for this family; the request is sent as received and success is
            // always reported.
            return true;
        }

        #endregion
    }
}
