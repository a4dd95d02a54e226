/*
 * Pauses the pipeline for the number of milliseconds in the SleepDelayForSnmpV3 app setting of the
 * assembly's own config file, then passes the previous result through. A missing setting or a
 * non-integer value is logged and the pause is skipped, and the step always succeeds.
 */
using System;
using System.Configuration;
using System.Threading;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    internal class PipelineStepAddSleepForV3 : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            try
            {
                var parsedConfig = ConfigurationManager.OpenExeConfiguration(this.GetType().Assembly.Location);
                var sleepConfigValue = parsedConfig.AppSettings.Settings["SleepDelayForSnmpV3"].Value;
                Thread.Sleep(int.Parse(sleepConfigValue));
            }
            catch(Exception ex)
            {
                Log.Error("src=DeviceIdCache, method=AddCache, message=Exception encountered processing MelteRo.dll.config, ExceptionMessage=" + ex.Message);
            }

            stepResult = this.Pipeline.LastResult;
            return true;
        }
    }
}
