/*
 * Turns a license listing from the previous step's XML output into a dictionary of one attribute
 * per license. Execute parses each License element into a LicenseData. ExtractCurrentDate supplies
 * the reference date that CalculateRemaingDays measures expiry against. ExtractLicenseData then
 * picks the attribute named by Operand and may narrow the result to one license id taken from the
 * License parameter. An empty result fails the item as MissingLicense, and any exception is
 * recorded, logged and rethrown.
 */
using MelteRo.Binding;
using MelteRo.Metadata;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using EapXmlRepository;

namespace MelteRo.Steps
{
    internal class PipelineStepDeviceLicenseDetails : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            DateTime todaysDate;
            try
            {
                // Stays empty when the previous result is null or empty, so that case falls
                // through to the MissingLicense failure below.
                Dictionary<string, object> LicenseDictionary = new Dictionary<string, object>();
                todaysDate = ExtractCurrentDate();
                string xelementVariable = Pipeline.LastResult?.ToString();
                if (!string.IsNullOrEmpty(xelementVariable))
                {
                    // Select is deferred, so the field values are only parsed when
                    // ExtractLicenseData enumerates the sequence. A missing child element or an
                    // unparsable number or date therefore surfaces inside that call and reaches
                    // the catch below.
                    var licenseDataList = XDocument.Parse(XpathDataExtractor.RemoveAllNamespaces(xelementVariable))
                                       .Root.Elements("License").Select(licenseDoc =>
                                                                          new LicenseData
                                                                          {
                                                                              LicenseId = licenseDoc.Element("LicenseId").Value.ToString(),
                                                                              LicenseDataType = int.Parse(licenseDoc.Element("LicenseData").Value.ToString()),
                                                                              GrantDate = DateTime.Parse(licenseDoc.Element("GrantDate").Value.ToString()),
                                                                              DurationInDays = int.Parse(licenseDoc.Element("DurationInDays").Value.ToString()),
                                                                              LicenseType = licenseDoc.Element("LicenseType").Value.ToString(),
                                                                              DaysRemaining = CalculateRemaingDays(licenseDoc, todaysDate)
                                                                          });

                    // filter our licenses based on the 'Operand' attribute.

                    LicenseDictionary = ExtractLicenseData(licenseDataList, Operand);
                }

                // Empty when there was no input, no License elements, an Operand other than the
                // four handled keys, or a License parameter that matches no id.
                if (LicenseDictionary.Count == 0)
                {
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.MissingLicense;
                    stepResult = "MissingLicense";
                    AddResultDetails("License is missing");
                    return false;
                }

                // The values were already stored as strings by ExtractLicenseData, and the
                // dictionary keyed by license id is passed through TypeConverter with the String
                // value type to form the step result.
                stepResult = TypeConverter.TypedDictionaryToStringDictionary(LicenseDictionary, ValueTypeType.String);
                return true;
            }
            catch (Exception ex)
            {
                // The exception is put into the result details before logging, so it stays visible
                // in the response even though it is then rethrown.
                AddingExceptionToResultDetails(ex);
                // if there is any exception in the whole try block which could not be  recovered 
                PipelineStep.Log.Warn("The details of exception occured: exception type="+ex.GetType().Name + ", exception message=" + ex.Message); 
               throw; // good practice is to always rethrow the exceptions if they cannot be handled in the place where they actually occured.
            }
        }

        /// <summary>
        /// Returns the deviceDate parameter when it parses as a date, otherwise the local clock
        /// time. A failed parse leaves parsedDate at DateTime.MinValue, which is the signal to keep
        /// DateTime.Now.
        /// </summary>
        private DateTime ExtractCurrentDate()
        {
            DateTime dateToday = DateTime.Now;
            object parameter;
            if (Pipeline.Parameters.TryGetValue("deviceDate", out parameter))
            {
                DateTime.TryParse(parameter.ToString(), out DateTime parsedDate);
                   dateToday = parsedDate != DateTime.MinValue ? parsedDate : dateToday;
            }
            return dateToday;
        }

        /// <summary>
        /// Computes whole days until GrantDate plus DurationInDays, read again from the XML, and
        /// clamps the result at zero. TimeSpan.Days truncates, so an expiry 2.5 days away gives 2
        /// and one 0.5 days away gives 0, while a past expiry gives a negative count and returns 0.
        /// </summary>
        private int CalculateRemaingDays(XElement licenseDoc, DateTime dateToday) {
            DateTime grantDate = DateTime.Parse(licenseDoc.Element("GrantDate").Value.ToString());
            double durationInDays = Double.Parse(licenseDoc.Element("DurationInDays").Value.ToString());
            DateTime expiryDate = grantDate.AddDays(durationInDays);
            DateTime.Compare(expiryDate, dateToday);
            TimeSpan remainig = expiryDate.Subtract(dateToday);
            if (remainig.Days > 0.0)
            {
                return remainig.Days;
            }
            return 0;
        }

        /// <summary>
        /// Builds licenseId-to-value pairs for the attribute named by filter, and a null or
        /// unrecognized filter adds nothing. A repeated LicenseId makes Dictionary.Add throw
        /// ArgumentException, which Execute logs and rethrows.
        /// </summary>
        private Dictionary<string, object> ExtractLicenseData(IEnumerable<LicenseData> licenses, string filter)
        {
            Dictionary<string, object> individualLicenseDict = new Dictionary<string, object>();
            foreach (LicenseData eachlicense in licenses)
            {
                if (filter != null)
                {
                    switch (filter)
                    {
                        case "GrantDate":
                            individualLicenseDict.Add(eachlicense.LicenseId, eachlicense.GrantDate.ToString());
                            break;
                        case "Status":
                            // DaysRemaining of 1 or more gives Active. An expiry less than a day
                            // away truncates to 0 and is reported as Expired.
                            string value = ((eachlicense.DaysRemaining <= 0) ? "Expired" : "Active");
                            individualLicenseDict.Add(eachlicense.LicenseId, value);
                            break;
                        case "ExpiryDate":
                            // Uses the same expiry arithmetic as CalculateRemaingDays: a 30-day
                            // license shows the grant time plus 30 days.
                            individualLicenseDict.Add(eachlicense.LicenseId, eachlicense.GrantDate.AddDays((double)eachlicense.DurationInDays).ToString());
                            break;
                        case "DaysRemaining":
                            individualLicenseDict.Add(eachlicense.LicenseId, eachlicense.DaysRemaining.ToString());
                            break;
                    }
                }
            }
            // The License parameter is compared with the license id keys, so at most one entry
            // survives. No match yields an empty dictionary and the MissingLicense failure.
            if (Pipeline.Parameters.TryGetValue("License", out object LicenseType))
            {
                individualLicenseDict = individualLicenseDict.Where((KeyValuePair<string, object> item) => item.Key == LicenseType.ToString()).ToDictionary((KeyValuePair<string, object> item) => item.Key, (KeyValuePair<string, object> item) => item.Value);
            }
            return individualLicenseDict;
        }
    }
    /// <summary>
    /// Holds one parsed License element. ExtractLicenseData reads only LicenseId, GrantDate,
    /// DurationInDays and DaysRemaining.
    /// </summary>
    class LicenseData
    {
        public string LicenseId { get; set; }
        public int LicenseDataType { get; set; }
        public DateTime GrantDate { get; set; }
        public int DurationInDays { get; set; }
        public string LicenseType { get; set; }
        public int DaysRemaining { get; set; }
    }
}
