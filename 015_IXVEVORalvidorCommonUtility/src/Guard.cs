namespace IXVEVO.Ralvidor.Common.Utility {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// This class contains guard clauses for validating method argument states.
    /// </summary>
    public static class Guard {
        /// <summary>
        /// This method ensures the argument is non-null.
        /// </summary>
        /// <param name="argumentValue">the value to test</param>
        /// <param name="argumentName">the name of the parameter to test</param>
        /// <exception cref="System.ArgumentNullException">when argumentValue == null</exception>
        public static void ArgumentNotNull([ValidatedNotNull] object argumentValue, string argumentName) {
            // ValidatedNotNull lets code analysis count this check as null validation for CA1062.
            if (argumentValue == null) {
                throw new ArgumentNullException(argumentName);
            }
        }

        /// <summary>
        /// This method ensures the argument is non-null and non-empty; whitespace only strings are valid.
        /// </summary>
        /// <param name="argumentValue">the value to test</param>
        /// <param name="argumentName">the name of the parameter to test</param>
        /// <exception cref="System.ArgumentNullException">when argumentValue == null</exception>
        /// <exception cref="System.ArgumentException">when argumentValue.Length == 0</exception>
        public static void ArgumentNotNullOrEmpty(string argumentValue, string argumentName) {
            // Whitespace-only input such as " " passes this guard; ArgumentNotNullOrWhiteSpace
            // rejects it.
            if (argumentValue == null) {
                throw new ArgumentNullException(argumentName);
            }

            if (argumentValue.Length == 0) {
                // The message comes from Resources, and argumentName becomes the exception's
                // ParamName.
                throw new ArgumentException(Resources.ArgumentMustNotBeEmpty, argumentName);
            }
        }

        /// <summary>
        /// This method guards that the string is non-null, non-empty, and not comprised of only whitespace characters.
        /// </summary>
        /// <param name="argumentValue">the value to test</param>
        /// <param name="argumentName">the name of the parameter to test</param>
        /// <exception cref="System.ArgumentNullException">when argumentValue == null</exception>
        /// <exception cref="System.ArgumentException">when  string.IsNullOrEmpty(argumentValue.Trim())</exception>
        public static void ArgumentNotNullOrWhiteSpace([ValidatedNotNull] string argumentValue, string argumentName) {
            if (argumentValue == null) {
                throw new ArgumentNullException(argumentName);
            }

            // Trim removes all white space, so "  \t " throws ArgumentException rather than
            // ArgumentNullException.
            if (string.IsNullOrEmpty(argumentValue.Trim())) {
                throw new ArgumentException(Resources.ArgumentMustNotBeEmpty, argumentName);
            }
        }

        /// <summary>
        /// This method guards that we have a valid Guid string to pass to the Guid constructor.
        /// </summary>
        /// <param name="argumentValue">the value to test</param>
        /// <param name="argumentName">the name of the parameter to test</param>
        /// <exception cref="System.ArgumentNullException">when argumentValue == null</exception>
        /// <exception cref="System.ArgumentException">when argumentValue is empty, not a Guid or Guid.Empty</exception>
        public static void InstanceIsValidGuid(string argumentValue, string argumentName) {
            // Null or empty input fails here with the null or empty exceptions, before any
            // parsing.
            ArgumentNotNullOrEmpty(argumentValue, argumentName);

            Guid guid = Guid.Empty;
            try {
                // FormatException is swallowed, so an unparseable string and Guid.Empty both fall
                // through to the single ArgumentException below.
                guid = new Guid(argumentValue);
            }catch (FormatException) { }

            if (guid == Guid.Empty) {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture,
                    Resources.InstanceNotAssignable,
                    argumentValue, typeof(Guid)), argumentName);
            }
        }

        /// <summary>
        /// This method ensures the argument enumerable is non-null and non-empty.
        /// </summary>
        /// <typeparam name="T">the generic type of the array</typeparam>
        /// <param name="argumentValue">the value to test</param>
        /// <param name="argumentName">the name of the parameter to test</param>
        /// <exception cref="System.ArgumentNullException">when argumentValue == null</exception>
        /// <exception cref="System.ArgumentException">when argumentValue.Count() == 0</exception>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "0",
            Justification = "This validation is handled by " + nameof(ArgumentNotNull)
            )]
        public static void ArgumentListNotNullOrEmpty<T>([ValidatedNotNull] IEnumerable<T> argumentValue, string argumentName) {
            if (argumentValue == null) {
                throw new ArgumentNullException(argumentName);
            }

            // Count() enumerates the whole sequence, so a lazy sequence is enumerated here and
            // again by the caller. The exception message is the argument name itself.
            if (argumentValue.Count() == 0) {
                throw new ArgumentException(argumentName);
            }
        }
    }
}
