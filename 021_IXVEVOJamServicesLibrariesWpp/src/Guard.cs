using System;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Argument validation.
    /// </summary>
    internal static class Guard
    {
        /// <summary>
        /// Throws ArgumentNullException when argumentValue is null.
        /// </summary>
        public static void ArgumentNotNull(object argumentValue, string argumentName)
        {
            if (argumentValue == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }
    }
}
