/*
 * Holds one allowed value for an MCO together with its device-side and snap-side forms. Extension
 * methods on a collection of these values translate between MCO and device values, and they fall
 * back to the input unchanged when no entry matches. Other extension methods look up snap values
 * and test whether a value is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace McoCommonLib.MCObjectModel
{
    public class PossibleValue
    {
        public string McoValue { get; set; }
        public string DeviceValue { get; set; }
        public string SnapValue { get; set; }
        public bool SnapDefault { get; set; }
        public PossibleValue(string mcoValue, string snapValue, bool snapDefault) : this(mcoValue, null, snapValue, snapDefault)
        {
        }
        public PossibleValue(string mcoValue, string deviceValue, string snapValue, bool snapDefault)
        {
            McoValue = mcoValue;
            SnapValue = snapValue;
            SnapDefault = snapDefault;
            // A null device value defaults to the MCO value, so the lookups below always have a
            // device form to compare.
            DeviceValue = deviceValue != null ? deviceValue : mcoValue;
        }
    }

    public static class PossibleValueExtension
    {
        public static string GetMcoValue(this ICollection<PossibleValue> possibleValues, string deviceValue)
        {
            // SingleOrDefault throws InvalidOperationException when two entries share the same
            // device value.
            var possibleValue = (possibleValues.Where(x => x.DeviceValue == deviceValue)).SingleOrDefault();
            if (possibleValue != null)
            {
                return possibleValue.McoValue;
            }
            return deviceValue;
        }

        /// <summary>
        /// Uses FirstOrDefault, so if several entries share an MCO value, the earliest one decides.
        /// </summary>
        public static string GetDeviceValue(this ICollection<PossibleValue> possibleValues, string mcoValue)
        {
            var possibleValue = possibleValues.Where(x => x.McoValue == mcoValue).FirstOrDefault();
            if (possibleValue != null)
            {
                return possibleValue.DeviceValue;
            }
            return mcoValue;
        }
        public static bool ContainsMcoValue(this ICollection<PossibleValue> possibleValues, string mcoValue)
        {
            // Compares the values case-insensitively after lowering both with the invariant
            // culture, unlike the other lookups, which use exact matching.
            return possibleValues.Any(v => v.McoValue.ToLowerInvariant() == mcoValue.ToLowerInvariant());
        }

        /// <summary>
        /// Returns an empty string when no entry has this exact MCO value.
        /// </summary>
        public static string GetSnapValue(this ICollection<PossibleValue> possibleValues, string mcoValue)
        {
            var snapValue = string.Empty;
            var possibleValue = possibleValues.Where(x => x.McoValue == mcoValue).FirstOrDefault();
            if (possibleValue != null)
            {
                snapValue = possibleValue.SnapValue;
            }
            return snapValue;
        }
        /// <summary>
        /// Returns the MCO value, not the snap value, of the first entry flagged SnapDefault, or an
        /// empty string if no entry is flagged.
        /// </summary>
        public static string GetSnapDefaultValue(this ICollection<PossibleValue> possibleValues)
        {
            var snapValue = string.Empty;
            var possibleValue = possibleValues.Where(x => x.SnapDefault).FirstOrDefault();
            if (possibleValue != null)
            {
                snapValue = possibleValue.McoValue;
            }
            return snapValue;
        }

        public static void GetResults()
        {
        }
    }
}
