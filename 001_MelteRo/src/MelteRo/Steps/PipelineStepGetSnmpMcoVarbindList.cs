/*
 * Builds the SNMP varbind list for one group of config item requests. Execute takes the request
 * list from McoItems and keeps the requests whose metadata Identifier.Ticket equals the value of
 * the parameter that listForEachItemValue names, skipping failed ones. Each simple item adds one
 * SnmpSetting. Each complex item is wrapped in an Mco and walked recursively by
 * GetComplexMcoDetails, which derives child OIDs through RetrieveOid. All settings go into one
 * shared list, which becomes the step result.
 */
#region

using System.Collections.Generic;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using ValueType = McoCommonLib.MCObjectModel.ValueType;
using EapNetworkLib;
using System;

#endregion

namespace MelteRo.Steps
{
    /// <summary>
    /// This class is responsible for creating a SNMP varbind list required by SetConfigItem and GetConfigItem
    /// </summary>
    internal class PipelineStepGetSnmpMcoVarbindList : PipelineStep
    {
        /// <summary>
        /// This method creates a SNMP VarbindList..
        /// </summary>
        /// <param name="stepResult">Returns a SNMP varbind list.</param>
        /// <returns> Returns a bool indicating that the varbind list is generated.</returns>
        protected override bool Execute(out object stepResult)
        {
            object mcoConfigItems;
            // McoItems must hold a List<ConfigItemRequest>. If it is absent the list is null and
            // the Where call below throws ArgumentNullException.
            Pipeline.Parameters.TryGetValue("McoItems", out mcoConfigItems);
            
            object listForEachItemValueObject;
            Pipeline.Parameters.TryGetValue("listForEachItemValue", out listForEachItemValueObject);
           
            //Getting the value of the parameter named by listForEachItemValue
            object valueObject;
            // This is a two-level lookup: listForEachItemValue holds the name of another
            // parameter, and that parameter's value is the group name compared below.
            Pipeline.Parameters.TryGetValue((string)listForEachItemValueObject, out valueObject);

            var mcoConfigItemRequestList = (List<ConfigItemRequest>)mcoConfigItems;
            string groupName = (string)valueObject;

            //Filtering ConfigItemRequests based on the identity group. Each group has the same value for the suplied items(listForEachItemValue)
            var filteredConfigItemRequestList = mcoConfigItemRequestList.Where(cir => ((McoMetadata)cir.ConfigItem.Parameters["McoMetadata"]).Identifier.Ticket == groupName);
            List<SnmpSetting> varbindList = new List<SnmpSetting>();
            foreach (ConfigItemRequest configItemRequest in filteredConfigItemRequestList)
            {
                // in case ConfigItemRequest has failed
                if (configItemRequest.Response.Result == McoResultCode.Failed) { continue; } 
                configItemRequest.ConfigItem.Parameters.TryGetValue("McoMetadata", out object metadata); // contains a lot of information about the ConfigItem

                //Getting the RootElement of ConfigItem Xml and SubOidParent in case of complex
                configItemRequest.ConfigItem.Parameters.TryGetValue("IsComplex", out object isComplex);
                configItemRequest.ConfigItem.Parameters.TryGetValue("SubMcoHierarchy", out object SubMcoHierarchy);
                McoMetadata mcoMetadata = (McoMetadata)metadata;
                var mcoValueType = (ValueType)mcoMetadata.Capabilities["ValueType"];

                if (!mcoMetadata.Capabilities.TryGetValue("DeviceValueType", out object devicevalue_type)) // without a DeviceValueType, default to OctetString
                {
                    devicevalue_type = "OctetString";
                }

                // IsComplex may be a bool or a string such as "true", and Convert.ToBoolean throws
                // FormatException for other text. GetComplexMcoDetails expects the wrapped Mco's
                // Value to be a List<Mco>.
                if (isComplex != null && Convert.ToBoolean(isComplex))
                {
                    Mco mco = new Mco(configItemRequest.ConfigItem.ConfigItemId, SubMcoHierarchy, McoType.Complex) { Metadata = mcoMetadata };
                    // The item's device value type is passed down and used for every child
                    // varbind, because the children's own metadata is never read for it.
                    GetComplexMcoDetails(mco, devicevalue_type, varbindList);
                }
                else
                {
                    //populate the oid from the metadata identifier
                    string oid = mcoMetadata.Identifier.Id;
                    string deviceValueType = (string)devicevalue_type;

                    //add the oid to device connection to SNMP varbind list
                    SnmpSetting snmpSetting = NetworkManager.CreateSnmpSetting(Pipeline, oid, deviceValueType);
                    varbindList.Add(snmpSetting);
                }

            }

            // Returns true even when every request was filtered out or had failed, in which case
            // the list is empty.
            stepResult = varbindList;
            Log.DebugFormat("  PipelineStep #{0} GetSnmpMcoVarbindList complete. ", Pipeline.ExecuteNextOrderNumber);
            return true;
        }

