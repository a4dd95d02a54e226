namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Reads the installer file name (HP_JAMC_Setup_&lt;registration key&gt;_&lt;location code&gt;.exe):
    /// maps its location code to the public web URL of the cloud.
    /// </summary>
    public static class JamcFileNameUtilities
    {
        /// <summary>
        /// The location codes the installers carry, and the cloud URL of each. The table of the
        /// released installers is not in the code base; a code not listed gives no URL, and the
        /// location then comes from the configuration.
        /// </summary>
        private static readonly Dictionary<string, Uri> PublicWebUrls = new Dictionary<string, Uri>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets the cloud URL for a location code, or null when the code is unknown.
        /// </summary>
        public static Uri GetPublicWebUrlByPublicWebUrlCode(string publicWebUrlCode)
        {
            Uri uri;
            if (string.IsNullOrEmpty(publicWebUrlCode) || !PublicWebUrls.TryGetValue(publicWebUrlCode, out uri))
            {
                return null;
            }

            return uri;
        }
    }
}
