/*
 * Filters a Get response so that a named parent MCO keeps only the child entries whose ImageID
 * value contains "OXPd", and strips that ImageID from each entry it keeps. Process finds the
 * parent among the response keys and builds a new collection of the kept entries. It then writes
 * that collection back as the parent's value with a success result through UpdateMcoResponse. Any
 * exception is logged with its type and message, and Process returns false.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using McoTranslation.Message;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.CustomProcessors.DefaultHomeScreenApplication
{
    public class DefaultHomeScreenApplicationResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public DefaultHomeScreenApplicationResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        { }

        public override bool Process(string mcoName)
        {
            try
            {
                if (operationType == RequestOperationType.Get)
                {
                    var mcoResponses = mcoResponse.McoResponses;
                    if (mcoResponses != null)
                    {
                        var oxpdMcos = new Collection<Mco>();
                        // The parent is matched by exact name among the response keys. Filtering
                        // happens only when its value is a Collection<Mco> of entries, each of
                        // which is itself a Collection<Mco>.
                        var parentMco = mcoResponses.Keys.FirstOrDefault(subMco => subMco.Name.Equals(mcoName));
                        var subMcos = parentMco.Value != null ? parentMco.Value as Collection<Mco> : null;

                        if (subMcos != null)
                        {
                            foreach (var mco in subMcos)
                            {
                                var collection = mco.Value as Collection<Mco>;
                                var childMco = collection.FirstOrDefault(a => a.Name.Equals("ImageID"));
                                // Example: for entries whose ImageID values are "OXPd-1", "Local"
                                // and missing, only the first entry is kept, and its ImageID child
                                // is removed before it joins the filtered list.
                                if (childMco != null && childMco.Value.ToString().Contains("OXPd"))
                                {
                                    collection.Remove(childMco);
                                    oxpdMcos.Add(mco);
                                }
                            }
                        }
                        // This also runs when subMcos is null, so the parent then gets an empty
                        // collection and still reports Success.
                        parentMco.Value = oxpdMcos;
                        mcoResponse.UpdateMcoResponse(parentMco, new McoResponseResult
                        {
                            ResultCode = McoResultCode.Success,
                            ResultReason = McoResultReason.None
                        });
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error("Error Occured in DefaultHomeScreenApplicationResponseProcessor: exceptionType= " + exception.GetType().Name +", exceptionMessage= "+exception.Message);
                return false;
            }
            return true;
        }
    }
}
