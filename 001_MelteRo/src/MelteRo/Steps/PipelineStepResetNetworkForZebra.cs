/*
 * Opens a raw TCP connection to the printer on port 9100 and asks the Zebra SDK to reset its
 * network settings. It then blocks for a fixed delay before passing the previous result on. Any
 * failure sets Failed with DeviceError and returns false. The connection is closed whenever it was
 * created.
 */
using System;
using MelteRo.Pipes;
using Zebra.Sdk.Comm;
using EapNetworkLib;
using Zebra.Sdk.Printer;
using System.Threading;

namespace MelteRo.Steps
{
    class PipelineStepResetNetworkForZebra : PipelineStep
    {
        #region Protected Methods

        protected override bool Execute(out object stepResult)
        {
            int ZebraPrinterPort = 9100;
            // 35000 ms is 35 seconds of Thread.Sleep, which holds the calling thread for the whole
            // wait.
            int delay = 35000;
            Connection zebraConnObj = null;
            try
            {
                zebraConnObj = new TcpConnection(Pipeline.Access.Address, ZebraPrinterPort);
                zebraConnObj.Open();
                Log.Info("Connection opened");
                StoreFileUtil storeFileUtil = new StoreFileUtil(zebraConnObj);
                Log.Info("Reseting Network after configuring credentials");
                storeFileUtil.ResetNetwork();
                Log.Info(string.Format("Delaying {0} millis", delay));
                Thread.Sleep(delay);
                stepResult = Pipeline.LastResult;
                return true;
            }
            catch (Exception e)
            {
                stepResult = string.Empty;
                string errorMesssage = string.Format("Error while performing device reset : " + e.Message);
                Log.Error(errorMesssage);
                AddResultDetails(errorMesssage);
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                return false;
            }
            finally
            {
                // If the TcpConnection constructor throws, the variable stays null and Close is
                // skipped; if Open throws, Close still runs on the created object.
                if(zebraConnObj != null)
                {
                    zebraConnObj.Close();
                    Log.Info("Connection Closed");
                }
            }
        }
        #endregion Protected Methods

    }
}
