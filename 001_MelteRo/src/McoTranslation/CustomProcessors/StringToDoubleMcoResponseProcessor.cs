/*
 * Normalises the value of a named MCO in a device response, and recursively of the MCOs nested in
 * sets beneath it, according to the ValueType stored in each MCO's metadata capabilities. Process
 * finds the response entry by name and hands it to InternalProcess. InternalProcess walks McoSet
 * lists and McoCollectionSet collections and rewrites Double and Integer leaves in place. Integer
 * leaves that are not already int go through TryConvertObjectToInt, which turns unconvertible
 * values into null with a warning. Exceptions are logged with the device model and serial number
 * and reported as a false result rather than thrown.
 */
namespace McoTranslation.CustomProcessors
{
    using MelteRo;
    using static EapNetworkLib.EapLog;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using ValueType = McoCommonLib.MCObjectModel.ValueType;

    /// <summary>
    /// Changes the Mco objects held as keys of the shared response in place, so code reading the
    /// response afterwards sees the converted values.
    /// </summary>
    internal class StringToDoubleMcoResponseProcessor : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StringToDoubleMcoResponseProcessor" /> class.
        /// </summary>
        /// <param name="mcoResponse">The MCO response.</param>
        /// <param name="operationType">The operation type.</param>
        public StringToDoubleMcoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Processes the specified MCO name.
        /// </summary>
        /// <param name="mcoName">Name of the MCO.</param>
        /// <returns>Returns status of processing.</returns>
        public override bool Process(string mcoName)
        {
            try
            {
                // Only the keys are searched. If several keys share the name, the first one with a
                // non-null value is converted, and the method returns at once with that result.
                foreach (var mco in mcoResponse.McoResponses.Where(o => o.Key.Name.Equals(mcoName)).Select(k => k.Key))
                {
                    if (mco.Value != null)
                    {
                        // apply conversion on the current Mco and traverse through its children.
                        return this.InternalProcess(mco);
                    }
                }
            }
            catch (Exception ex)
            {
                McoTranslationLog.Error($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}, serial={mcoResponse.ResolvedDeviceInformation?.SerialNumber}, processor={this.GetType().Name}, item={mcoName}, exception={ex.GetType().Name}, exception message={ex.Message}");
                return false;
            }

            // Reached when no key matches or every match has a null value; this counts as success
            // with nothing changed.
            return true;
        }

        /// <summary>
        /// Internal processor to process the child MCO values based on the targetValueType parameter.
        /// </summary>
        /// <param name="mco">The MCO.</param>
        /// <returns>Returns the success of the operation.</returns>
        private bool InternalProcess(Mco mco)
        {
            // Actual value type of MCO
            ValueType valueType = (ValueType)mco.Metadata.Capabilities["ValueType"];
            // The ValueType lookup above sits outside this try. A missing capability or a bad cast
            // is therefore caught by the caller: Process for the top MCO, or the parent's handler
            // for a child.
            try
            {
                // There is no default case, so any other ValueType leaves the value untouched and
                // returns true.
                switch (valueType)
                {
                    case ValueType.McoSet:
                        {
                            if (!(mco.Value is List<Mco> subMcos))
                            {
                                McoTranslationLog.Error($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}, serial number={mcoResponse.ResolvedDeviceInformation?.SerialNumber}, item={mco.Name}, message=Expected type McoSet but was {mco.Value.GetType().Name}.");
                                return false;
                            }

                            // Child results are not checked. A child that fails logs its own
                            // error, while this level carries on and still returns true.
                            foreach (var subMco in subMcos)
                            {
                                this.InternalProcess(subMco);
                            }

                            break;
                        }

                    case ValueType.McoCollectionSet:
                        {
                            if (!(mco.Value is Collection<List<Mco>> subCollectionMcos))
                            {
                                McoTranslationLog.Error($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}, serial number={mcoResponse.ResolvedDeviceInformation?.SerialNumber}, item={mco.Name}, message=Expected type McoCollectionSet but was {mco.Value.GetType().Name}.");
                                return false;
                            }

                            foreach (var subMcoSets in subCollectionMcos)
                            {
                                foreach (var subMco in subMcoSets)
                                {
                                    this.InternalProcess(subMco);
                                }
                            }

                            break;
                        }

                    case ValueType.Double:
                        {
                            // A missing double becomes 0.0 and needs no further checks.
                            if (mco.Value == null)
                            {
                                mco.Value = 0.0;
                                return true;
                            }

                            if (mco.Value is double)
                            {
                                break;
                            }
                            else
                            {
                                // Any non-double value, such as a string, is replaced by whatever
                                // CheckedItemSupportedValue returns for this MCO.
                                double checkSupportedValue =
                                    CustomProcessors.ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(mco);

                                mco.Value = checkSupportedValue;

                                break;
                            }
                        }

                    case ValueType.Integer:
                        {
                            if (mco.Value == null)
                            {
                                mco.Value = 0;
                                return true;
                            }

                            if (!(mco.Value is int))
                            {
                                // The two marker strings are cleared first so that the conversion
                                // below receives null, which Convert.ToInt32 turns into 0. For
                                // example, "ItemNotSupported" ends as 0, while "abc" fails to
                                // parse and ends as null.
                                if (mco.Value.ToString() == "NoSuchObjectException" || mco.Value.ToString() == "ItemNotSupported")
                                {
                                    mco.Value = null;
                                }

                                // Worked cases: the string "42" becomes 42, a double 2.6 is
                                // rounded to 3, and "3000000000" overflows and yields null.
                                mco.Value = this.TryConvertObjectToInt(mco);
                            }

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                McoTranslationLog.Error($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}, serial={mcoResponse.ResolvedDeviceInformation?.SerialNumber}, processor={this.GetType().Name}, item={mco.Name}, exception={ex.GetType().Name}, exception message={ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts the value of a specified object into a 32-bit signed integer.
        /// </summary>
        /// <param name="mco">The MCO element.</param>
        /// <returns>Returns integer value of the object after successful conversion.</returns>
        private int? TryConvertObjectToInt(Mco mco)
        {
            object obj = mco.Value;
            try
            {
                // The invariant culture makes parsing of numeric strings independent of the host's
                // regional settings.
                return Convert.ToInt32(obj, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                McoTranslationLog.Warn($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}, serial number={mcoResponse.ResolvedDeviceInformation?.SerialNumber}, item={mco.Name}, value={(obj ?? "NULL")}, message=The value passed is not an integer.  Returning null.");
            }
            catch (InvalidCastException)
            {
                McoTranslationLog.Warn($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}, serial number={mcoResponse.ResolvedDeviceInformation?.SerialNumber}, item={mco.Name}, value={(obj ?? "NULL")}, message=The value passed could not be converted to a integer.  Returning null.");
            }
            catch (OverflowException)
            {
                McoTranslationLog.Warn($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}, serial number={mcoResponse.ResolvedDeviceInformation?.SerialNumber}, item={mco.Name}, value={(obj ?? "NULL")}, message=The value passed is a number that is less than MinValue or greater than MaxValue for an integer.  Returning null.");
            }

            // Only the three caught exceptions reach this line. Any other exception propagates to
            // InternalProcess's handler, which logs it and returns false.
            return null;
        }
    }
}
