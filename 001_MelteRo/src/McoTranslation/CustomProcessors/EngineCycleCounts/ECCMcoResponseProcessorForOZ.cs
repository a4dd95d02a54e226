/*
 * Completes the engine cycle counts item named by mcoName by filling in TotalMonoPage when the
 * device gives no parseable value for it. Process wraps the work so that any exception is logged
 * with model, serial and item and becomes a false result. The worker reads the engine and color
 * totals from the item's sub-MCO list into instance fields, turning the not-supported markers for
 * color into 0. It then writes engine minus color as the mono count.
 */
using McoCommonLib.MCObjectModel;

namespace McoTranslation.CustomProcessors.EngineCycleCounts
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using MelteRo;
    using EapNetworkLib;
    using Message;
    using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;

    #endregion

    /// <summary>
    /// Processes the MCO response
    /// </summary>
    public class ECCMcoResponseProcessorForOZ : McoResponseProcessor
    {
        /// <summary>
        /// These running totals are instance fields starting at 0. A total that is absent from the
        /// current list keeps its earlier value on this instance.
        /// </summary>
        private double totalMonoPage;
        private double totalEnginePage;
        private double totalColorPage;
        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mcoResponse"></param>
        /// <param name="operationType"></param>
        public ECCMcoResponseProcessorForOZ(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        #endregion

        /// <summary>
        /// Processes the engine cycle counts response
        /// </summary>
        /// <returns></returns>
        public override bool Process(string mcoName)
        {
            try
            {
                this.ProcessEngineCycleCounts(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                EapLog.McoTranslationLog.Error(
                  "model=" + mcoResponse.ResolvedDeviceInformation?.ModelName +
                  ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber +
                  ", processor=" + GetType().Name +
                  ", item=" + mcoName +
                  ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Processes the engine cycle counts response.
        /// </summary>
        /// <param name="mcoName">Name of the mco.</param>
        private void ProcessEngineCycleCounts(string mcoName)
        {
            // A missing item is logged at debug level only and counts as success, because Process
            // still returns true.
            Mco mcoResp = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == mcoName);
            if (mcoResp == null)
            {
                EapLog.McoTranslationLog.Debug(
                  "model=" + mcoResponse.ResolvedDeviceInformation?.ModelName +
                  ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber +
                  ", processor=" + GetType().Name +
                  ", item=" + mcoName + ", message=Item not present in the item responses.");
                return;
            }

            List<Mco> subMcoList;
            // A null value is replaced by an empty list attached to the item, so the derived
            // TotalMonoPage has a list to go into.
            if (mcoResp.Value == null)
            {
                subMcoList = new List<Mco>();
                mcoResp.Value = subMcoList;
            }
            else
            {
                subMcoList = mcoResp.Value as List<Mco>;
            }

            bool _totalMonoPage_exists = false;
            // A value that is not a List of Mco leaves the item untouched.
            if (subMcoList == null)
            {
                return;
            }

            foreach (Mco subMco in subMcoList)
            {
                switch (subMco.Name)
                {
                    case "TotalEnginePage":
                        totalEnginePage = Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "TotalColorPage":
                        // Device error markers for the color total are written back as 0, so both
                        // the response and the derivation see zero color pages.
                        if (subMco.Value.ToString() == "NoSuchObjectException" ||
                        subMco.Value.ToString() == "ItemNotSupported" ||
                        subMco.Value.ToString() == "McoNotSupported")
                        {
                            subMco.Value = 0;
                        }

                        totalColorPage = Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "TotalMonoPage":
                        // Unlike the other two totals, this parse uses the current culture and
                        // never throws. An unparseable value only marks the mono count as absent.
                        _totalMonoPage_exists = double.TryParse(subMco.Value.ToString(), out totalMonoPage);
                        break;
                    default:
                        break;
                }
            }

            //if Measured Mono value not available , subtract color from engine
            if (!_totalMonoPage_exists)
                UpdateImpressionsCounter(subMcoList, "TotalMonoPage", totalEnginePage - totalColorPage);

        }

        /// <summary>
        /// Updates the impressions counter.
        /// </summary>
        /// <param name="subMcoList">The sub mco list.</param>
        /// <param name="mcoName">Name of the mco.</param>
        /// <param name="value">The value.</param>
        private static void UpdateImpressionsCounter(ICollection<Mco> subMcoList, string mcoName, double value)
        {
            // SingleOrDefault throws if the list holds the name twice, and Process then reports
            // false.
            Mco subMco = subMcoList.SingleOrDefault(x => x.Name == mcoName);

            if (subMco == null)
            {
                // Example: engine 1000 and color 300 with no TotalMonoPage give a new sub-MCO of
                // 700. Every sub-MCO still without metadata gets double metadata here, not only
                // the new one.
                subMcoList.Add(new Mco(mcoName, value, McoType.Simple));

                foreach (Mco mco in subMcoList)
                {
                    if (mco.Metadata == null)
                    {
                        mco.Metadata = ReturnMetadata.GetMetaDataForDouble(mco);
                    }
                }
            }
            else
            {
                // This branch is reached when TotalMonoPage exists but did not parse, so the
                // device's value is overwritten by the derived difference.
                subMco.Value = value;
                if (subMco.Metadata == null)
                {
                    subMco.Metadata = ReturnMetadata.GetMetaDataForDouble(subMco);
                }
            }
        }
    }
}
