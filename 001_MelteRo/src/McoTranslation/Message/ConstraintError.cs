namespace McoTranslation.Message
{
    /// <summary>
    /// Describes one constraint violation by naming the mco and its offending value.
    /// </summary>
    public class ConstraintError
    {
        /// <summary>
        /// Gets the type of the error.
        /// </summary>
        /// <value>
        /// The type of the error.
        /// </value>
        public ConstraintErrorType ErrorType { get; internal set; }

        /// <summary>
        /// Gets the name of the mco.
        /// </summary>
        /// <value>
        /// The name of the mco.
        /// </value>
        public string McoName { get; internal set; }

        /// <summary>
        /// Gets the value of the mco.
        /// </summary>
        /// <value>
        /// The value of the mco.
        /// </value>
        public object McoValue { get; internal set; }
    }
}
