using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Utility
{
    /// <summary>
    /// Defines the argument validation object.
    /// </summary>
    public static class Guard
    {
        /// <summary>
        /// Validates the argument against null.
        /// </summary>
        /// <param name="argumentValue">The argument value.</param>
        /// <param name="argumentName">Name of the parameter.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when argumentValue is null.</exception>
        public static void ArgumentNotNull([ValidatedNotNull] object argumentValue, string argumentName)
        {
            if (null == argumentValue)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        /// <summary>
        /// Validates the argument against null and empty.
        /// </summary>
        /// <param name="argumentValue">The argument value.</param>
        /// <param name="argumentName">Name of the parameter.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when argumentValue is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when the argumentValue is empty.</exception>
        public static void ArgumentNotNullOrEmpty(string argumentValue, string argumentName)
        {
            ArgumentNotNull(argumentValue, argumentName);
            // Whitespace-only strings pass this check; use ArgumentNotNullOrWhiteSpace to reject
            // them.
            if (argumentValue.Length <= 0)
            {
                throw new ArgumentException(Resources.ArgumentMustNotBeEmpty, argumentName);
            }
        }

        /// <summary>
        /// Validates the argument against null, empty, and whitespace.
        /// </summary>
        /// <param name="argumentValue">The argument value.</param>
        /// <param name="argumentName">Name of the parameter.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when argumentValue is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when the argumentValue is empty or whitespace.</exception>
        public static void ArgumentNotNullOrWhiteSpace([ValidatedNotNull] string argumentValue, string argumentName)
        {
            ArgumentNotNull(argumentValue, argumentName);
            // Trim allocates a new string; "   " trims to empty and is rejected.
            if (string.IsNullOrEmpty(argumentValue.Trim()))
            {
                throw new ArgumentException(Resources.ArgumentMustNotBeEmpty, argumentName);
            }
        }

        /// <summary>
        /// Determines whether the argument is a valid guid.
        /// </summary>
        /// <param name="argumentValue">The argument value.</param>
        /// <param name="argumentName">Name of the parameter.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when argumentValue is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when the argumentValue is not convertable to a guid or the guid is empty.</exception>
        public static void InstanceIsValidGuid(string argumentValue, string argumentName)
        {
            Guard.ArgumentNotNullOrEmpty(argumentValue, argumentName);

            // validate it's a guid
            Guid objectGuid = Guid.Empty;
            // Only FormatException is caught; any other exception from the Guid constructor
            // propagates to the caller.
            try
            {
                objectGuid = new Guid(argumentValue);
            }
            catch (FormatException)
            {
                // swallow the exception and fall through
            }

            // A parse failure and a successful parse of the all-zero Guid both reach this branch
            // and raise the same ArgumentException.
            if (objectGuid == Guid.Empty)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InstanceNotAssignable, argumentValue, typeof(Guid)), argumentName);
            }
        }

        /// <summary>
        /// Determines whether the argument is not null and has items in it.
        /// </summary>
        /// <typeparam name="T">Type of items in the enumerable</typeparam>
        /// <param name="argumentValue">The argument value.</param>
        /// <param name="argumentName">Name of the parameter.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when argumentValue is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when enumerable is empty.</exception>
        public static void ArgumentListNotNullOrEmpty<T>([ValidatedNotNull] IEnumerable<T> argumentValue, string argumentName)
        {
            if (null == argumentValue)
            {
                throw new ArgumentNullException(argumentName);
            }

            // Count() enumerates the whole sequence, so a lazy or one-shot enumerable is consumed
            // by this check.
            if (argumentValue.Count() == 0)
            {
                // Construct a message that says the list was empty
                throw new ArgumentException(argumentName);
            }
        }
    }
}
