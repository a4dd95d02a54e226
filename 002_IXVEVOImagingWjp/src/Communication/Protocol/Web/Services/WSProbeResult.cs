#region Namespaces
using System;
using System.Xml;
using System.Xml.XPath;
#endregion

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services
{
    /// <summary>
    /// Represents a result from a probe operation
    /// </summary>
    public class WSProbeResult
    {
        bool    isValid;        // Result is from a valid device
        bool    isProxied;      // Result was obtained through WDP proxy
        bool    isHPDevice;     // Result is from IXVEVO device
        bool    isLEDMDevice;   // Result is from an LEDM Device
        XmlDocument originalProbeMatch; // Original ProbeMatch as returned from Device (or proxy)
        XmlDocument adaptedProbeMatch;  // Probe Match updated with adapted information (like ProbeMatch + GET)

        // Timing measurements
        TimeSpan    probeTime;      // Duration of probe call alone
        /// <summary>
        /// ProbeTime and AdaptTime are never set in the constructor and stay TimeSpan.Zero until
        /// assigned.
        /// </summary>
        TimeSpan    adaptTime;      // Duration of adaption (GETs)

        public WSProbeResult()
        {
            this.isValid = false;
            this.isHPDevice = false;
            this.isLEDMDevice = false;
            this.isProxied = false;
            this.originalProbeMatch = null;
            this.adaptedProbeMatch = null;
        }

        /// <summary>
        /// Returns a IXPathNavigable of the ProbeMatch document
        /// </summary>
        public IXPathNavigable ProbeMatchIXPathNavigable
        {
            get
            {
                // Null when neither document is set, so callers must check before navigating.
                IXPathNavigable ixPath = null;

                // Usually return the adapated information
                if (adaptedProbeMatch != null)
                {
                    // Adapted data wins over the original whenever both exist; the original is
                    // only a fallback.
                    ixPath = adaptedProbeMatch.DocumentElement;
                }
                else if (originalProbeMatch != null)
                {
                    ixPath = originalProbeMatch.DocumentElement;
                }

                return ixPath;
            }
        }

        public XmlDocument OriginalProbeMatch
        {
            get { return originalProbeMatch; }
            set { originalProbeMatch = value; }
        }

        public XmlDocument AdaptedProbeMatch
        {
            get { return adaptedProbeMatch; }
            set { adaptedProbeMatch = value; }
        }

        /// <summary>
        /// Indicates the ProbeMatch was valid
        /// </summary>
        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }

        public bool IsProxied
        {
            get { return isProxied; }
            set { isProxied = value; }
        }

        public bool IsHPDevice
        {
            get { return isHPDevice; }
            set { isHPDevice = value; }
        }

        public bool IsLEDMDevice
        {
            get { return isLEDMDevice; }
            set { isLEDMDevice = value; }
        }

        /// <summary>
        /// Amount of time spent in the WS.Probe function
        /// </summary>
        public TimeSpan ProbeTime
        {
            get { return probeTime; }
            set { probeTime = value; }
        }

        /// <summary>
        /// Amount of time spent to adapting (GETs)
        /// </summary>
        public TimeSpan AdaptTime
        {
            get { return adaptTime; }
            set { adaptTime = value; }
        }
    }
}
