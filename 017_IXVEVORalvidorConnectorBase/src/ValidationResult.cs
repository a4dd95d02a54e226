namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Collections.Generic;

    /// <summary>
    /// The outcome of a validation: whether it passed, and the messages of what failed.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(bool result, IList<string> errorMessages)
        {
            this.Result = result;
            this.ErrorMessages = errorMessages ?? new List<string>();
        }

        /// <summary>
        /// Gets a value indicating whether the validation passed.
        /// </summary>
        public bool Result { get; private set; }

        /// <summary>
        /// Gets the messages of the checks that failed.
        /// </summary>
        public IList<string> ErrorMessages { get; private set; }
    }
}
