/*
 * Divides the "InactivityTimeout" response value by 1000 and stores the result as a string, which
 * reverses the request-side scaling. It runs for every operation type. A missing item or a
 * non-numeric value makes Process return false.
 */
using System;
using System.Linq;
using System.Globalization;
using McoTranslation.Message;
using MelteRo;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.CustomProcessors.InactivityTimeout
{
    internal class InactivityTimeoutMcoResponseProcessorForOz : McoResponseProcessor
    {
        public InactivityTimeoutMcoResponseProcessorForOz(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            try
            {
                Mco temp= mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "InactivityTimeout");
                // Integer division drops any remainder: for example, 1500 becomes "1" and 999
                // becomes "0".
                temp.Value = (Convert.ToInt32(temp.Value, CultureInfo.InvariantCulture) / 1000).ToString();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        
    }
}
