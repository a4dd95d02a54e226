namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Builds server log messages.
    /// </summary>
    public static class ServerLogMessageResponseBuilder
    {
        /// <summary>
        /// A message with an event tag and a title.
        /// </summary>
        public static ServerLogMessageResponse CreateServerLogMessageResponse(string et, string title)
        {
            return new ServerLogMessageResponse { ET = et, Title = title };
        }

        /// <summary>
        /// A message about a device: its id, model and serial number are taken from the identifier.
        /// </summary>
        public static ServerLogMessageResponse CreateServerLogMessageResponse(string et, string title, DeviceIdentifier deviceIdentifier)
        {
            return CreateServerLogMessageResponse(et, title, null, null, deviceIdentifier);
        }

        /// <summary>
        /// A message with a status and a result.
        /// </summary>
        public static ServerLogMessageResponse CreateServerLogMessageResponse(string et, string title, string status, string result)
        {
            return CreateServerLogMessageResponse(et, title, status, result, null);
        }

        /// <summary>
        /// A message with a status and a result about a device.
        /// </summary>
        public static ServerLogMessageResponse CreateServerLogMessageResponse(string et, string title, string status, string result, DeviceIdentifier deviceIdentifier)
        {
            var identity = deviceIdentifier?.DeviceIdentity;
            return new ServerLogMessageResponse
            {
                ET = et,
                Title = title,
                Status = status,
                Result = result,
                DeviceId = identity?.DeviceId,
                Model = identity?.ModelName,
                SerialNumber = identity?.SerialNumber
            };
        }
    }
}
