namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;

    /// <summary>
    /// IDateTimeProvider provides a way to get at the current datetime
    /// but still able to mock.
    /// </summary>
    public interface IDateTimeProvider
    {
        /// <summary>
        /// Gets Today's Local Time
        /// </summary>
        DateTime Today { get; }
    }
}
