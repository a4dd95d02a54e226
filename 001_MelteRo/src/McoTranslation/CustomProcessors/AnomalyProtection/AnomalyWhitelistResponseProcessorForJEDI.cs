/*
 * On a Get response, cleans the list value of the MCO named by mcoName: empty entries are dropped
 * and duplicates removed, keeping the order of first occurrence. Set and other operations are left
 * untouched. An exception, for example when no entry has that name or the value is not a
 * List<object> (the cast gives null), is logged and the method returns false.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McoTranslation.CustomProcessors.AnomalyProtection
{
    internal class AnomalyWhitelistResponseProcessorForJEDI : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public AnomalyWhitelistResponseProcessorForJEDI(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                if (operationType == RequestOperationType.Get)
                {
                    var mcoResponses = mcoResponse.McoResponses;
                    if (mcoResponses != null)
                    {
                        // The entry is matched by exact name against the response keys, and its
                        // Value is replaced on that key.
                        var mco = mcoResponses.Keys.FirstOrDefault(subMco => subMco.Name.Equals(mcoName));
                        var virtualValue = mco.Value;
                        if (virtualValue != null)
                        {
                            var virtualList = virtualValue as List<object>;
                            // Example: ["a", "", "a", "b"] becomes ["a", "b"]. Emptiness is judged
                            // on each entry's ToString text, while Distinct compares the entries
                            // themselves.
                            mco.Value = virtualList.Where(val => !string.IsNullOrEmpty(val.ToString())).Distinct().ToList();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Occured in AnomalyWhitelistResponseProcessorForJEDI: " + "exceptionType= " + ex.GetType().Name + ", " + "exceptionMessage= " + ex.Message);
                return false;
            }
            return true;
        }
    }
}
