using MelteRo.Binding;
using MelteRo.Pipes;
using EapNetworkLib;
using EapXmlRepository;
using McoTranslation.Message;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
  /// <summary>
  /// Builds an EAP-Item package based on a package binding
  /// </summary>
  internal class PipelineStepPackageEvent : PipelineStep
  {
    /// <param name="stepResult">The result.</param>
    protected override bool Execute(out object stepResult)
    {
      // Validate the package operand
      if (!ValidateInput(typeof(string), out string validationResult))
      {
        // Input check fails when the last result is not a string; the validation message becomes
        // the result.
        stepResult = validationResult;
        return false;
      }

      // Get the package binding from the wssubscription
      EapBindingPackage packageBinding = SubscriptionManager.Instance.GetSubscription(Pipeline.Access.ParseAsIpAddress()).PackageBinding;

      // Create the package class to start building the event package
      PackageDocumentCreator packageDocumentCreator = new PackageDocumentCreator(packageBinding.PackageId);

      // Create the document from the Document = id if provided
      if (packageBinding.HasDocumentId)
      {
        // An explicit document id in the binding takes priority over the package default.
        packageDocumentCreator.CreateDocument(packageBinding.DocumentId);
      }
      else
      {
        // Create from Package id, will choose default document
        packageDocumentCreator.CreateDocument();
      }

      // Create the items needed for the package
      Dictionary <string, ValueHint> eapItemPackageValueHints = packageDocumentCreator.GetValueHintsForType("ItemReference");

      ValueHint valueHint;
      // Create the ClientRequest object to execute this request
      ClientRequest clientRequest = new ClientRequest();
      // Add the EAP device to get these items from
      foreach (var kv in eapItemPackageValueHints)
      {
        // One config item per hint, keyed by hint name, so responses can be matched back by
        // ConfigItemId.
        clientRequest.AddConfigItem(new ConfigItem(kv.Value.HintName, ConfigItemType.EapItem));
      }
      clientRequest.AddDevice(Pipeline.Access);

      DeviceRequest deviceRequest = new DeviceRequest(Pipeline.Access, clientRequest);
      clientRequest.ClientResponse.AddDeviceResponse(deviceRequest.DeviceResponse);

      // Runs synchronously; all item values are available once this returns.
      deviceRequest.Execute(null);

      foreach (var crKeyValue in deviceRequest.DeviceResponse.ConfigItemResponses)
      {
        ConfigItemResponse configItemResponse = crKeyValue.Value;

        // Failed items are skipped silently and keep their earlier hint value.
        if (configItemResponse.Result == McoResultCode.Success)
        {
          if (eapItemPackageValueHints.TryGetValue(configItemResponse.ConfigItemId, out valueHint))
          { 
            valueHint.HintValue = (string)configItemResponse.Value;
          }
          else
          {
            // A success response for an id with no matching hint aborts the whole package.
            throw new EapException("Node not created for " + configItemResponse.ConfigItemId);
          }
        }
      }
      // Item nodes must be resolved before the transform pipelines run.
      packageDocumentCreator.ResolveNodes(eapItemPackageValueHints);

      Dictionary<string, ValueHint> xFormPackageValueHints = packageDocumentCreator.GetValueHintsForType("XFormReference");
      foreach (var kv in xFormPackageValueHints)
      {
        // Get the pipeline
        var pipeline = PipelineFactory.Instance.BuildInternalPipeline(kv.Value.HintName, Pipeline.Access, Pipeline.Options, null);

        // Set position to prev result
        pipeline.LastResult = Pipeline.LastResult;

        object resultOfPipeline = pipeline.Execute();

        // This lookup reuses the key being enumerated, so with a hint keyed by its own name it
        // never fails.
        if (!xFormPackageValueHints.TryGetValue(kv.Value.HintName, out valueHint))
        {
          throw new EapException("Node not created for xFormId: " + kv.Value.HintName);
        }

        // Write the result to the value hint
        if (pipeline.Result == McoResultCode.Success)
        {
          // Only string and List<string> results are stored; any other type leaves the hint value
          // as it was.
          if(resultOfPipeline  is string)
          {
            valueHint.HintValue = resultOfPipeline as string;
          }
          else if (resultOfPipeline is List<string>)
          {
            valueHint.HintValue = resultOfPipeline as List<string>;
          }
        }
        else
        {
          // A failed transform still yields an empty value, so the package is produced anyway.
          valueHint.HintValue = string.Empty;
          Log.WarnFormat("  PipelineStep #{0} PackageEvent: Pipeline execution failed.  Assigning string.empty to package item value.", Pipeline.ExecuteNextOrderNumber);
        }
      }

      // Now resolve and remove nodesToRemove
      packageDocumentCreator.ResolveAndFinalize(xFormPackageValueHints);

      Log.DebugFormat("  PipelineStep #{0} PackageEvent: Package created:\n{1}", Pipeline.ExecuteNextOrderNumber, packageDocumentCreator.CreatedDocumentString);

      // Return the created package document
      stepResult = packageDocumentCreator.CreatedDocumentString;

      return true;
    }
  }
}
