namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Error codes the databridge reports in an error reply's body.
    /// </summary>
    internal enum WppInternalErrorCode
    {
        /// <summary>Device not reachable right now; retried.</summary>
        AVDBD100404,

        /// <summary>Databridge unavailable for the device right now; retried.</summary>
        AVDBD100503,

        /// <summary>No device with this cloud id.</summary>
        AVDBD101404,

        AVDBD101409,

        AVDBD102409
    }
}
