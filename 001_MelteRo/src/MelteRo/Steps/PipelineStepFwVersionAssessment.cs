using MelteRo.Binding;

namespace MelteRo.Steps
{
    //This class determines whether or not the input string is in our allowed/safe firmware whitelist.
    internal class PipelineStepFwVersionAssessment : PipelineStep
    {
        private const string FwVersionCurrent = "FwVersionCurrent";
        private const string FwVersionUnknown = "FwVersionUnknown";
        private const string FwVersionOutOfDate = "FwVersionOutOfDate";

        /// <summary>
        /// Classifies firmware as current, unknown or out of date for the "Device" or "Network"
        /// model named by the Operand.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            string operand = Operand;
            string modelId;
            OzDevice identifiedOzDevice;
            string NetworkFqmPath;

            switch (operand)
            {
                case "Device":
                    modelId = Pipeline.DeviceResponse.ModelId.DeviceModel;
                    // A model unknown to the device manager leaves identifiedOzDevice null and
                    // ends the step with an error.
                    DeviceManager.Instance.GetDeviceReference(modelId, out identifiedOzDevice);

                    if (identifiedOzDevice == null)
                    {

                        string message = string.Format("Unable to retrieve the device instance");
                        stepResult = "UNABLE_TO_RETRIEVE_DEVICE_INSTANCE";
                        Log.Error(message);
                        AddResultDetails(message);
                        return false;
                    }

                    //This first is the device's firmware version's existence in the whitelist, if a version exists then
                    //the device is deemed as is.  if the version does not exist then that means the device firmware is 
                    //old and unknown to the device manager, this will instruct the device manager to be on the lookout
                    //for updates to the Fw.
                    if (identifiedOzDevice.FwVersionsWhitelist.Count > 0 && Pipeline.DeviceResponse.ModelId.DeviceFirmwareVersion ==
                        identifiedOzDevice.FwVersionsWhitelist[0])
                    {
                        stepResult = FwVersionCurrent;
                    }
                    else
                    {
                        // "Unknown" applies only when the response reason is UnknownDeviceFw; any
                        // other mismatch is out of date.
                        if (Pipeline.DeviceResponse.ModelId.SupportReason == DeviceResultReason.UnknownDeviceFw)
                        {
                            stepResult = FwVersionUnknown;
                        }
                        else
                        {
                            stepResult = FwVersionOutOfDate;
                        }
                    }
                    break;

                case "Network":

                    NetworkFqmPath = Pipeline.DeviceResponse.ModelId.NetworkModel;
                    // As in the Device case, an unknown network model leaves identifiedOzDevice null
                    // and ends the step with an error.
                    DeviceManager.Instance.GetDeviceReference(NetworkFqmPath, out identifiedOzDevice);

                    if (identifiedOzDevice == null)
                    {
                        string message = string.Format("Unable to retrieve the device instance");
                        stepResult = "UNABLE_TO_RETRIEVE_DEVICE_INSTANCE";
                        Log.Error(message);
                        AddResultDetails(message);
                        return false;
                    }

                    if (identifiedOzDevice.FwVersionsWhitelist.Count > 0 && Pipeline.DeviceResponse.ModelId.NetworkFirmwareVersion ==
                        identifiedOzDevice.FwVersionsWhitelist[0])
                    {
                        stepResult = FwVersionCurrent;
                    }
                    else
                    {
                        // Here the reason checked is UnknownNetworkFw, not the device reason.
                        if (Pipeline.DeviceResponse.ModelId.SupportReason == DeviceResultReason.UnknownNetworkFw)
                        {
                            stepResult = FwVersionUnknown;
                        }
                        else
                        {
                            stepResult = FwVersionOutOfDate;
                        }
                    }
                    break;

                default:
                    stepResult = "Invalid Operand.  Must be either 'Device' or 'Network'.";
                    AddResultDetails(stepResult.ToString());
                    return false;
            }

            return true;
        }
    }
}
