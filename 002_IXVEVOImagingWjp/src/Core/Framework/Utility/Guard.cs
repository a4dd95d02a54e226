namespace IXVEVO.Imaging.Wjp.Core.Framework.Utility
{
    using System;

    /// <summary>
    /// Provides static methods for validating common preconditions and throwing appropriate exceptions.
    /// </summary>
    public static class Guard
    {
        /// <summary>
        /// Throws an ArgumentNullException if value is null.
        /// </summary>
        /// <param name="argumentValue">The value to ensure is not null.</param>
        /// <param name="argumentName">The name of the parameter that value came from.</param>
        public static void ArgumentNotNull(object argumentValue, string argumentName)
        {
            if (argumentValue == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        /// <summary>
        /// Throws an ArgumentNullException if value string is null or Length is zero.
        /// </summary>
        /// <param name="argumentValue">The string to validate.</param>
        /// <param name="argumentName">The name of the parameter that value came from.</param>
        public static void ArgumentNotNullOrEmpty(string argumentValue, string argumentName)
        {
            if (argumentValue == null)
            {
                throw new ArgumentNullException(argumentName);
            }

            // An empty string raises ArgumentException, not ArgumentNullException, so callers can
            // tell the two cases apart. Whitespace-only strings pass this check.
            if (argumentValue.Length == 0)
            {
                throw new ArgumentException("The provided string argument must not be empty.", argumentName);
            }
        }
    }
}
