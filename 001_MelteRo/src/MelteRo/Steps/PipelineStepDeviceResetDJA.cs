/*
 * Triggers a device reset with a raw REST set and then waits for the device to answer pings again.
 * Execute reads the "url" and "PipelineInputValue" pipeline parameters. Only an input value of 4
 * sends an empty body to that URL; any other value marks the pipeline Failed with
 * ValueNotSupported and returns false. Exceptions are logged, added to the result details and
 * rethrown. On success the step passes the pipeline's last result on unchanged.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;
using System;
using System.Net.NetworkInformation;
using System.Threading;

namespace MelteRo.Steps
{
    internal class PipelineStepDeviceResetDJA : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;
        internal INetworkManagerXmlRest XmlRest
        {
            // An implementation assigned through the setter takes precedence; otherwise
            // NetworkManager.Instance handles the set request.
            private get { return xmlRest ?? NetworkManager.Instance; }
            set { xmlRest = value; }
        }
        protected override bool Execute(out Object stepResult)
        {
            try
            {
                Object url;
                Object pipelineInputValue = null;
                string relativeurl;
                int timecount = 0;
                int querytimer = 10000;
                Ping pingSender = new Ping();
                Pipeline.Parameters.TryGetValue("url", out url);
                relativeurl = url.ToString();
                Pipeline.Parameters?.TryGetValue("PipelineInputValue",out pipelineInputValue);
                var inputValue = 0;
                int.TryParse(pipelineInputValue.ToString(), out inputValue);
                if (inputValue == 4)
                {
                    var response = XmlRest.SetRawData(Pipeline, relativeurl, "").Content;
                    PingReply reply;
                    do
                    {
                        timecount++;
                        System.Threading.Thread.Sleep(querytimer);
                        reply = pingSender.Send(Pipeline.Access.Address);
                        // The loop stops after 24 pings even if none succeeds. Each ping follows a
                        // 10000 ms sleep, so with no reply the wait is at least 24 × 10 s = 240 s
                        // plus the time spent in each ping.
                        if (timecount >= 24)
                        {
                            break;
                        }
                    } while (reply.Status != IPStatus.Success);
                }
                else
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.ValueNotSupported;
                    stepResult = Pipeline.LastResult;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error("The details of the runtime error occured for PipelineStepDeviceResetDJA: exception type=" + ex.GetType().Name + ", message=" + ex.Message);
                AddingExceptionToResultDetails(ex);
                throw ex;
            }
            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
