/*
 * Pipeline steps that read and write device settings over HTTP. They fetch a web form field,
 * submit a form field value, trigger a web cache write-back, and upload a value as a multipart
 * file. Each step reads its settings from Pipeline.Parameters by name (url, field, port, submit,
 * disableSetVerify and others), builds request option flags, and calls NetworkManager. Results
 * come back through stepResult together with a true or false return. WebSettingNotFoundException
 * is turned into EapItemNotSupportedException, and other web errors become failure messages added
 * through AddResultDetails. GetHttp temporarily adds a portOverride entry to the shared
 * Parameters, and its finally block removes it again.
 */
using System;
using System.Collections.Generic;
using EapNetworkLib;

namespace MelteRo.Steps
{
    class PipelineStepGetHttp : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object url, formurl, returnSelectOptionsList, portParam;
            Pipeline.Parameters.TryGetValue("url", out url);
            Pipeline.Parameters.TryGetValue("field", out formurl);
            Pipeline.Parameters.TryGetValue("returnSelectOptionList", out returnSelectOptionsList);
            Pipeline.Parameters.TryGetValue("port", out portParam);
            int portOverride;
            // A port parameter that parses as an integer is stored under portOverride for this
            // call only; for example, "8080" adds portOverride 8080. A missing or non-numeric port
            // adds nothing.
            if (int.TryParse((string)portParam, out portOverride))  {
                Pipeline.Parameters.Add("portOverride", portOverride);
            }

            var uri = (string)url;
            var item = (string)formurl;

            var options = Pipes.HttpRequestOptions.OptionFlags.None;

