using MelteRo.Binding.Resolution.SmartDevice;
using MelteRo.Pipes;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace MelteRo.Binding.Resolution.WppDevice
{
  /// <summary>
  /// Resolves devices through a JSON resolution record fetched by an internal pipeline instead of
  /// SNMP identification.
  /// </summary>
  internal class WppDeviceResolver : DeviceResolver
  {
    #region Fields
    /// <summary>
    /// Cached on first use; a failed fetch leaves it null, so the next call tries again.
    /// </summary>
    private MelteRo.Binding.Resolution.SmartDevice.ResolutionInformation resolutionInformation;
    #endregion Fields

    #region Constructor

    /// <summary>
    /// Instances are made only through Create.
    /// </summary>
    private WppDeviceResolver()
    {
    }
    #endregion Constructor

    /// <summary>
    /// Create an instance of <see cref="WppDeviceResolver"/>
    /// </summary>
    public static WppDeviceResolver Create()
    {
      return new WppDeviceResolver();
    }

    /// <summary>
    /// Get the color support from cdm. 
    /// </summary>
    /// <param name="access">The device access.</param>
    /// <param name="options">The request options.</param>
    /// <returns><code>true</code> if the device supports color; else <code>false</code>.</returns>
    protected override bool GetColorSupport(DeviceAccess access, RequestOptions options)
    {
      // Treats ink devices, or models whose name contains "COLOR", as color; both read the cached
      // record, which may still be null.
      return this.IsInkDevice() || ModelNameContainsColor();
    }

    /// <summary>
    /// Tries to resolve the device management contract.
    /// </summary>
    /// <param name="access">The device access.</param>
    /// <param name="options">The request options.</param>
    /// <returns>The management contract instance.</returns>
    protected override DeviceClassManagementContract TryResolveManagementContract(DeviceAccess access, RequestOptions options)
    {
      if(this.resolutionInformation == null)
      {
        // Lazy fetch shared with TryResolveDiscreteDeviceModel, whichever runs first.
        this.resolutionInformation = GetResolutionInformation(access, options);
      }

      // The management contract id passed in may be null.
      return DeviceClassManagementContract.Create(resolutionInformation?.ManagementContractId);
    }

    /// <summary>
    /// Tries to resolve as a discrete device.
    /// </summary>
    /// <param name="identity">The device identity.</param>
    /// <param name="access">The device access.</param>
    /// <param name="options">The request options.</param>
    /// <returns>true if the resolution attempt is successful, else false.</returns>
    protected override bool TryResolveDiscreteDeviceModel(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
    {
      if(this.resolutionInformation == null)
      {
        this.resolutionInformation = GetResolutionInformation(access, options);
      }

      // Normalises the model name, e.g. "Office Jet 9" becomes "OFFICEJET9"; the raw form is kept
      // in ModelRaw.
      string model = this.resolutionInformation?.Model?.ToUpperInvariant().Replace(" ", "");
      if (!string.IsNullOrEmpty(model))
      {
        deviceInstanceIdentity.ModelRaw = resolutionInformation.Model;
        deviceInstanceIdentity.Model = model;
        // Only a device whose status is not already unknown is promoted to supported.
        if (deviceInstanceIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown)
        {
          deviceInstanceIdentity.DeviceReference.DeviceClassSpec.ManagementContract = DeviceClassManagementContract.Create(resolutionInformation?.ManagementContractId);
          deviceInstanceIdentity.SupportStatus = DeviceSupportStatus.DeviceSupported;
        }
      }
      else
      {
        // No model name means the device is unknown.
        deviceInstanceIdentity.SupportStatus = DeviceSupportStatus.DeviceUnknown;
      }

      return deviceInstanceIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown;
    }

    /// <summary>
    /// Tries to resolve as a discrete network device.
    /// </summary>
    /// <param name="identity">The device identity.</param>
    /// <param name="access">The device access.</param>
    /// <param name="options">The request options.</param>
    /// <returns>true if the resolution attempt is successful, else false.</returns>
    protected override bool TryResolveDiscreteNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
    {
      // These devices are never resolved through the discrete network path.
      return false;
    }

    /// <summary>
    /// Tries to resolve as a discrete EIO device.
    /// </summary>
    /// <param name="identity">The device identity.</param>
    /// <param name="access">The device access.</param>
    /// <param name="options">The request options.</param>
    /// <returns>true if the resolution attempt is successful, else false.</returns>
    protected override bool TryResolveDiscreteEmbeddedNetworkModel(ref DeviceInstanceIdentity networkInstanceIdentity, DeviceAccess access, RequestOptions options)
    {
      return false;
    }

    protected override bool TryResolveMcidDeviceModel(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
    {
      // MCID resolution is kept, but the "Network" attribute is removed so the device is not
      // classed as a network device.
      if (base.TryResolveMcidDeviceModel(ref deviceInstanceIdentity, access, options) &&
        deviceInstanceIdentity.DeviceReference.DeviceClassSpec.SupportsAttribute("Network"))
      {
        deviceInstanceIdentity.DeviceReference.DeviceClassSpec.RemoveAttribute("Network");
      }

      return deviceInstanceIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown;
    }

    /// <summary>
    /// Tries to resolve as an MCID network device.
    /// </summary>
    /// <param name="device">The device instance.</param>
    /// <param name="access">The device access.</param>
    /// <param name="options">The request options.</param>
    /// <returns>true if the resolution attempt is successful, else false.</returns>
    protected override bool TryResolveMcidNetworkModel(ref DeviceInstanceIdentity deviceInstanceIdentity, DeviceAccess access, RequestOptions options)
    {
      // The device will not be identified as a network device (only a device)
      return false;
    }

    /// <summary>
    /// Runs the "GetWppDeviceResolutionInformation" pipeline with a copy of the options and parses
    /// its JSON output.
    /// </summary>
    private MelteRo.Binding.Resolution.SmartDevice.ResolutionInformation GetResolutionInformation(DeviceAccess access, RequestOptions options)
    {
      MelteRo.Binding.Resolution.SmartDevice.ResolutionInformation resolutionInformation = null;

      var pipeline = PipelineBuilder.BuildInternalPipeline(
        "GetWppDeviceResolutionInformation",
        access,
        new RequestOptions(options),
        null);

      object rawdata = pipeline.Execute();

      if(pipeline.Result == McoTranslation.Message.McoResultCode.Success)
      {
        var jsonExtensions = new JsonConvertWrapper();
        resolutionInformation = jsonExtensions.DeserializeObject<MelteRo.Binding.Resolution.SmartDevice.ResolutionInformation>((string)rawdata);

        // Rejects a record whose DeviceId is not a suffix of the access address, to avoid binding
        // another device's data.
        if (resolutionInformation?.DeviceId != null && !access.Address.EndsWith(resolutionInformation.DeviceId))
        {
          // Wrong device, not expected to happen.
          return null;
        }
      }

      // Null on pipeline failure, on an id mismatch, or when deserialisation yields null.
      return resolutionInformation;
    }

    private bool IsInkDevice()
    {
      // Case-insensitive substring checks; "DI" matches anywhere in the contract id.
      return this.resolutionInformation?.ManagementContractId?.ToUpperInvariant().Contains("DI") == true ||
        this.resolutionInformation?.Model?.ToUpperInvariant().Contains("OFFICEJET") == true;
    }

    private bool ModelNameContainsColor()
    {
      return this.resolutionInformation?.Model?.ToUpperInvariant().Contains("COLOR") == true;
    }
  }
}
