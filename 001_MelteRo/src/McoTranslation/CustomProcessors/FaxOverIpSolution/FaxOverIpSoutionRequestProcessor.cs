/*
 * On Get requests for a SIP server item, replaces the "SecurityPassword" MCO in the request with
 * the matching password status MCO from the EnterpriseMfp catalog. The request therefore carries
 * the status item instead of the password item. Process always returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using McoTranslation.Message;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.FaxOverIpSolution
{
    public class FaxOverIpSoutionRequestProcessor : McoRequestProcessor
    {
        public FaxOverIpSoutionRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            if (mcoRequest.RequestOperationType == RequestOperationType.Get)
            {
                string pwdType = null, pwdStatus = null;
                // The primary and secondary servers use the same password item name, but each maps
                // to its own status item.
                if (mcoName == "PrimarySipServer")
                {
                    pwdType = "SecurityPassword";
                    pwdStatus = "PrimarySipSecurityPasswordStatus";
                }
                else if (mcoName == "SecondarySipServer")
                {
                    pwdType = "SecurityPassword";
                    pwdStatus = "SecondarySipSecurityPasswordStatus";
                }
                var pwdMco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals(pwdType));
                var mco = McoHelper.GetMcos(MCFamily.EnterpriseMfp).FirstOrDefault(m=>m.Name.Equals(pwdStatus));
                // The status MCO is added before the password MCO is removed.
                // FaxOverIpSolutionResponseProcessor later nests the returned status under the
                // server entry.
                McoRequest.AddMco(mco);
                mcoRequest.mcos.Remove(pwdMco);
            }
            return true;
        }
    }
}
