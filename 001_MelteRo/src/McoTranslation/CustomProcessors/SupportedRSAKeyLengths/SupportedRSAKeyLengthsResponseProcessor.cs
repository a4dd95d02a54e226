/*
 * On a Get, replaces the SupportedRSAKeyLengths value with a list of key sizes derived from the
 * MCID helper response that the request processor added. Every device gets 1024 and 2048, and 3072
 * and 4096 are added when the MCID names EN with a version of 4.0 or later. The MCID response is
 * then removed so only the requested Mco is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.SupportedRSAKeyLengths
{
    internal class SupportedRSAKeyLengthsResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public SupportedRSAKeyLengthsResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (operationType.Equals(RequestOperationType.Get))
            {
                List<Int32> sublist = new List<int>() { 1024, 2048 };

                Mco mcoMCID = mcoResponse.McoResponses.Keys.FirstOrDefault(a => a.Name.Equals("MCID"));
                Mco mco = mcoResponse.McoResponses.Keys.FirstOrDefault(a => a.Name.Equals("SupportedRSAKeyLengths"));

                if (mcoMCID == null || mco == null)
                {
                    Log.Error("Could not find the Mcos");
                    return false;
                }

                // The MCID is split on both '|' and ':'; for example, "A|EN:4.2" gives A, EN and
                // 4.2, and the last token is taken as the version.
                string[] irCards = mcoMCID.Value.ToString().Split('|', ':');
                Version irVerOne = new Version("4.0");
                Version irVerTwo;

                try
                {
                    // An unparsable last token leaves irVerTwo null, which does not compare as at
                    // least 4.0, so the device gets only the base list.
                    Version.TryParse(irCards.Last(), out irVerTwo);
                }
                catch (Exception)
                {
                    return false;
                }

                // EN must be a whole token: with "A|EN:4.2" the list becomes 1024, 2048, 3072,
                // 4096, and with "A|EN:3.9" it stays 1024, 2048.
                if (irCards.Contains("EN") && irVerTwo >= irVerOne)
                {
                    sublist.Add(3072);
                    sublist.Add(4096);
                    Log.Debug("Version is greater than or equal to 4.0");
                }
                else
                {
                    Log.Debug("Version is less than 4.0");
                }

                mcoResponse.RemoveMcoResponse(mcoMCID);
                mco.Value = sublist;
                McoResponse.UpdateMcoResponse(mco, new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });
            }

            return true;
        }
    }
}
