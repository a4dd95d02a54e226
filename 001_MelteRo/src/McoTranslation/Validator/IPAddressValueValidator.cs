/*
 * Accepts an MCO whose value is dotted IPv4 text with four parts. EAP-identified MCOs whose
 * "ValueContentsType" capability is not "Value" pass without any inspection. The value's string
 * form must split on dots into exactly four non-empty parts and must also parse with
 * IPAddress.TryParse. Exceptions are logged at debug level and leave the result failed. A failed
 * result gets an "Invalid Input for the value" detail and an info log entry.
 */
namespace McoTranslation.Validator
{
    using EapNetworkLib;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using System;
    using System.Net;

    /// <summary>
    /// Validator implementation for Ip address type of mco
    /// </summary>
    internal class IPAddressValueValidator : IValidator
    {
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public IPAddressValueValidator()
        {}

        public McoResponseResult Validate(Mco mco)
        {
            var mcoResponse = new McoResponseResult
            {
                ResultCode = McoResultCode.Failed,
                ResultReason = McoResultReason.InvalidInput
            };
            try
            {
                // EAP entries whose contents are not a plain value are not checked here and
                // succeed directly.
                if(mco.Metadata.Identifier.Type == IdentifierType.EapId && mco.Metadata.Capabilities["ValueContentsType"].ToString() != "Value")
                {
                    mcoResponse.ResultCode = McoResultCode.Success;
                    mcoResponse.ResultReason = McoResultReason.None;
                }
                else if (mco != null && mco.Value != null)
                {
                    // We don't have a proper representation of IP addresses in MCO XML files yet.
                    // Until we do, we will assume the value is a string and try to parse with the following syntax:
                    // www.xxx.yyy.zzz
                    var value = mco.Value.ToString();
                    var strings = value.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (strings.Length == 4)
                    {
                        if (System.Net.IPAddress.TryParse(value, out IPAddress ip))
                        {
                            mcoResponse.ResultCode = McoResultCode.Success;
                            mcoResponse.ResultReason = McoResultReason.None;
                        }
                    }
                }
            }
            catch
            {
                Log.Debug("Exception in IPAddressValueValidator");                
            }
            // Covers a null value, a wrong part count, a failed parse and exceptions alike.
            if (mcoResponse.ResultCode == McoResultCode.Failed)
            {
                mcoResponse.ResultDetails.Add("Invalid Input for the value", $"{mco?.Value?.ToString()}");
                Log.InfoFormat($"Validation of mco failed in IPAddressValueValidator, Invalid Input" + $"{mco?.Value?.ToString()}");            
            }
            return mcoResponse;
        }
    }
}
