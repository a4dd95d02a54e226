/*
 * Turns the previous step's result, a JSON array of license records, into a dictionary keyed by
 * license id, whose value is picked by the step's Operand: grant date, Active/Expired status,
 * remaining days, or expiry date (grant date plus duration). When a "License" pipeline parameter
 * is present, only the entry with that id is kept. An empty dictionary, whether from empty input,
 * an unknown operand or a filter miss, marks the response Failed with MissingLicense and returns
 * false. Otherwise the dictionary becomes the step result, converted through TypeConverter.
 */
using MelteRo.Binding;
using MelteRo.Metadata;
using MelteRo.Pipes;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    class PipelineStepDeviceLicenseDetailsCdm : PipelineStep
    {
        private INetworkManagerJsonRest jsonRest;

        /// <summary>
        /// The getter falls back to NetworkManager when no instance has been assigned, and it is
        /// private, so only this class can read it.
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get { return jsonRest ?? NetworkManager; }
            set { jsonRest = value; }
        }
        /// <summary>
        /// Each path is evaluated with SelectToken against a single array element, and the dots
        /// step into its nested licenseMetadata object.
        /// </summary>
        internal const string LicenseIdJsonPath = "licenseMetadata.licenseId";
        internal const string GrantDateJsonPath = "licenseMetadata.grantDate";
        internal const string DaysRemainingJsonPath = "licenseMetadata.remainingDurationInDays";
        internal const string DurationInDaysJsonPath = "licenseMetadata.durationInDays";
        protected override bool Execute(out object stepResult)
        {
            try
            {
                Dictionary<string, object> deviceLicenseDictionary = new Dictionary<string, object>();
                string data = Pipeline.LastResult.ToString();
                
                if (!string.IsNullOrEmpty(data))
                {
                    foreach (var jo in JArray.Parse(data).Children<JObject>())
                    {
                        JToken licenseId = jo.SelectToken(LicenseIdJsonPath);
                        // All four fields are read for every record, whatever the operand, so a
                        // record missing any of them makes SelectToken return null and the
                        // ToString or Parse call throws into the catch below.
                        DateTime grantDate = DateTime.Parse(jo.SelectToken(GrantDateJsonPath).ToString());
                        string daysRemaining = jo.SelectToken(DaysRemainingJsonPath).ToString();
                        int durationInDays = int.Parse(jo.SelectToken(DurationInDaysJsonPath).ToString());
                        switch (Operand)
                        {
                            case "GrantDate":
                                     // Dictionary.Add throws ArgumentException when two records
                                     // share a license id, which ends the step through the catch.
                                     deviceLicenseDictionary.Add(licenseId.ToString(), grantDate.ToString());
                                break;
                            case "Status":
                                         // The remaining-days text is parsed here, so "12" gives
                                         // Active while "0" or a negative number gives Expired.
                                         string status = int.Parse(daysRemaining) > 0 ? "Active" : "Expired";
                                         deviceLicenseDictionary.Add(licenseId.ToString(), status);
                                    break;

                            case "DaysRemaining":
                                deviceLicenseDictionary.Add(licenseId.ToString(), daysRemaining.ToString());
                                break;
                            case "ExpiryDate":
                                // With durationInDays 30, the value is the grant date moved 30
                                // days forward, formatted by DateTime.ToString with the current
                                // culture.
                                deviceLicenseDictionary.Add(licenseId.ToString(), grantDate.AddDays(durationInDays).ToString());
                                break;
                            // An unrecognised operand adds nothing, so the dictionary stays empty
                            // and the step reports a missing license.
                            default:
                                break;
                        }
                        
                    }

                    object LicenseType;
                    if (Pipeline.Parameters.TryGetValue("License", out LicenseType))
                    {
                        // Keeps only the key equal to the parameter's string form, so an id that
                        // no record has empties the dictionary.
                        deviceLicenseDictionary =deviceLicenseDictionary.Where(item => item.Key == LicenseType.ToString()).ToDictionary(item => item.Key, item => item.Value);
                    }
                }

                if (deviceLicenseDictionary.Count == 0)
                {
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.MissingLicense;
                    stepResult = "MissingLicense";
                    AddResultDetails("License is missing");
                    return false;
                }
                stepResult = TypeConverter.TypedDictionaryToStringDictionary(deviceLicenseDictionary, ValueTypeType.String);
                return true;
            }
            catch (Exception ex)
            {
                // The exception is recorded in the result details and logged, then rethrown with
                // its stack intact.
                AddingExceptionToResultDetails(ex);
                Log.Warn("The details of exception occured: exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                throw;
            }

        }
    }

}
