/*
 * Turns transform definitions from XForm.xml into runnable pipelines, and takes parameter
 * definitions from XFormParams.xml. The singleton's constructor loads both documents once, and the
 * parsers only read them afterwards. BuildPipeline and BuildInternalPipeline create a Pipeline and
 * pass it to ParseTransformReference, which adds the transform's inputs as parameters and walks
 * its PipelineSteps children through ParsePipelineStep. Each child either recurses into another
 * transform, whose steps are inlined into the same pipeline, or is wrapped as one nested step when
 * it refers to a pipeline or config item, or is built as a primitive by the step primitive
 * factory. ParseParameter and its ValueList, ValueRange, Map and RangeMap helpers write parameter
 * definitions into dictionaries under fixed keys, and GetPossibleValuesFromParameter reads those
 * keys back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using EapNetworkLib;
using MelteRo.Binding;
using MelteRo.Steps;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using EapXmlRepository;
using System.Diagnostics;

namespace MelteRo.Pipes
{
    /// <summary>
    /// Used as a singleton, so every build reads the same two XML documents, which are held in
    /// readonly fields set only in the private constructor.
    /// </summary>
    internal sealed class PipelineFactory : IPipelineFactory
    {
        private static readonly IEapLogger log = EapLog.PipelineLog;
        /// <summary>
        /// Stays null until a device-specific factory is assigned through StepPrimitiveFactory;
        /// while it is null, the getter falls back to the default factory.
        /// </summary>
        private IPipelineStepPrimitiveFactory primitiveFactory = null;

        #region Construction / Transform Engine config

        private const string indent1 = "  ";
        private const string indent2 = "    ";
        private const string indent3 = "      ";

        private const int MaxAllowedPipelineSteps = 100;

        /// <summary>
        /// This loads the config items from the Transform Engine xml config files,
        /// XForm.xml and XFormParams.xml
        /// </summary>
        private PipelineFactory()
        {
            // Both documents are loaded with their schema names, and the parsers below query each
            // one through that document's own namespace manager, using the xform and xparam
            // prefixes.
            xparamsDoc = EapXml.LoadEapXDocument(this, "XFormParams.xml", "XFormParameterTypes.xsd");
            xformDoc = EapXml.LoadEapXDocument(this, "XForm.xml", "XFormTypes.xsd");

            // The namespace URIs come from each document's default prefix and are combined with
            // attribute names such as ReturnResult, ItemName and ExcludeKey, so those attributes
            // match only in that namespace, whereas Label and IgnoreExceptions are looked up by
            // plain name.
            xformNamespaceUri = (XNamespace)xformDoc.NsMgr.LookupNamespace(xformDoc.DefaultNsPrefix);
            xparamNamespaceUri = (XNamespace)xparamsDoc.NsMgr.LookupNamespace(xparamsDoc.DefaultNsPrefix);

            xformBuilder = new XPathBuilder(xformDoc.DefaultNsPrefix);
            xparamBuilder = new XPathBuilder(xparamsDoc.DefaultNsPrefix);

            log.InfoFormat("Initialized Pipeline Factory with XmlData version {0}", EapXml.XmlDataVersion);
        }


        /// <summary>
        /// An explicit static constructor keeps the type from being marked beforefieldinit, so
        /// Instance, and with it the XML loading, is created only when the type is first used.
        /// </summary>
        static PipelineFactory() { }

        /// <summary>
        /// Singleton access to initiate the pipeline factory
        /// </summary>
        public static PipelineFactory Instance { get; } = new PipelineFactory();

        #endregion

        public IPipelineStepPrimitiveFactory StepPrimitiveFactory
        {
            // When no factory was assigned, a new default PipelineStepPrimitiveFactory is
            // constructed on every read, so nothing is cached from one primitive step to the next.
            get { return this.primitiveFactory ?? new PipelineStepPrimitiveFactory(); }
            
            // this allows a device-specific primitive factory to be constructed and loaded
            internal set { this.primitiveFactory = value; }
        }

        /// <summary>
        /// Builds a pipeline when the caller has no config item: a placeholder item named after the
        /// transform with an "(internal)" suffix is made. Unlike BuildPipeline, no config item
        /// parameters are added, so the only parameters are the transform's inputs. An unknown
        /// xFormId gives a pipeline with no steps and only a logged warning.
        /// </summary>
        public IPipeline BuildInternalPipeline(string xFormId, DeviceAccess access, RequestOptions options, ConfigItem internalConfigItem = null, IPipelineExceptionHandler exceptionHandler = null)
        {
            // allocate pipeline for the item and pass it back
            var pipeline = new Pipeline(access, new ConfigItemRequest(internalConfigItem ?? new ConfigItem(xFormId + " (internal)", ConfigItemType.EapItem) ), options)
            {
                XFormId = xFormId,
                ExceptionHandler = exceptionHandler
            };

            this.ParseTransformReference(pipeline, xFormId);

            log.Debug("Pipeline construction complete.");

            return pipeline;
        }

        /// <summary>
        /// The config item's parameters are added before ParseTransformReference adds the
        /// transform's inputs, so the item's values go in first; an unknown xFormId leaves the
        /// pipeline with no steps.
        /// </summary>
        public IPipeline BuildPipeline(string xFormId, DeviceAccess access, ConfigItemRequest configItemRequest, RequestOptions options)
        {
            // allocate pipeline for the item and pass it back
            var pipeline = new Pipeline(access, configItemRequest, options)
            {
                XFormId = xFormId
            };

            pipeline.AddParameters(configItemRequest.ConfigItem.Parameters);

            this.ParseTransformReference(pipeline, xFormId);

            log.Debug("Pipeline construction complete.");

            return pipeline;
        }

        /// <summary>
        /// Lists the values a parameter accepts: for a ValueList its distinct values, and for a Map
        /// the keys of the normalized-to-raw map, meaning normalized values not marked ExcludeKey.
        /// Any other kind gives an empty collection. Example: a Map with entries On-&gt;1 and
        /// Off-&gt;0 yields On and Off.
        /// </summary>
        internal ReadOnlyCollection<string> GetPossibleValuesFromParameter(string parameterId)
        {
            var valueList = new List<string>();
            var listString = string.Empty;

            var xParam = this.ParseParameterReference(parameterId);
            var xParamName = xParam.Name.LocalName;

            switch (xParamName)
            {
                case ValueListElement:
                    {
                        // A scratch dictionary lets the fixed keys written by ParseValueList be
                        // read back without touching any pipeline's parameters.
                        var parms = new Dictionary<string, object>();
                        this.ParseValueList(xParam, parms);

                        object objValueList;
                        parms.TryGetValue("valueList", out objValueList);
                        // ParseValueList stores a HashSet<string>, so this cast succeeds and
                        // duplicates are already gone; the order in which the set enumerates is
                        // not defined.
                        var stringValueList = (IEnumerable<string>)objValueList;
                        if (stringValueList != null)
                            foreach (var value in stringValueList)
                            {
                                valueList.Add(value);
                                listString = listString + value + " | ";
                            }
                    }
                    break;

                case MapElement:
                    {
                        var parms = new Dictionary<string, object>();
                        this.ParseMap(xParam, parms);

                        object objMapNormal;
                        parms.TryGetValue("mapNormal", out objMapNormal);
                        // Only the normal-to-raw map is read, so Map entries with several
                        // normalized values, which go only to mapRawList, contribute nothing here.
                        var mapNormal = (Dictionary<string, string>)objMapNormal;
                        if (mapNormal != null)
                            foreach (var mapKeyValuePair in mapNormal)
                            {
                                valueList.Add(mapKeyValuePair.Key);
                                listString = listString + mapKeyValuePair.Key + " | ";
                            }
                    }
                    break;

                default:
                    break;
            }


            log.Debug("    GetPossibleValuesFromParameter parsed parameter: parameterId");
            log.Debug("    Values = " + listString);

            // The list is wrapped read-only so callers cannot change the collected values.
            return new ReadOnlyCollection<string>(valueList);
        }

        private void ParseTransformReference(Pipeline pipeline, string xFormId)
        {
            this.ParseTransformReference(pipeline, xFormId, null);
        }

        /// <summary>
        /// Adds one transform's inputs and steps to the pipeline. Nested TransformReference steps
        /// call back into this method, so a chain of references is flattened into one step list in
        /// document order.
        /// </summary>
        private void ParseTransformReference(Pipeline pipeline, string xFormId, string labelName)
        {
            // Selects the Transform element whose XFormId attribute equals xFormId;
            // XPathSelectElement returns only the first match.
            string xpath = this.xformBuilder.QualifiedXPath(true, TransformEngineObjectsElement, TransformsElement, TransformElement) + this.xformBuilder.AttributeSearchString(XFormIdAttribute, true, xFormId);

            // build xpath to find specific transform record by XFormId/Name

            XElement xFormElement = xformDoc.XPathSelectElement(xpath, xformDoc.NsMgr);

            // A missing transform is only logged, so the pipeline keeps the steps it already had
            // and the enclosing parse carries on.
            if (xFormElement == null)
            {
                log.Warn("src=PipelineFactory, method=ParseTransformReference, address=" + pipeline.Access.Address + ", message=xFormId not present: " + xFormId);
                return;
            }

            // spew what we're doing next
            log.Debug("Adding Transform: " + xFormId);

            if (labelName != null)
            {
                log.Debug("  TransformRef Label: " + labelName);
            }

            // Inputs are added before any step is parsed, so a transform's parameters are added
            // ahead of those of the transforms it references.
            var parameters = ParsePipelineInputs(xFormElement);
            pipeline.AddParameters(parameters);

            int count = 0;

            // get the child elements of that item.. these are one of (a) pipeline steps or (b) pipeline step references
            var xmlSteps = xFormElement.XPathSelectElements("xform:PipelineSteps/*", xformDoc.NsMgr);

            // parse recursivly
            foreach (var xmlStep in xmlSteps)
            {
                // A label handed down from a referencing element belongs only to the first step.
                // After that step, labelName becomes null and later steps keep their own Label
                // attributes. Example: a labelled reference to a three-step transform puts the
                // label on step one only.
                if (count++ > 0) labelName = null;

                this.ParsePipelineStep(xmlStep, pipeline, labelName);
            }
        }

        /// <summary>
        /// Parse Pipeline Reference
        /// </summary>
        /// <param name="pipeline"></param>
        /// <param name="xmlStep"></param>
        /// <remarks>The reference is added as a step of the pipeline containing it.</remarks>
        private void ParsePipelineReference(Pipeline pipeline, XElement xmlStep, string labelName)
        {
            // The element's text is the XFormId of the referenced transform.
            string refPipelineId = xmlStep.Value;

            // build xpath to find specific XForm record by XFormId/Name
            string xpath = this.xformBuilder.QualifiedXPath(true, TransformEngineObjectsElement, TransformsElement, TransformElement) + this.xformBuilder.AttributeSearchString(XFormIdAttribute, true, refPipelineId);

            // This lookup only confirms that the referenced transform exists. Its steps are not
            // parsed here; the whole transform becomes one PipelineStepPipeline step.
            XElement xFormElement = xformDoc.XPathSelectElement(xpath, xformDoc.NsMgr);

            if (xFormElement == null)
            {
                log.Error("ParsePipelineReference xFormId not present: " + refPipelineId);
                return;
            }

            log.Debug("Adding PipelineRef: " + refPipelineId);

            // Check to see if the ReturnResult attribute is present and set
            bool returnResult = false;

            // Read in the XForm namespace; Convert.ToBoolean accepts true or false in any letter
            // case and throws FormatException for other text such as 1.
            XAttribute xAttribReturn = xmlStep.Attribute(this.xformNamespaceUri + "ReturnResult");
            if (xAttribReturn != null)
            {
                returnResult = Convert.ToBoolean(xAttribReturn.Value);
                log.Debug("PipelineReference returnResult = true");
            }

            // create a pipeline step pipeline
            var stepPipeline = new PipelineStepPipeline(refPipelineId, pipeline.Access, pipeline.Options, returnResult);

            // The label, whether inherited from an enclosing reference or taken from this
            // element's own Label, goes on the nested step as a whole.
            if (labelName != null)
            {
                stepPipeline.LabelName = labelName;
                log.Debug("  TransformRef Label: " + labelName);
            }

            // Initialize receives the containing pipeline before the step is added to it.
            stepPipeline.Initialize(pipeline);

            // add this step to the calling pipeline
            pipeline.AddStep(stepPipeline);
        }

        /// <summary>
        /// Parse ConfigItem Reference
        /// </summary>
        /// <param name="pipeline"></param>
        /// <param name="xmlStep"></param>
        /// <remarks>The ConfigItem is added as a step of the pipeline containing it.</remarks>
        private void ParseConfigItemReference(Pipeline pipeline, XElement xmlStep, string labelName)
        {
            // The element's text is the referenced config item's Id; unlike a pipeline reference,
            // it is not checked against XForm.xml here.
            string refConfigItemId = xmlStep.Value;
            log.Debug("Adding ConfigItemRef: " + refConfigItemId);

            // Check to see if the ReturnResult attribute is present and set
            bool returnResult = false;

            XAttribute xAttribReturn = xmlStep.Attribute(this.xformNamespaceUri + "ReturnResult");
            if (xAttribReturn != null)
            {
                returnResult = Convert.ToBoolean(xAttribReturn.Value);
                log.DebugFormat("ConfigItemReference ReturnResult = {0}", returnResult);
            }

            // Check to see if the UseRequestValues attribute is present and set
            bool useRequestValues = false;

            // The same attribute variable is reused for UseRequestValues, which is parsed the same
            // way as ReturnResult.
            xAttribReturn = xmlStep.Attribute(this.xformNamespaceUri + "UseRequestValues");
            if (xAttribReturn != null)
            {
                useRequestValues = Convert.ToBoolean(xAttribReturn.Value);
                log.Debug(string.Format("ConfigItemReference UseRequestValues = {0}", useRequestValues));
            }

            // create a pipeline step for the config item
            var stepConfigItem = new PipelineStepConfigItem(refConfigItemId, pipeline.Access, pipeline.Options, returnResult, useRequestValues);

            if (labelName != null)
            {
                stepConfigItem.LabelName = labelName;
                log.Debug("  ConfigItemReference Label: " + labelName);
            }

            // As with pipeline references, Initialize gets the containing pipeline before the step
            // is added.
            stepConfigItem.Initialize(pipeline);

            // add this step to the calling pipeline
            pipeline.AddStep(stepConfigItem);
        }

        /// <summary>
        /// Dispatches one PipelineSteps child by its local name. Returns false only for a null
        /// element, and true otherwise, even when a primitive is skipped.
        /// </summary>
        private bool ParsePipelineStep(XElement xmlStep, Pipeline pipeline, string labelName)
        {
            if (xmlStep == null)
            {
                return false;
            }

            // test to see if this is a pipeline step reference versus a primitive (the only other alternative)
            if (xmlStep.Name.LocalName == TransformReferenceElement)
            {
                string xFormId = xmlStep.Value;
                log.Debug("  Followed Transform Reference: " + xFormId);

                // The element's own Label is used only when no label was inherited from an
                // enclosing reference, so the outer label wins.
                if (labelName == null)
                {
                    XAttribute xFormStepLabelAttrib = xmlStep.Attribute(LabelAttribute);
                    if (xFormStepLabelAttrib != null)
                    {
                        labelName = xFormStepLabelAttrib.Value;
                    }
                }

                // Recursing inlines the referenced transform's steps into this same pipeline
                // rather than nesting them as one step.
                this.ParseTransformReference(pipeline, xFormId, labelName);
            }
            else if (xmlStep.Name.LocalName == PipelineReferenceElement)
            {
                string xFormId = xmlStep.Value;
                log.Debug("  Followed Pipeline Reference: " + xFormId);

                if (labelName == null)
                {
                    XAttribute xFormStepLabelAttrib = xmlStep.Attribute(LabelAttribute);
                    if (xFormStepLabelAttrib != null)
                    {
                        labelName = xFormStepLabelAttrib.Value;
                    }
                }

                this.ParsePipelineReference(pipeline, xmlStep, labelName);
            }
            else if (xmlStep.Name.LocalName == ConfigItemReferenceElement)
            {
                string configItemId = xmlStep.Value;
                log.Debug("  Followed Pipeline Reference: " + configItemId);

                if (labelName == null)
                {
                    XAttribute xFormStepLabelAttrib = xmlStep.Attribute(LabelAttribute);
                    if (xFormStepLabelAttrib != null)
                    {
                        labelName = xFormStepLabelAttrib.Value;
                    }
                }

                this.ParseConfigItemReference(pipeline, xmlStep, labelName);
            }
            else // it's a primitive..
            {
                // The Primitive child's text names the step; when that child is missing, a null id
                // is passed to the factory.
                XElement xPrimitive = xmlStep.XPathSelectElement("xform:Primitive", xformDoc.NsMgr);

                string primitiveId = xPrimitive?.Value;

                // build the step
                PipelineStep step = this.StepPrimitiveFactory.Create(primitiveId);
                // A null from the factory means the primitive is not supported, so the step is
                // skipped with a warning and parsing goes on with the next sibling.
                if (step != null)
                {
                    // Initialize runs before the operand, label and IgnoreExceptions are set and
                    // before the step is added to the pipeline.
                    step.Initialize(pipeline);

                    XElement xOperand = xmlStep.XPathSelectElement("xform:Operand", xformDoc.NsMgr);
                    if (xOperand != null)
                    {
                        step.Operand = xOperand.Value;
                    }

                    // add the label to the step
                    XAttribute xFormStepLabelAttrib = xmlStep.Attribute(LabelAttribute);
                    if (xFormStepLabelAttrib != null)
                    {
                        step.LabelName = xFormStepLabelAttrib.Value;
                    }

                    // Check to see if the IgnoreExceptions attribute is present and set
                    // Expected values are true(1) | false(0)
                    XAttribute xIgnoreExceptions = xmlStep.Attribute(IgnoreExceptionsAttribute);
                    if (xIgnoreExceptions != null)
                    {
                        string ignoreValue = xIgnoreExceptions.Value.Trim();
                        // 1 means true and 0 means false; any other trimmed text goes to
                        // Convert.ToBoolean, so True or false work and other text throws
                        // FormatException. Example: " true " trims to true and enables the flag.
                        step.IgnoreExceptions = ignoreValue == "1" || (ignoreValue != "0" && Convert.ToBoolean(ignoreValue));
                    }

                    // Assigned after the Label attribute, so an inherited label overrides the
                    // primitive's own label.
                    if (labelName != null)
                    {
                        step.LabelName = labelName;
                    }

                    // add this step to the pipeline we're parsing from
                    pipeline.AddStep(step);

                    if (xOperand != null)
                    {
                        log.Debug("    Operand added: " + step.Operand);
                    }
                }
                else
                { // unsupported step primitive.  Warn and continue..
                    log.Warn("!!! Unsupported PipelineStep primitive: " + primitiveId);
                }
            }

            return true;
        }

        /// <summary>
        /// Gathers a transform's inputs: first the Parameter elements written inline under
        /// PipelineInputs, then each ParameterReference resolved in the params document. Only these
        /// two element kinds are read here, though a referenced definition may be any kind that
        /// ParseParameter handles.
        /// </summary>
        private Dictionary<string, object> ParsePipelineInputs(XElement xmlConfigItem)
        {
            var parmsDictionary = new Dictionary<string, object>();

            // first the regular parameters 
            string xpath = "xform:" + PipelineInputsElement + "/xparam:Parameter";

            var xParams = xmlConfigItem.XPathSelectElements(xpath, xformDoc.NsMgr);

            foreach (XElement xParam in xParams)
            {
                this.ParseParameter(xParam, parmsDictionary);
            }

            // now the parameter references
            xpath = "xform:" + PipelineInputsElement + "/xparam:" + ParameterReferenceElement;

            var xParamRefs = xmlConfigItem.XPathSelectElements(xpath, xformDoc.NsMgr);

            foreach (XElement xParamRef in xParamRefs)
            {
                XElement xParam = this.ParseParameterReference(xParamRef.Value);
                this.ParseParameter(xParam, parmsDictionary);
            }

            return parmsDictionary;
        }

        /// <summary>
        /// Find the definition for this parameter
        /// </summary>
        /// <param name="paramRefId"></param>
        private XElement ParseParameterReference(string paramRefId)
        {
            XElement xParam;

            string xpath = "//*[@xparam:Id='" + paramRefId + "']";

            xParam = xparamsDoc.XPathSelectElement(xpath, xparamsDoc.NsMgr);

            if (xParam == null)
            {
                log.Error("Parameter Reference not found: " + paramRefId);
                return xParam;
            }

            log.Debug("  Followed Parameter Reference: " + paramRefId);

            return xParam;
        }

        /// <summary>
        /// Writes one parameter definition into the dictionary; ParameterReference and
        /// ParameterList recurse, so nested lists and references all flatten into the same
        /// dictionary. Dictionary.Add throws ArgumentException when a key repeats, including the
        /// fixed keys used by the value list, range and map helpers, so one dictionary holds at
        /// most one of each of those kinds.
        /// </summary>
        private void ParseParameter(XElement xParam, Dictionary<string, object> parmsDictionary)
        {
            if (xParam == null)
            {
                log.Error("ParseParameter: xParam is null.  Parameter ignored.");
                return;
            }

            // Switching on the local name ignores the namespace, so an element with a matching
            // name is handled whatever its namespace.
            switch (xParam.Name.LocalName)
            {
                case ParameterReferenceElement:
                    var paramRefId = xParam.Value;
                    var xParameter = this.ParseParameterReference(paramRefId);
                    this.ParseParameter(xParameter, parmsDictionary);
                    break;

                case ParameterListElement:
                    {
                        // Get all the child elements corresponding to parameters and parse them
                        string childXpath = "*";

                        // "*" selects every child element whatever its name; kinds not named in
                        // the switch fall to the default branch and are ignored.
                        var xmlParameters = xParam.XPathSelectElements(childXpath, xparamsDoc.NsMgr);

                        foreach (XElement xmlParameter in xmlParameters)
                        {
                            this.ParseParameter(xmlParameter, parmsDictionary);
                        }
                    }
                    break;

                case ParameterElement:
                    // Extract the ItemName attribute from the XParam element
                    XAttribute xParamItemName = xParam.Attribute(this.xparamNamespaceUri + "ItemName");

                    if (xParamItemName == null)
                    {
                        xParamItemName = xParam.Attribute(this.xparamNamespaceUri + NameAttribute);
                    }

                    // Save the item name and parameter value as a key-value pair
                    // The ItemName attribute is expected to contain a field path like, .UfpModel
                    parmsDictionary.Add(xParamItemName.Value, xParam.Value);

                    log.Debug("    Parameter added: " + xParamItemName.Value + " = " + xParam.Value);
                    break;

                case ValueRangeElement:
                    this.ParseValueRange(xParam, parmsDictionary);
                    break;

                case ValueListElement:
                    this.ParseValueList(xParam, parmsDictionary);
                    break;

                case MapElement:
                    this.ParseMap(xParam, parmsDictionary);
                    break;
                case RangeMapElement:
                    this.ParseRangeMap(xParam, parmsDictionary);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Collects each Value child's text into a HashSet under the valueList key, so repeated
        /// values collapse: values A, A and B store the set {A, B}.
        /// </summary>
        private void ParseValueList(XElement xParam, Dictionary<string, object> parmsDictionary)
        {
            var stringValueList = new HashSet<string>();

            // Get all the child elements corresponding to all parameter values
            string childXpath = "xparam:" + ValueElement;

            var xRawValues = xParam.XPathSelectElements(childXpath, xparamsDoc.NsMgr);


            // Build a string that lists all the raw values expected and save it.
            // eg. rawObject1 | rawObject2 | rawObject3

            foreach (XElement xRawValue in xRawValues)
            {
                stringValueList.Add(xRawValue.Value);
            }

            parmsDictionary.Add("valueList", stringValueList);

            string valueList = string.Empty;
            // The joined string is only logged and keeps its trailing separator, for example "A |
            // B | ".
            foreach (string value in stringValueList)
            {
                valueList = valueList + value + " | ";
            }

            log.Debug("    Parameter added: ValueList");
            log.Debug("    Valid Values = " + valueList);
        }

        /// <summary>
        /// Stores the MinimumValue and MaximumValue texts as strings under minimumValue and
        /// maximumValue; no numeric conversion or ordering check happens here.
        /// </summary>
        private void ParseValueRange(XElement xParam, Dictionary<string, object> parmsDictionary)
        {
            // fetch minimum value constant
            string xpathMinimum = "xparam:" + MinimumValueElement;
            var xMinimumValue = xParam.XPathSelectElement(xpathMinimum, xparamsDoc.NsMgr);

            // fetch maximum value constant
            string xpathMaximum = "xparam:" + MaximumValueElement;
            var xMaximumValue = xParam.XPathSelectElement(xpathMaximum, xparamsDoc.NsMgr);

            parmsDictionary.Add("minimumValue", xMinimumValue.Value);
            parmsDictionary.Add("maximumValue", xMaximumValue.Value);

            log.Debug("    Parameter added: ValueRange");
            log.Debug("    minimumValue = " + xMinimumValue.Value + "   maximumValue = " + xMaximumValue.Value);
        }

        /// <summary>
        /// Reads every child element as one range entry holding NormalizedValue, RawMinimumValue
        /// and RawMaximumValue; the items keep document order in a list stored under
        /// listRangeMapItems.
        /// </summary>
        private void ParseRangeMap(XElement xParam, Dictionary<string, object> parmsDictionary)
        {
            var parmsList = new List<RangeMapItem>();

            // Get all the child elements corresponding to all parameter values
            string childXpath = "*";

            var xmlMapValues = xParam.XPathSelectElements(childXpath, xparamsDoc.NsMgr);

            foreach (XElement xmlEntry in xmlMapValues)
            {
                XElement xml_normalizedValue = xmlEntry.XPathSelectElement("xparam:" + NormalizedValueElement, xparamsDoc.NsMgr);
                XElement xml_minimumValue = xmlEntry.XPathSelectElement("xparam:RawMinimumValue", xparamsDoc.NsMgr);
                XElement xml_maximumValue = xmlEntry.XPathSelectElement("xparam:RawMaximumValue", xparamsDoc.NsMgr);
                RangeMapItem range = new RangeMapItem(xml_normalizedValue.Value, xml_minimumValue.Value, xml_maximumValue.Value);
                parmsList.Add(range);
            }

            parmsDictionary.Add("listRangeMapItems", parmsList);

            // Build RangeMap log string that lists all the normalized->raw pairs expected and save it
            // eg. normal1->raw1 | normal2->raw2 | normal3->raw3

            string mapString = string.Empty;
            foreach (RangeMapItem item in parmsList)
            {
                mapString = mapString + item + " | ";
            }

            log.Debug("    Parameter added: RangeMap");
            log.Debug("    Items = " + mapString);
        }

        /// <summary>
        /// Builds three lookups from the Map's entries, each holding one RawValue and one or more
        /// NormalizedValue children. Example: Raw 1 with Normalized On gives mapNormal[On]=1 and
        /// mapRaw[1]=On, while Raw 2 with Normalized A and B gives only mapRawList[2]=[A, B].
        /// </summary>
        private void ParseMap(XElement xParam, Dictionary<string, object> parmsDictionary)
        {
            var parmsMapNormalToRaw = new Dictionary<string, string>();
            var parmsMapRawToNormal = new Dictionary<string, string>();
            var parmsListMapRaws = new Dictionary<string, List<string>>();

            // Get all the child elements corresponding to all parameter values
            string childXpath = "*";

            var xmlMapValues = xParam.XPathSelectElements(childXpath, xparamsDoc.NsMgr);

            foreach (XElement xmlEntry in xmlMapValues)
            {
                XElement xml_RawValue = xmlEntry.XPathSelectElement("xparam:" + RawValueElement, xparamsDoc.NsMgr);
                var xml_NormalizedValueElements = xmlEntry.XPathSelectElements("xparam:" + NormalizedValueElement, xparamsDoc.NsMgr);

                // An entry with more than one normalized value goes only to the list map, keyed by
                // its raw value.
                if (xml_NormalizedValueElements.Count() > 1)
                {
                    var xml_NormalizedValues = new List<string>();
                    foreach (XElement xml_NormalizedValue in xml_NormalizedValueElements)
                    {
                        xml_NormalizedValues.Add(xml_NormalizedValue.Value);
                    }
                    parmsListMapRaws.Add(xml_RawValue.Value, xml_NormalizedValues);
                }
                else
                {
                    XElement xml_NormalizedValue = xmlEntry.XPathSelectElement("xparam:" + NormalizedValueElement, xparamsDoc.NsMgr);

                    // ExcludeKey on NormalizedValue keeps the pair out of normal-to-raw, and
                    // ExcludeKey on RawValue keeps it out of raw-to-normal. Because Add throws on
                    // duplicate keys, these flags let two entries share a value. Example: 1->On
                    // and 1->Yes with ExcludeKey on the second RawValue keep mapRaw[1]=On while
                    // mapNormal holds both.
                    XAttribute excludeKeyAttribute = xml_NormalizedValue.Attribute(this.xparamNamespaceUri + "ExcludeKey");
                    XAttribute excludeValueAttribute = xml_RawValue.Attribute(this.xparamNamespaceUri + "ExcludeKey");

                    if (excludeKeyAttribute == null || !Convert.ToBoolean(excludeKeyAttribute.Value)) // no attribute means normalized value is included as key (default)
                    {
                        parmsMapNormalToRaw.Add(xml_NormalizedValue.Value, xml_RawValue.Value);
                    }

                    if (excludeValueAttribute == null || !Convert.ToBoolean(excludeValueAttribute.Value)) // no attribute means raw value is included as value (default)
                    {
                        parmsMapRawToNormal.Add(xml_RawValue.Value, xml_NormalizedValue.Value);
                    }
                }
            }

            // These fixed keys are what readers such as GetPossibleValuesFromParameter look up
            // afterwards.
            parmsDictionary.Add("mapNormal", parmsMapNormalToRaw);
            parmsDictionary.Add("mapRaw", parmsMapRawToNormal);
            parmsDictionary.Add("mapRawList", parmsListMapRaws);

            // Build Normal and Raw log strings that list all the normal->raw or raw->normal pairs expected and save it
            // eg. normal1->raw1 | normal2->raw2 | normal3->raw3

            log.Debug("    Parameter added: Map");

            string normalKeyList = string.Empty;
            string normalValueList = string.Empty;
            // Keys and values are appended in the same pass, so position n in the logged key list
            // matches position n in the value list.
            foreach (KeyValuePair<string, string> pair in parmsMapNormalToRaw)
            {
                normalKeyList = normalKeyList + pair.Key + " | ";
                normalValueList = normalValueList + pair.Value + " | ";
            }
            log.Debug("      Normal keys:   " + normalKeyList);
            log.Debug("      Normal values: " + normalValueList);

            normalKeyList = string.Empty;
            normalValueList = string.Empty;
            foreach (KeyValuePair<string, string> pair in parmsMapRawToNormal)
            {
                normalKeyList = normalKeyList + pair.Key + " | ";
                normalValueList = normalValueList + pair.Value + " | ";
            }
            log.Debug("      Raw keys:      " + normalKeyList);
            log.Debug("      Raw values:    " + normalValueList);
        }

        #region Parsed values

        // xml file roots

        public const string XFormXml = "XForm.xml";
        public const string XFormSchema = "XFormTypes.xsd";

        public const string XParamXml = "XFormParams.xml";
        public const string XParamSchema = "XFormParameterTypes.xsd";

        public const string PackageDocumentXml = "PackageDocumentDescriptions.xml";
        public const string PackageDocumentSchema = "EapCommonXml.xsd";

        // XForm and XParam Parser Constants
        public const string PipelineInputsElement = "PipelineInputs";
        public const string ParametersElement = "Parameters";
        public const string ParameterElement = "Parameter";
        public const string PipelineReferenceElement = "PipelineReference";
        public const string ParameterReferenceElement = "ParameterReference";
        public const string ParameterListElement = "ParameterList";
        public const string MapElement = "Map";
        public const string NormalizedValueElement = "NormalizedValue";
        public const string RawValueElement = "RawValue";
        public const string RangeMapElement = "RangeMap";
        public const string ValueListElement = "ValueList";
        public const string ValueElement = "Value";
        public const string ValueRangeElement = "ValueRange";
        public const string MinimumValueElement = "MinimumValue";
        public const string MaximumValueElement = "MaximumValue";
        public const string IdAttribute = "Id";
        public const string NameAttribute = "Name";
        public const string LabelAttribute = "Label";
        public const string IgnoreExceptionsAttribute = "IgnoreExceptions";

        // XForms Parser Constants
        public const string TransformEngineObjectsElement = "TransformEngineObjects";
        public const string TransformsElement = "Transforms";
        public const string TransformElement = "Transform";
        public const string TransformReferenceElement = "TransformReference";
        public const string ConfigItemReferenceElement = "ConfigItemReference";

        public const string RequestOperationAttribute = "RequestOperation";
        public const string XFormIdAttribute = "XFormId";
        public const string XFormOperand = "Operand";
        public const string XFormReferenceElement = "XFormReference";
        public const string PackageReferenceElement = "Hint";

        // eap core object graph xml documents

        private readonly EapXDocument xformDoc;
        private readonly EapXDocument xparamsDoc;

        private readonly XNamespace xformNamespaceUri;
        private readonly XNamespace xparamNamespaceUri;

        private readonly XPathBuilder xformBuilder;
        private readonly XPathBuilder xparamBuilder;

        #endregion


    }
}
