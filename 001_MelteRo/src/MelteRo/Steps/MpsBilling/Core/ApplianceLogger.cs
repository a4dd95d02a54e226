/*
 * Writes debug entries to the MPS billing log, tagged with a short class name taken at
 * construction; exceptions are written as their ToString text.
 */
using System;

namespace MelteRo.Steps.MpsBilling.Core
{
    public class ApplianceLogger
    {

        public const String DateFormatTimeMinAmPm = "M/d/yy hh:mm tt";

        private readonly string className;

        public void Log(String message)
        {
            EapNetworkLib.EapLog.EapMpsBillingLog.Debug("src=" + className + " message=" + message);
        }
        
        public void Log(Exception throwable)
        {
            Log(throwable.ToString());
        }

        public ApplianceLogger(Type classType)
        {
            String fullName = classType.FullName;
            // Keeps the text after the last dot, so A.B.Meter gives Meter, while a name without a
            // dot gives pos 0 and the whole name.
            int pos = fullName.LastIndexOf('.') + 1;
            String classname = fullName.Substring(pos, fullName.Length - pos);
            className = classname;
        }
        
    }
    
}
