/*
 * Turns an exception caught during a pipeline request into a result code, reason and optional
 * detail on the pipeline's ConfigItemResponse, and writes a warning or error to the pipeline log
 * for most cases. Handle tests the exception's type in a fixed order and acts on the first match.
 * It writes into the response object the pipeline owns, so the caller reads the outcome from
 * pipeline.ConfigItemResponse after the call returns. Some cases are not turned into a response
 * and leave by throwing: unknown exception types, SNMP name-resolution socket errors, and OAuth
 * failures when the access manages its own token.
 */
using System;
using System.Net.Sockets;
using EapNetworkLib;
using McoTranslation.Message;
using Newtonsoft.Json;

namespace MelteRo.Pipes
{
    /// <summary>
    /// A common exception handler for the Pipeline class
    /// </summary>
    class DefaultPipelineExceptionHandler : IPipelineExceptionHandler
    {
        /// <summary>
        /// Handle an exception that may have been caught while doing a request on a pipeline.
        /// It's up to the caller to decide if the exception should be just logged or converted to a ConfigItemResponse.
        /// </summary>
        /// <param name="e">The caught exception to act on.</param>
        /// <param name="pipeline">The pipeline on which the excpetion happened while running on.</param>

        public void Handle(Exception e, IPipeline pipeline)
        {

            // Only the first matching branch runs, so when one of these exception types derives
            // from another, the more specific one has to stay above it.
            if (e is EapResourceNotFoundException)
            {
                // A missing resource is reported the same way as an unsupported item, with no
                // reason attached.
                pipeline.ConfigItemResponse.Result = McoResultCode.McoNotSupported;
                pipeline.ConfigItemResponse.ResultReason = McoResultReason.None;
                EapLog.PipelineLog.Warn($"Pipeline.Execute() returned Resource Not Found for address {pipeline.Access.Address}, CI={pipeline.ConfigItemRequest.ConfigItemId}.");
            }
            else if (e is EapItemNotSupportedException)
            {
                pipeline.ConfigItemResponse.Result = McoResultCode.McoNotSupported;
                pipeline.ConfigItemResponse.ResultReason = McoResultReason.None;
                EapLog.PipelineLog.Warn($"Pipeline.Execute() returned Item Not Supported for address {pipeline.Access.Address}, CI={pipeline.ConfigItemRequest.ConfigItemId}.");
            }
            else if (e is EapItemBadRequestException)
            {
                pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                EapLog.PipelineLog.Error($"Pipeline.Execute() returned Item Bad Request for CI={pipeline.ConfigItemResponse.ConfigItemId}. Either error in transform or device in bad state");
            }
            else if (e is EapOAuthAccessException)
            {
                pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                pipeline.ConfigItemResponse.ResultReason = McoResultReason.OAuth;
                pipeline.ConfigItemResponse.ResultDetails.Add("OAuth", "OAuth token is invalid.");
                EapLog.PipelineLog.Error($"Pipeline.Execute(): HTTP OAuth authenticationFailed, address={pipeline.Access.Address}");
                // When the access does not manage its own token, the filled-in failure response is
                // the outcome and nothing is thrown.
                if (pipeline.Access.ManageOAuth == true)
                {
                    // This could well be the reason the error happened in the first place and we need a new one.  Null it out
                    // so that the next run around will try and generate a new token.
                    EapLog.PipelineLog.Info($"OAuth token has expired");
                    pipeline.Access.Credentials.OAuthToken = null;
                    // The response is already marked OAuth-failed before the rethrow, so a caller
                    // that catches the exception still finds that result.
                    throw e;
                }
            }
            else if (e is EapInvalidSnmpV3CredentialsException)
            {
                pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                pipeline.ConfigItemResponse.ResultReason = McoResultReason.SnmpV3VerificationFailed;
                EapLog.PipelineLog.Error($"Pipeline.Execute() returned an SNMPv3 credential error for address {pipeline.Access.Address}, CI={pipeline.ConfigItemRequest.ConfigItemId}.");
            }
            else if (e is EapSettingVerifyException)
            {
                pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                pipeline.ConfigItemResponse.ResultReason = McoResultReason.SetVerifyFailed;
                EapLog.PipelineLog.Error($"Pipeline.Execute() returned Set Verify error for address {pipeline.Access.Address}, CI={pipeline.ConfigItemRequest.ConfigItemId}, message=" + e.Message);
            }
            else if (e is SnmpSocketException)
            {
                // An SnmpSocketException with no SocketException inside sets nothing and logs
                // nothing, and Handle returns normally.
                if (e.InnerException is SocketException socketException)
                {
                    EapLog.PipelineLog.Error($"src=Pipeline method=Execute address={pipeline.Access.Address} socketException message={socketException.Message} socketErrorCode={socketException.SocketErrorCode}");
                    // NoData and HostNotFound mean the address did not resolve, so the bare
                    // SocketException goes back to the caller instead of a per-item result.
                    if (socketException.SocketErrorCode == SocketError.NoData || socketException.SocketErrorCode == SocketError.HostNotFound)
                    {
                        throw e.InnerException;
                    }
                    else
                    {
                        pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                        pipeline.ConfigItemResponse.ResultReason = McoResultReason.NetworkError;
                        // ErrorCode is the numeric native socket code, unlike the SocketErrorCode
                        // logged above, which prints as the enum name.
                        pipeline.ConfigItemResponse.ResultDetails.Add("SnmpSocketException", string.Format("error={0}, message={1}", socketException.ErrorCode, socketException.Message));
                    }
                }
            }
            else if (e is EapSnmpV3FipsComplianceException)
            {
                // This case sets result and reason only, with no log line and no detail entry.
                pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                pipeline.ConfigItemResponse.ResultReason = McoResultReason.SnmpV3NonFipsAlgorithm;
            }
            else if (e is EapSnmpOverWppNotSupportedException)
            {
                const string exceptionMessage = "Item requires SNMP but the WPP-connected device does not support SNMP-over-WPP";
                const string exceptionType = "EapSnmpOverWppNotSupportedException";

                // The detail key and text are fixed constants, not taken from the exception's own
                // message.
                pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                pipeline.ConfigItemResponse.ResultReason = McoResultReason.ItemNotSupportedByCurrentDeviceConfiguration;
                pipeline.ConfigItemResponse.ResultDetails.Add(exceptionType, exceptionMessage);
                EapLog.PipelineLog.Error($"Pipeline.Execute() failed, address={pipeline.Access.Address}, CI={pipeline.ConfigItemResponse.ConfigItemId}, exception={exceptionType}, message={exceptionMessage}");
            }
            else if (e is EapNetworkException)
            {
                // This catches any EapNetworkException not matched by an earlier branch and
                // records its message under the NetworkException key.
                pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                pipeline.ConfigItemResponse.ResultReason = McoResultReason.NetworkError;
                pipeline.ConfigItemResponse.ResultDetails.Add("NetworkException", e.Message);
                EapLog.PipelineLog.Error($"Pipeline.Execute() caught a general network exception for address={pipeline.Access.Address}, CI={pipeline.ConfigItemResponse.ConfigItemId}, exceptionType= {e.GetType().Name}, message={e.Message}");
            }
            else if (e is JsonException)
            {
                // Newtonsoft's JsonException and its subclasses, such as reader or serialization
                // errors, map to InvalidJsonFormat with the parser message as the detail.
                pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidJsonFormat;
                pipeline.ConfigItemResponse.ResultDetails.Add("JsonException", e.Message);
                EapLog.PipelineLog.Error($"Pipeline.Execute() caught a general network exception for address={pipeline.Access.Address}, CI={pipeline.ConfigItemResponse.ConfigItemId}, exceptionType= {e.GetType().Name}, message={e.Message}");
            }
            else
            {
                // Any other exception type is rethrown unchanged, and the response is left as it
                // was.
                throw e;
            }
        }
    }
}
