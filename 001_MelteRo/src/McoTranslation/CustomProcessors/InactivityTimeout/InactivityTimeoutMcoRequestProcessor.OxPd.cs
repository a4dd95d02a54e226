/*
 * On Set requests, multiplies the "InactivityTimeout" value by 1000 before it is sent: for
 * example, 60 becomes 60000. InactivityTimeoutMcoResponseProcessorForOz divides the value back. A
 * missing item or a non-numeric value makes Process return false.
 */
using System;
using System.Globalization;
using System.Linq;
using McoTranslation.Message;
using MelteRo;
using McoCommonLib.MCObjectModel;

namespace  McoTranslation.CustomProcessors.InactivityTimeout
{
    public class InactivityTimeoutMcoRequestProcessorForOz : McoRequestProcessor
    {
        public InactivityTimeoutMcoRequestProcessorForOz(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            try
            {
                if (operationType == RequestOperationType.Set)
                {
                    var temp = mcoRequest.Mcos.FirstOrDefault(i => i.Name.Equals("InactivityTimeout"));
                    // The scaled value is stored as an int rather than a string.
                    temp.Value = Convert.ToInt32(temp.Value, CultureInfo.InvariantCulture)*1000;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
