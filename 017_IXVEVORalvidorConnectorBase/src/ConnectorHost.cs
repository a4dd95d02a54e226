using System;
using DeviceId;
using DeviceId.Encoders;
using DeviceId.Formatters;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;

namespace IXVEVO.Ralvidor.Connector.Base
{
    public sealed class ConnectorHost : IConnectorHost
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(IConnectorHost));

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <returns></returns>
        public string GetIntrinsicId(CloudProxyInformationCloudProxyType connectorType)
        {
            // WebUI connectors run on non-enrolled browser sessions and we don't use the hardware id
            // Diagnostic and activation connector types doesn't require intrinsicId
            if (connectorType == CloudProxyInformationCloudProxyType.WebUi ||
                connectorType == CloudProxyInformationCloudProxyType.Diagnostic ||
                connectorType == CloudProxyInformationCloudProxyType.Activation)
            {
                return null;
            }
            try
            {
                // The ID is a SHA256 hash of six hardware and OS values, encoded as base64url.
                // Changing, adding or reordering any component changes the ID for every host.
                string intrinsicId = new DeviceIdBuilder()
                    // Processor ID
                    .AddProcessorId()

                    // Motherboard serial number
                    .AddMotherboardSerialNumber()

                    // Machine name
                    .AddMachineName()

                    // OS installation ID
                    .AddOSInstallationID()

                    // System UUID
                    .AddSystemUUID()

                    // Bios serial number
                    .AddBiosSerialNumber()

                    // Use the base64url format and use SHA256 to hash the Id stream
                    .UseFormatter(new HashDeviceIdFormatter(() => System.Security.Cryptography.SHA256.Create(),
                                                            new Base64UrlByteArrayEncoder())).ToString();
                Tracer.InfoMsg("et=CHID, instrinsicID=" + intrinsicId + ", msg=Created connector host intrinsic ID.");
                return intrinsicId;
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("et=CHID, exception=" + e.GetType().Name + ", exceptionMsg=" + e.Message + ", msg=Failed to build connector host intrinsic ID.");
                return null;
            }
        }
    }
}
