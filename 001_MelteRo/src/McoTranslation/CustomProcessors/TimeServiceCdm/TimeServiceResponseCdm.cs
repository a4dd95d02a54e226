/*
 * After a Set, fails the TimeServiceStatus response when its request item carries the
 * ServerPresent parameter added by TimeServiceCdmProcessor. The failure is recorded as Failed with
 * InvalidInput and a fixed explanation. Other operations are returned unchanged.
 */
using System;
using System.Linq;
using MelteRo;
using McoTranslation.Message;
using McoTranslation;
using McoCommonLib.MCObjectModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace McoTranslation.CustomProcessors.TimeServiceCdm
{
    class TimeServiceResponseCdm : McoResponseProcessor
    {
        public TimeServiceResponseCdm(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }
        public override bool  Process(string mcoName)
        {
            if(operationType==RequestOperationType.Set)
            { 
                var Response = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals("TimeServiceStatus"));
                // Parameters are read from the request item that keys the response entry, which is
                // where the request processor stored the flag.
                ReadOnlyDictionary<string, object> dictionary = Response.Key.ParametersDictionary;
                if (dictionary.Count > 0)
                {
                    dictionary.ToList().ForEach((param) =>
                    {
                        // Only the key is compared, so ServerPresent with any value, including
                        // False, triggers the failure.
                        if(param.Key.Equals("ServerPresent"))
                        {
                            Response.Value.ResultCode = McoResultCode.Failed;
                            Response.Value.ResultReason = McoResultReason.InvalidInput;
                            Response.Value.ResultDetails = new NameValueCollection { { "FailureDetails", "TimeServiceStatus can't be enable , if there is no server address present on device " } };
                        }
                    });
                }
            }
            return true;
        }
    }
}