            bool parsed = false;            
            // TryParse accepts "true" or "false" in any letter case. A missing or unparseable
            // value leaves parsed false, so the select-options flag is set only for values such as
            // "true" or "True".
            bool.TryParse((string)returnSelectOptionsList, out parsed);
            if (parsed)
            {
                options = options | Pipes.HttpRequestOptions.OptionFlags.ReturnSelectOptionsList;
            }
            try
            {
                var fv = NetworkManager.GetWebValue(Pipeline, uri, null, new Pipes.WebFormParams
                {
                    FieldName = item
                }, new Pipes.HttpRequestOptions()
                {
                    Flags = options
                });
                // ConditionCode false on success tells a real value apart from the empty string
                // that the ignore paths below return with ConditionCode true.
                Pipeline.ConditionCode = false;
                stepResult = fv;

                Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber + " GetHttp raw: " + uri + " (" + item + ") = " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(fv));
                return true;
            }
            catch (WebSettingNotFoundException e)
            {
                // A 404 is tolerated only under IgnoreExceptions. Otherwise it becomes
                // EapItemNotSupportedException, which propagates out of the step instead of
                // returning false.
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  PipelineStep #{0} GetHttp raw ignored exception due to Operand=IgnoreExceptions.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }
                throw new EapItemNotSupportedException(" GetHttp encountered 404 Not Found", e);
            }
            catch (WebSettingException e)
            {
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  PipelineStep #{0} GetHttp raw ignored exception due to Operand=IgnoreExceptions.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }
                // Any other web failure fails the step with a message and clears ConditionCode.
                string rs = string.Format("HTTP GetWebValue failed: {0}", e.InnerException != null ? e.InnerException.Message : e.Message);
                stepResult = rs;
                Pipeline.ConditionCode = false;
                Log.Warn(rs);
                AddResultDetails(rs);

                return false;
            }
            finally
            {
                // Remove optional params to be defensive about pipelines with multiple steps with setting
                Pipeline.Parameters.Remove("portOverride");
            }
        }
    }

    class PipelineStepSetHttp : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string message;
            if (!ValidateInput(typeof(string), out message))
            {
                stepResult = message;
                return false;
            }

            object url, formfieldname, submitButtonName, disableSetVerify;
            Pipeline.Parameters.TryGetValue("url", out url);
            Pipeline.Parameters.TryGetValue("field", out formfieldname);
            Pipeline.Parameters.TryGetValue("submit", out submitButtonName);
            Pipeline.Parameters.TryGetValue("disableSetVerify", out disableSetVerify);

            var uri = (string)url;
            var item = (string)formfieldname;
            var value = (string)Pipeline.LastResult;

            var options = Pipes.HttpRequestOptions.OptionFlags.None;
            // Without a disableSetVerify parameter, no verify flag is set. "false" adds
            // VerifySetGet and "true" leaves it off, while any other text makes bool.Parse throw
            // FormatException before the request is made.
            if(disableSetVerify != null)
            {
                options = bool.Parse((string)disableSetVerify)
                    ? options
                    : options | Pipes.HttpRequestOptions.OptionFlags.VerifySetGet;
            }

            // IgnoreExceptions is passed down as a request flag here, not checked in the catch
            // blocks as GetHttp does.
            options = IgnoreExceptions
               ? options | Pipes.HttpRequestOptions.OptionFlags.IgnoreExceptions
               : options;
            try
            {
                // The as-cast yields null when no submit parameter was given.
                var submitName = submitButtonName as string;

                NetworkManager.SetWebValue(Pipeline, uri, new Pipes.WebFormParams()
                {
                    FieldName = item,
                    SubmitButtonName = submitName
                },
                new Pipes.HttpRequestOptions
                {
                    Flags = options
                }, value);

                stepResult = value;

                Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber + " SetHttp raw: " + uri + " (" + item + ") = " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(value));
                return true;
            }
            catch (WebSettingIllegalOptionValueException)
            {
                //Web Settings do verification for internal values if the packets do not say so.
                //This is to catch Settings with devices that don't honor this requirement (DSI)
                string message2 = "ValueNotSupported - the requested option value is not supported for this item on the device. (WebSettingIllegalOptionValueException)";
                stepResult = message2;
                // Only ResultReason is set on the response; the step returns false with the
                // explanatory message.
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.ValueNotSupported;
                Log.Debug(message2);
                AddResultDetails(message2);
                return false;
            }
            catch (WebSettingNotFoundException e)
            {
                // This handler has no IgnoreExceptions check, so a 404 reaching it is always
                // escalated.
                throw new EapItemNotSupportedException(" SetHttp encountered 404 Not Found", e);
            }
            catch (WebSettingException e)
            {
                string rs = string.Format("HTTP SetSettingValue failed: {0}", e.InnerException != null ? e.InnerException.Message : e.Message);
                stepResult = rs;
                Log.Error(rs);
                AddResultDetails(rs);

                return false;
            }
        }
    }

    class PipelineStepWriteBackHttp : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            try
            {
                Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber + " WriteBackHttp address: " + Pipeline.Access.Address);
                var deviceAddress = new DeviceAddress
                {
                    HostAddress = Pipeline.Access.Address
                };
                // The write-back is keyed on the pipeline's access host address only.
                NetworkManager.WebWriteBackCache(deviceAddress);
            }
            catch (WebSettingException e)
            {
                string rs = string.Format("WriteBackHttp failed: {0}", e.InnerException != null ? e.InnerException.Message : e.Message);
                stepResult = rs;
                Log.Error(rs);
                AddResultDetails(rs);
                return false;
            }
            catch (EapSettingVerifyException)
            {
                // A verify failure during write-back is recorded as Failed with SetVerifyFailed on
                // the response, then rethrown to the caller.
                Log.DebugFormat("  PipelineStep #{0} marking pipeline for retry due to SetVerify exception during WriteBack.", Pipeline.ExecuteNextOrderNumber);
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                throw;
            }

            stepResult = Pipeline.LastResult;
            return true;
        }
    }
    /// <summary>
    /// Uploads the string in Pipeline.LastResult as a multipart file to the url parameter, then
    /// calls the web write-back.
    /// </summary>
    class PipelineStepSetWebMultiPart : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string message;
            if (!ValidateInput(typeof(string), out message))
            {
                stepResult = message;
                return false;
            }

            object url, port, scheme, disableSetVerify;

            Pipeline.Parameters.TryGetValue("url", out url);
            Pipeline.Parameters.TryGetValue("port", out port);
            Pipeline.Parameters.TryGetValue("scheme", out scheme);
            Pipeline.Parameters.TryGetValue("disableSetVerify", out disableSetVerify);

            if (scheme == null)
            {
                //Rest PUT in snmp only uses https), hence defaulting to  https.
                scheme = Uri.UriSchemeHttps;
            }

            var uri = (string)url;
            var preferredScheme = (string)scheme;
            var value = (string)Pipeline.LastResult;

    
            if (disableSetVerify != null)
            {
                bool.Parse((string)disableSetVerify);
            }
        
            int portnr;
            // The port falls back to 443 when the parameter is missing or not an integer.
            if (!int.TryParse((string)port, out portnr))
            {
                portnr = 443;
            }
                
            try
            {
                // The value becomes the body of a multipart/form-data upload named import.txt; the
                // part is then renamed "csv" and typed text/plain.
                WebSettingMultiPartFileUpload multiPart = new WebSettingMultiPartFileUpload( uri, value, "multipart/form-data", "import.txt");
                multiPart.DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials;
                // AlwaysSet and IgnoreSetExceptions are set to true on every upload, regardless of
                // the pipeline's IgnoreExceptions or disableSetVerify parameters.
                multiPart.AlwaysSet = true;
                multiPart.IgnoreSetExceptions = true; // not used for CM 11.5
                multiPart.Name = "csv";
                multiPart.ContentType = "text/plain";

                // Send the Set

                NetworkManager.SetWebValue(Pipeline, multiPart);
                // The write-back runs right after the set inside the same try, so its failures are
                // reported by the same handlers as the upload.
                NetworkManager.WebWriteBackCache(Pipeline);

                // For now assume Set succeeded if no exception is thrown
                stepResult = value;

                Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber + " SetHttp raw: " + uri  + "value:" + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(value));
                return true;
            }
            catch (WebSettingException e)
            {
                string rs = string.Format("HTTP SetSettingValue failed {0}", e.InnerException != null ? e.InnerException.Message : e.Message);
                stepResult = rs;
                Log.Error(rs);
                AddResultDetails(rs);

                return false;
            }
            catch (EapNetworkException e)
            {
                string rs = string.Format("Network exception: {0}", e.InnerException != null ? e.InnerException.Message : e.Message);
                // The status is read from the text after "status code:" in the outer exception's
                // message. For example, "... status code: Conflict" splits into two parts, and the
                // second trims to "Conflict". That text becomes the result, with reason
                // InvalidInput. Any other status keeps the generic network message.
                string[] statusParts = e.Message.Split(new string[] { "status code:"}, StringSplitOptions.None);
                if (statusParts.Length > 1 && statusParts[1] != null)
                {
                    switch (statusParts[1].Trim())
                    {
                        case "Conflict":
                        case "UnsupportedMediaType":
                            rs = statusParts[1].Trim();
                            Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                            break;
                        default:
                            break;
                    }
                }
                // The step fails with either the extracted status name or the generic network
                // message.
                stepResult = rs;
                Log.Error(rs);
                AddResultDetails(rs);

                return false;
            }
        
        
        }


    }    
}