        /// <summary>
        /// Walks the children of mco and appends their settings to varbindList. A simple child gets
        /// an OID relative to mco: it is read with SnmpGetNext when mco is a McoCollection or
        /// McoCollectionSet, with the default operation when it is a McoSet, and not at all for
        /// other parent value types. A complex child is handled according to its own value type.
        /// </summary>
        private void GetComplexMcoDetails(Mco mco, Object deviceValueTypeObject, List<SnmpSetting> varbindList)
        {
            List<Mco> mcoList = mco.Value as List<Mco>;
            var valueType = (ValueType)mco.Metadata.Capabilities["ValueType"];
            foreach (Mco mcoItem in mcoList)
            {
                var subMcoValueType = (ValueType)mcoItem.Metadata.Capabilities["ValueType"];
                if (mcoItem.Type == McoType.Complex)
                {
                    // McoCollection and McoCollectionSet children are handled the same way. Their
                    // simple members get SnmpGetNext OIDs relative to the child, and nested
                    // complex members recurse with themselves as parent.
                    if (subMcoValueType == ValueType.McoCollection)
                    {
                        foreach (var submco in mcoItem.Value as List<Mco>)
                        {
                            
                            // Recursion passes submco as the new parent, so submco's own value
                            // type decides how its simple children are read.
                            if (submco.Type != McoType.Simple)
                            {
                                GetComplexMcoDetails(submco, deviceValueTypeObject, varbindList);
                            }
                            else
                            {
                                string submco_oid = RetrieveOid(mcoItem.Metadata.Identifier.Id, submco);
                                // A member whose resolved OID is NoIdentifier adds no varbind.
                                // This happens when the member's own id is NoIdentifier and it is
                                // not appended to a parent id.
                                if (submco_oid != "NoIdentifier")
                                {
                                    string deviceValueType = (string)deviceValueTypeObject;
                                    SnmpSetting snmpSetting = NetworkManager.CreateSnmpSetting(Pipeline, submco_oid, deviceValueType, null, null, SnmpGetOperationType.SnmpGetNext);
                                    varbindList.Add(snmpSetting);
                                }
                                
                            }
                        }
                    }
                    else if (subMcoValueType == ValueType.McoCollectionSet)
                    {
                        foreach (var submco in mcoItem.Value as List<Mco>)
                        {
                            
                            if (submco.Type != McoType.Simple)
                            {
                                GetComplexMcoDetails(submco, deviceValueTypeObject, varbindList);
                            }
                            else
                            {
                                string submco_oid = RetrieveOid(mcoItem.Metadata.Identifier.Id, submco);
                                if (submco_oid != "NoIdentifier")
                                {
                                    string deviceValueType = (string)deviceValueTypeObject;
                                    SnmpSetting snmpSetting = NetworkManager.CreateSnmpSetting(Pipeline, submco_oid, deviceValueType, null, null, SnmpGetOperationType.SnmpGetNext);
                                    varbindList.Add(snmpSetting);
                                }

                            }
                        }
                    }
                    else if(subMcoValueType == ValueType.McoSet)
                    {
                        GetComplexMcoDetails(mcoItem, deviceValueTypeObject, varbindList);
                    }
                }
                else
                {
                    string oid = RetrieveOid(mco.Metadata.Identifier.Id, mcoItem);
                    if (oid != "NoIdentifier")
                    {
                        string deviceValueType = (string)deviceValueTypeObject;
                        if (valueType == ValueType.McoCollection || valueType == ValueType.McoCollectionSet)
                        {
                            SnmpSetting snmpSetting = NetworkManager.CreateSnmpSetting(Pipeline, oid, deviceValueType, null, null, SnmpGetOperationType.SnmpGetNext);
                            varbindList.Add(snmpSetting);
                        }
                        else if (valueType == ValueType.McoSet)
                        {
                            SnmpSetting snmpSetting = NetworkManager.CreateSnmpSetting(Pipeline, oid, deviceValueType);
                            varbindList.Add(snmpSetting);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Joins a relative child id onto the parent's id with a dot, so parent 1.2.3 and relative
        /// 4 give 1.2.3.4. When the child is absolute, or the parent is NoIdentifier, the child's
        /// id is used alone.
        /// </summary>
        private string RetrieveOid(string parentoid, Mco submco)
        {
            
            string oid = null;
            bool IsRelative = submco.Metadata.Identifier.Relative;
            string subid = submco.Metadata.Identifier.Id;
            if (IsRelative && parentoid != "NoIdentifier")
            {
                oid = string.Format("{0}.{1}", parentoid, subid);
            }
            else
            {
                oid = submco.Metadata.Identifier.Id;
            }
            return oid;
        }

    }
}
