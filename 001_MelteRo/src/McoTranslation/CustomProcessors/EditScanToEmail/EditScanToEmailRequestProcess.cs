/*
 * On Set requests, turns each ResourceURI inside the "EditScanToEmail" MCO into an email
 * predefined-job path. Other operation types are left alone, and Process always returns true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using MelteRo;
using EapNetworkLib;

namespace McoTranslation.CustomProcessors.EditScanToEmail
{
    public class EditScanToEmailRequestProcess : McoRequestProcessor
    {
        public EditScanToEmailRequestProcess(McoDeviceRequest mcoRequest, RequestOperationType operationType)
          : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                // Edit resource URI
                Collection<List<Mco>> mcocollection = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("EditScanToEmail")).Value as Collection<List<Mco>>;
                string jobName = string.Empty;
                // The value is expected to be a collection of per-job MCO lists. Each ResourceURI
                // is prefixed in place: for example, "Job1" becomes
                // "/DevMgmt/Email/PredefinedJobs/Job1". Running this twice would prefix the value
                // twice.
                foreach (var item in mcocollection)
                {
                    foreach (var mco in item)
                    {
                        if (mco.Name.Equals("ResourceURI"))
                        {
                            jobName = mco.Value.ToString();
                            mco.Value = "/DevMgmt/Email/PredefinedJobs/" + jobName;
                        }
                    }
                }
            }
            return true;
        }
    }
}
