using System;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Holds a wpp access token + its expiration date that has been acquired for a user or application.
    /// </summary>
    public class WppAccessToken
    {
        /// <summary>
        /// The wpp token. 
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// The date when the given Access Token will expire.
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Creates a new instance with deaults for access token & expiraton.
        /// </summary>
        public WppAccessToken()
        {
            // Empty token with DateTime.MinValue makes IsValid false for a default instance.
            this.AccessToken = "";
            this.ExpirationDate = DateTime.MinValue;
        }

        /// <summary>
        /// Creates a new instance with an access token and the given expiration date.
        /// </summary>
        /// <param name="accessToken">The access token.</param>
        /// <param name="expiration">The expiration date.</param>
        public WppAccessToken(string accessToken, DateTime expiration)
        {
            // No checks here; a null or blank token is accepted and reported through IsValid and
            // SafeValue.
            this.AccessToken = accessToken;
            this.ExpirationDate = expiration;
        }

        /// <summary>
        /// Checks if the access token is valid. 
        /// An access token is invalid, if it is either null, empty or while the 
        /// expiration date is before the current date & time. 
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Whitespace-only tokens count as missing, the same as null or empty.
                if (string.IsNullOrWhiteSpace(this.AccessToken))
                {
                    return false;
                }

                // DateTime.Now is local time, so ExpirationDate has to be local as well; a UTC
                // expiry is off by the zone offset. A token expiring exactly now is already
                // invalid.
                if (this.ExpirationDate <= DateTime.Now)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Returns a value representing the access token, 
        /// that can be used for debug or logging purposes.
        /// </summary>
        public string SafeValue
        {
            get
            {
                // The token text never appears in the result, only whether one is present.
                string safeValue = "<hidden>";
                if (string.IsNullOrWhiteSpace(this.AccessToken))
                {
                    safeValue = "<empty>";
                }
                return safeValue;
            }
        }
    }
}
