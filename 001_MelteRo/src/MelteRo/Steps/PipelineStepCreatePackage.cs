/*
 * Builds a package document for the binding named by the operand, fills its placeholders in two
 * passes and returns the finished document text. Item-reference hints are gathered into one client
 * request that runs against the pipeline's device. Each successful response value is written back
 * into the matching hint, and those nodes are then resolved. Transform-reference hints are filled
 * next: an internal pipeline runs for each hint and shares this pipeline's binding and device
 * response. The step returns true when it completes, and any response or hint that has no match
 * throws instead of returning false.
 */
using MelteRo.Binding;
using EapXmlRepository;
using System.Collections.Generic;
using EapNetworkLib;
using Package = EapXmlRepository.PackageDocumentCreator;

namespace MelteRo.Steps
{
    class PipelineStepCreatePackage : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            EapBindingPackage bindingPackage = BindingFactory.Instance.GetPackageItemBinding(RequestOperationType.Get, Operand);
            Package package = new Package(bindingPackage.PackageId);
            if (bindingPackage.HasDocumentId)
            {
                package.CreateDocument(bindingPackage.DocumentId);
            }
            else
            {
                package.CreateDocument();
            }

            Dictionary<string, ValueHint> valueHints = package.GetValueHintsForType("ItemReference");
            ValueHint hintValue;
            ClientRequest clientRequest = new ClientRequest();
            bool hasItemsRequest = false;
            // Each hint becomes one EapItem request named by its hint name. The flag ensures the
            // device is contacted only when the package has at least one item reference.
            foreach (var item in valueHints)
            {
                clientRequest.AddConfigItem(new ConfigItem(item.Value.HintName, ConfigItemType.EapItem));
                hasItemsRequest = true;
            }
            if (hasItemsRequest)
            {
                clientRequest.AddDevice(Pipeline.Access);
                DeviceRequest deviceRequest = new DeviceRequest(Pipeline.Access, clientRequest);
                clientRequest.ClientResponse.AddDeviceResponse(deviceRequest.DeviceResponse);
                deviceRequest.Execute(null);

                foreach (KeyValuePair<string, ConfigItemResponse> pair in deviceRequest.DeviceResponse.ConfigItemResponses)
                {
                    ConfigItemResponse response = pair.Value;
                    // Responses that did not succeed are skipped and leave their hints unset. A
                    // successful response whose id matches no hint throws.
                    if (response.Result == McoTranslation.Message.McoResultCode.Success)
                    {
                        if (valueHints.TryGetValue(response.ConfigItemId, out hintValue))
                        {
                            // Only string and List<string> values are copied. A value of any other
                            // type leaves the hint as it was.
                            if (response.Value is string)
                            {
                                hintValue.HintValue = response.Value as string;
                            }
                            else if (response.Value is List<string>)
                            {
                                hintValue.HintValue = response.Value as List<string>;
                            }
                        }
                        else
                        {
                            throw new EapException("Node not created for " + response.ConfigItemId);
                        }
                    }
                }
                package.ResolveNodes(valueHints);

            }
            valueHints = package.GetValueHintsForType("XFormReference");
            foreach (KeyValuePair<string, ValueHint> pair in valueHints)
            {
                var deviceInternalPipeline = Pipes.PipelineFactory.Instance.BuildInternalPipeline(pair.Value.HintName, Pipeline.Access, Pipeline.Options);
                // The internal pipeline inherits this pipeline's binding and device response, so
                // the transform runs against the same item and device context.
                deviceInternalPipeline.ConfigItemResponse.Binding = Pipeline.ConfigItemResponse.Binding;
                deviceInternalPipeline.ConfigItemResponse.DeviceResponse = Pipeline.ConfigItemResponse.DeviceResponse;
                object value = deviceInternalPipeline.Execute();
                // The lookup uses the hint's name rather than the dictionary key being enumerated.
                // A hint whose key differs from its name therefore throws.
                if (valueHints.TryGetValue(pair.Value.HintName, out hintValue))
                {
                    if (value is string)
                    {
                        hintValue.HintValue = value as string;
                    }
                    else if (value is List<string>)
                    {
                        hintValue.HintValue = value as List<string>;
                    }
                }
                else
                {
                    throw new EapException("Node not created for xFormId: " + pair.Value.HintName);
                }
            }

            package.ResolveAndFinalize(valueHints);

            Log.DebugFormat("  PipelineStep #{0} CreatePackage: Package created:\n{1}", Pipeline.ExecuteNextOrderNumber, package.CreatedDocumentString);
            stepResult = package.CreatedDocumentString;
            return true;
        }
    }
}
