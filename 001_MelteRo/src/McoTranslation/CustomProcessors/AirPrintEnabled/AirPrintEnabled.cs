/*
 * Handles the AirPrint fax-enabled setting, and only for Set operations; other operation types
 * return true from both processors without doing anything. The request processor asks
 * GetCdmUrlRequestProcessor.GetCdmUrl for the fax send-configuration service path. If that call
 * throws and the exception text mentions EapItemNotSupportedException, it writes a
 * NotSupported=True parameter on the MCO and returns false. The response processor looks for that
 * same parameter name and value, and rewrites the MCO's result as McoNotSupported.
 */
using System;
using System.Linq;
using EapNetworkLib;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.CustomProcessors.GetCdmUrl;

namespace McoTranslation.CustomProcessors.AirPrintEnabled
{
    public class AirPrintRequestProcessor : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        internal const string serviceUrlPathAirPrintFaxEnabled = "fax.sendConfiguration";
        
        public AirPrintRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        { }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                // The MCO is looked up before the call so the catch block can tag it.
                Mco targetMco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals(mcoName));
                try
                {
                    // Only a thrown exception matters here, since the return value is not used. A
                    // normal return falls through to true.
                    GetCdmUrlRequestProcessor.GetCdmUrl(mcoRequest, serviceUrlPathAirPrintFaxEnabled);
                }
                catch (Exception e)
                {
                    // The exception's type name goes into the text, so the check below matches by
                    // class name as well as by message. For example, an
                    // EapItemNotSupportedException with message "x" gives "exception
                    // type=EapItemNotSupportedException, message=x".
                    string description = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                    description = e.InnerException != null
                        ? description + " InnerException= " + e.InnerException.Message
                        : description;

                    Log.Error("The details of the error occured for AirPrintRequestProcessor: " + description);

                    if (description.Contains("EapItemNotSupportedException"))
                        targetMco.AddParameter("NotSupported", "True");

                    return false;

                }
            }
            return true;
        }
    }


    public class AirPrintResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        
        public AirPrintResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
        : base(mcoResponse, operationType)
        {   
        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                // The response entry holds the result to rewrite, and its key holds the parameters
                // to inspect.
                var response = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
                var target = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name.Equals(mcoName));
                var keyValuePairs = target.ParametersDictionary.ToList();
                keyValuePairs.ForEach(param =>
                {
                    // Both the key and the value must match exactly as strings, so a value of
                    // "true" does not count.
                    if (param.Key.Equals("NotSupported") && param.Value.Equals("True"))
                    {
                        // The reason is cleared so that only the not-supported code describes the
                        // outcome.
                        response.Value.ResultCode = McoResultCode.McoNotSupported;
                        response.Value.ResultReason = McoResultReason.None;
                        Log.Info("AirPrintFaxEnabled is not Supported on device");
                    }
                });
            }
            return true;
        }
        
    }

}
