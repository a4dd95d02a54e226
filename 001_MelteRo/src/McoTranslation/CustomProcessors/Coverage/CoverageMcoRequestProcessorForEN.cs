namespace McoTranslation.CustomProcessors.Coverage
{
    #region Using Directives

    using MelteRo;
    using Message;

    #endregion

    /// <summary>
    /// Processes the MCO request
    /// </summary>
    /// <remarks>
    /// This processor does not modify anything.
    /// </remarks>
    public class CoverageMcoRequestProcessorForEN : McoRequestProcessor
    {
        #region constructor

        // ReSharper disable UnusedParameter.Local
        // ReSharper disable EmptyConstructor
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mcoRequest"></param>
        /// <param name="operationType"></param>
        public CoverageMcoRequestProcessorForEN(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base
                (mcoRequest, operationType)
        {

        }
        // ReSharper restore EmptyConstructor
        // ReSharper restore UnusedParameter.Local

        #endregion

        /// <summary>
        /// processes the request before calling translation.
        /// </summary>
        /// <returns></returns>
        public override bool Process(string mcoName)
        {
            // This always reports success and leaves the request untouched, whether the operation
            // is a get or a set.
            return true;
        }
    }
}
