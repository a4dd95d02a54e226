namespace MelteRo.Pipes
{
    using System;
    using System.Globalization;

    /// <summary>
    /// An item that contains mapping from a raw device value to a Normal value(translated to McoOperationalState)
    /// </summary>
    public class RangeMapItem
    {
        /// <summary>
        /// Constructor takes parameters as string so that they don't have to be pre-parsed into a numeric type (int)
        /// These Normal values end up getting written into a MCO que that expects string values
        /// </summary>
        /// <param name="normal">
        /// Value of the resulting McoOperationalState
        /// </param>
        /// <param name="minRaw">
        /// Value of minimum raw mapping
        /// </param>
        /// <param name="maxRaw">
        /// Value of maximum raw mapping
        /// </param>
        public RangeMapItem(string normal, string minRaw, string maxRaw)
        {
            // Only the raw bounds are parsed; a non-numeric bound throws FormatException and a
            // null bound becomes 0.
            this.NormalValue = normal;

            this.MinRawValue = Convert.ToInt32(minRaw, CultureInfo.InvariantCulture);

            this.MaxRawValue = Convert.ToInt32(maxRaw, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets or sets NormalValue
        /// </summary>
        public string NormalValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets MinRawValue
        /// </summary>
        public int MinRawValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets MaxRawValue
        /// </summary>
        public int MaxRawValue
        {
            get;
            set;
        }

        /// <summary>
        /// ToString override utility method.
        /// </summary>
        /// <returns>
        /// ToString based on RangeMapItem properties
        /// </returns>
        public override string ToString()
        {
            return string.Format(
                CultureInfo.CurrentCulture,
                "Normal={0}, MinRaw={1}, MaxRaw={2}",
                this.NormalValue,
                this.MinRawValue,
                this.MaxRawValue);
        }
    }
}
