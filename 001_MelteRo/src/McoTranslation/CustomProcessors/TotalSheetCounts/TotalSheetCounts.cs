/*
 * Builds and answers the sheet-count requests. The request processors add the media size, type,
 * input and output groups to a device request, or only the type group for the
 * DistributedEnterpriseInkMfp family. The response processors fold those groups' rows into named
 * totals on the requested item's child list. They write through ValidateMCOAssignValue, which
 * updates a same-named child or appends a new simple one. Each Process logs any exception with
 * device model and serial and returns false, leaving totals already written in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.TotalSheetCounts
{
    /// <summary>
    /// Requests all four EnterpriseMfp sheet-count groups whatever item name is passed; each Single
    /// throws unless exactly one definition of that name exists in the family.
    /// </summary>
    public class TscMcoRequestProcessor : McoRequestProcessor
    {
        public TscMcoRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            var sheetsByMicaSizeMco = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("SheetCountsByMediaSize"));
            var sheetCountsByMediaType = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("SheetCountsByMediaType"));
            var sheetCountsByMediaInput = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("SheetCountsByMediaInput"));
            var sheetCountsByMediaOutput = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("SheetCountsByMediaOutput"));

            mcoRequest.AddMco(sheetsByMicaSizeMco);
            mcoRequest.AddMco(sheetCountsByMediaType);
            mcoRequest.AddMco(sheetCountsByMediaInput);
            mcoRequest.AddMco(sheetCountsByMediaOutput);

            return true;
        }
    }

    /// <summary>
    /// Requests only the SheetCountsByMediaType group from the DistributedEnterpriseInkMfp family,
    /// the group that TscMcoResponseProcessorForDI sums and removes.
    /// </summary>
    class TscMcoRequestProcessorForDI : McoRequestProcessor
    {
        public TscMcoRequestProcessorForDI(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            var sheetCountsByMediaType = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("SheetCountsByMediaType"));
            mcoRequest.AddMco(sheetCountsByMediaType);

            return true;
        }
    }

    public class TscMcoResponseProcessor : McoResponseProcessor
    {
        public TscMcoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Returns true only when every group is read and written without an exception.
        /// </summary>
        public override bool Process(string mcoName)
        {
            try
            {
                ProcessSheetCountsByMediaSize(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                EapNetworkLib.EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName +
                        ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber +
                    ", processor=" + GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        private void ProcessSheetCountsByMediaSize(string mcoName)
        {
            FixedPointToDoubleMcoResponseProcessor processor = new FixedPointToDoubleMcoResponseProcessor(mcoResponse, operationType);
            // If the requested item is missing, reading Value throws. If its value is not a
            // List<Mco>, collection is null and the first write into it throws. Either way Process
            // returns false.
            var collection = mcoResponse.McoResponses.Keys.SingleOrDefault(a => a.Name.Equals(mcoName)).Value as List<Mco>;
            var sheetCountsByMediaSize = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "SheetCountsByMediaSize");
            var sheetCountsByMediaType = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "SheetCountsByMediaType");
            var sheetCountsByMediaInput = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "SheetCountsByMediaInput");
            var sheetCountsByMediaOutput = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "SheetCountsByMediaOutput");

            // Each group writes different child names, so the order does not change the final
            // values. A group missing from the response throws on its name, which skips the groups
            // after it.
            ProcessMco(sheetCountsByMediaSize, ref collection);
            ProcessMco(sheetCountsByMediaType, ref collection);
            ProcessMco(sheetCountsByMediaInput, ref collection);
            ProcessMco(sheetCountsByMediaOutput, ref collection);

        }

        /// <summary>
        /// Sums one group's leaf counters. The sums restart for each entry but not between its
        /// rows, so each write carries the entry's running total so far, and the last write holds
        /// its total. For example, rows of 10 and 5 simplex sheets write 10 and then 15.
        /// </summary>
        private void ProcessMco(Mco currentMco, ref List<Mco> subMcos)
        {
            // miSimplex also carries the TotalSheets sum of the type and input groups and the
            // face-up sum of the output group. miDuplex carries the duplex or face-down sum, and
            // miTotal only the output group's TotalSheets.
            double miSimplex = 0, miDuplex = 0, miTotal = 0;

            var processor = new FixedPointToDoubleMcoResponseProcessor(mcoResponse, operationType);
            // The group is skipped unless FixedPointToDoubleMcoResponseProcessor succeeds on it by
            // name. The (double) casts below are unboxing casts, so a leaf whose value is not a
            // boxed double throws InvalidCastException.
            if (processor.Process(currentMco.Name))
            {
                if (currentMco.Value is List<Mco> primarymco)
                {

                    foreach (Mco mainMco in primarymco)
                    {
                        miSimplex = 0; miDuplex = 0; miTotal = 0;
                        // An entry whose value is not a collection of rows makes this foreach
                        // throw on null, which ends the whole response step with false.
                        foreach (var subMco in mainMco.Value as Collection<List<Mco>>)
                        {
                            foreach (Mco leafMco in subMco)
                            {
                                // The leaf names summed depend on the group, not the entry, so
                                // every entry of a group is read the same way.
                                switch (currentMco.Name)
                                {
                                    case "SheetCountsByMediaSize":
                                        if (leafMco.Name.Equals("SimplexSheets"))
                                            miSimplex += (double)leafMco.Value;
                                        if (leafMco.Name.Equals("DuplexSheets"))
                                            miDuplex += (double)leafMco.Value;
                                        break;
                                    case "SheetCountsByMediaType":
                                        if (leafMco.Name.Equals("TotalSheets"))
                                            miSimplex += (double)leafMco.Value;
                                        break;
                                    case "SheetCountsByMediaInput":
                                        if (leafMco.Name.Equals("TotalSheets"))
                                            miSimplex += (double)leafMco.Value;
                                        break;
                                    case "SheetCountsByMediaOutput":
                                        if (leafMco.Name.Equals("FaceUpSheets"))
                                            miSimplex += (double)leafMco.Value;
                                        if (leafMco.Name.Equals("FaceDownSheets"))
                                            miDuplex += (double)leafMco.Value;
                                        if (leafMco.Name.Equals("TotalSheets"))
                                            miTotal += (double)leafMco.Value;
                                        break;
                                }
                            }
                            // Only the "Sheets" entry publishes totals, and the running sums
                            // restart for each entry.
                            if (mainMco.Name.Equals("Sheets"))
                            {
                                switch (currentMco.Name)
                                {
                                    case "SheetCountsByMediaSize":
                                        // Size totals use the device's own child names, so an
                                        // existing SimplexSheets or DuplexSheets child is
                                        // overwritten rather than added again.
                                        ValidateMCOAssignValue("SimplexSheets", ref subMcos, miSimplex);
                                        ValidateMCOAssignValue("DuplexSheets", ref subMcos, miDuplex);
                                        break;
                                    case "SheetCountsByMediaType":
                                        ValidateMCOAssignValue("MediaTypeSheets", ref subMcos, miSimplex);
                                        break;
                                    case "SheetCountsByMediaInput":
                                        ValidateMCOAssignValue("MediaInputSheets", ref subMcos, miSimplex);
                                        break;
                                    case "SheetCountsByMediaOutput":
                                        ValidateMCOAssignValue("MediaOutputFaceUpSheets", ref subMcos, miSimplex);
                                        ValidateMCOAssignValue("MediaOutputFaceDownSheets", ref subMcos, miDuplex);
                                        ValidateMCOAssignValue("MediaOutputTotalSheets", ref subMcos, miTotal);
                                        break;
                                }
                            }


                        }

                    }
                }
            }
        }

        /// <summary>
        /// Writes counterValue to the first child named McoName, keeping whatever metadata it had.
        /// Otherwise it appends a new simple child and gives double metadata to every child lacking
        /// it, including children that arrived without any. A null subMcos throws, because
        /// FirstOrDefault rejects a null source. It returns the same list it was given.
        /// </summary>
        private List<Mco> ValidateMCOAssignValue(string McoName, ref List<Mco> subMcos, double counterValue)
        {
            if (subMcos.FirstOrDefault(r => r.Name.Equals(McoName)) != null)
            {
                subMcos.FirstOrDefault(r => r.Name.Equals(McoName)).Value = counterValue;
            }
            else
            {
                // Add new object for SubMCO
                subMcos.Add(new Mco(McoName, counterValue, type: McoType.Simple));

                foreach(Mco mco in subMcos)
                {
                    if(mco.Metadata == null)
                    {
                        mco.Metadata = ReturnMetadata.GetMetaDataForDouble(mco);
                    }
                }
            }
            return subMcos;
        }
    }

    /// <summary>
    /// Sums TotalSheets across the by-type rows of the Sheets entry into MediaTypeSheets, then
    /// removes the helper group from the response.
    /// </summary>
    public class TscMcoResponseProcessorForDI : McoResponseProcessor
    {
        public TscMcoResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                // ProcessSheetCountsByMediaType only ever returns true, so false here means an
                // exception was caught.
                return ProcessSheetCountsByMediaType(mcoName);
            }
            catch (Exception ex)
            {
                EapNetworkLib.EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName +
                        ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber +
                    ", processor=" + GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        private bool ProcessSheetCountsByMediaType(string mcoName)
        {
            double countSum = 0; //counting sum of the TotalSheets MCO response

            // The null-conditional lookups turn a missing requested item into a null collection
            // instead of throwing here, but SingleOrDefault still throws if two items share
            // mcoName.
            var collection = mcoResponse?.McoResponses?.Keys.SingleOrDefault(a => a.Name.Equals(mcoName))?.Value as List<Mco>;
            var item0mco = mcoResponse?.McoResponses?.Keys?.FirstOrDefault(mco => mco.Name == "SheetCountsByMediaType");
            var primarymco = item0mco?.Value as List<Mco>;

            // With no helper group, or one whose value is not a list, nothing is written, and the
            // step still reports success after asking the response to remove the helper.
            if (primarymco == null)
            {
                mcoResponse.RemoveMcoResponse(item0mco);
                return true;
            }

            foreach (var subMco in primarymco)
            {
                // Unlike in TscMcoResponseProcessor, countSum is written once after all of the
                // entry's rows, so it holds the entry's full total: rows of 10 and 5 TotalSheets
                // give MediaTypeSheets 15.
                countSum = 0;
                // A null entry, or one whose value is not a row collection, throws here, so the
                // helper group stays in the response and Process returns false.
                foreach (var mainMco in subMco?.Value as Collection<List<Mco>>)
                {
                    foreach (var leafMco in mainMco)
                    {
                        if (leafMco.Name.Equals("TotalSheets"))
                        {
                            countSum += Convert.ToDouble(leafMco.Value, CultureInfo.InvariantCulture);
                        }
                    }
                }

                if (subMco.Name.Equals("Sheets"))
                {
                    // Entries other than Sheets are summed but discarded, and a null collection
                    // makes this write throw.
                    ValidateMCOAssignValue("MediaTypeSheets", ref collection, countSum);
                }
            }
            mcoResponse.RemoveMcoResponse(item0mco);
            return true;
        }

        /// <summary>
        /// Same contract as TscMcoResponseProcessor's version, except that updating an existing
        /// child also fills missing double metadata across the list; subMcos must not be null.
        /// </summary>
        private List<Mco> ValidateMCOAssignValue(string McoName, ref List<Mco> subMcos, double counterValue)
        {
            if (subMcos.FirstOrDefault(r => r.Name.Equals(McoName)) != null)
            {
                subMcos.FirstOrDefault(r => r.Name.Equals(McoName)).Value = counterValue;

                foreach (Mco mco in subMcos)
                {
                    if(mco.Metadata == null)
                    {
                        mco.Metadata = ReturnMetadata.GetMetaDataForDouble(mco);
                    }
                }
            }
            else
            {
                subMcos.Add(new Mco(McoName, counterValue, type: McoType.Simple));
                foreach (Mco mco in subMcos)
                {
                    if (mco.Metadata == null)
                    {
                        mco.Metadata = ReturnMetadata.GetMetaDataForDouble(mco);
                    }
                }
            }
            return subMcos;
        }
    }
}
