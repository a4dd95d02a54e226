using System;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Result of looking up a device entity's address in JamServices.
    /// </summary>
    public class EntityUriResponse
    {
        public EntityUriResponseStatus Status { get; set; }

        /// <summary>
        /// The entity's address when Status is Found.
        /// </summary>
        public Uri EntityUri { get; set; }

        /// <summary>
        /// What went wrong when Status is Failed.
        /// </summary>
        public string Message { get; set; }
    }
}
