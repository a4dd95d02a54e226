/*
 * Turns a TLS bitmask read from the device into the name of the lowest or highest enabled TLS
 * version. The mask comes from the pipeline parameter ValueFromDevice and is matched against the
 * bit combinations listed below. The Operand then picks whether the minimum or the maximum name
 * becomes the step result. The step returns true in every case, even when no mask was recognised
 * and the result is null.
 */
using System;
using System.Linq;
using MelteRo.Pipes;
using EapNetworkLib;

namespace MelteRo.Steps
{
    class PipelineStepGetTlsProtocol : PipelineStep
    {
        /// <summary>
        /// These exact strings are the step results; PipelineStepSelectTlsProtocol declares the
        /// same four names and compares its incoming value against them.
        /// </summary>
        internal const string Tls10 = "Tls10";
        internal const string Tls11 = "Tls11";
        internal const string Tls12 = "Tls12";
        internal const string Tls13 = "Tls13";
        protected override bool Execute(out object stepResult)
        {
            /* X - minVersion of Tls enabled , Y - maxVersion of Tls enabled
               DeviceValue given in order X Y.
               >> Base values as follows
               TLS 1.0: 2^1 = 2
               TLS 1.1: 2^2 = 4
               TLS 1.2: 2^3 = 8
               TLS 1.3: 2^4 = 16
           */
            stepResult = null;
            Log.Debug("Finding minimum/maximum TLS version enabled from the Integer returned from OID(.1.3.6.1.4.1.11.2.4.3.20.58.0)");
            object deviceValue;
            // A missing parameter leaves deviceValue null, so the null-conditional ToString hands
            // null to TryParse.
            Pipeline.Parameters.TryGetValue("ValueFromDevice", out deviceValue);
            int minTlsVersion;
            // A failed parse leaves the variable at 0, which no case matches, so both names stay
            // null. Despite its name, the variable holds the whole mask and not only a minimum.
            int.TryParse(deviceValue?.ToString(), out minTlsVersion);

            string strminTlsVersion = null;
            string strmaxTlsVersion = null;

            // Each case is a sum of enabled version bits: the lowest set bit gives the minimum and
            // the highest gives the maximum. For example 14 = 2 + 4 + 8 gives Tls10 to Tls12, and
            // 10 = 2 + 8 also gives Tls10 to Tls12 although the TLS 1.1 bit is clear.
            switch (minTlsVersion)
            {
                case 2:
                    {
                        strminTlsVersion = Tls10;
                        strmaxTlsVersion = Tls10;
                        break;
                    }
                case 4:
                    {
                        strminTlsVersion = Tls11;
                        strmaxTlsVersion = Tls11;
                        break;
                    }
                case 8:
                    {
                        strminTlsVersion = Tls12;
                        strmaxTlsVersion = Tls12;
                        break;
                    }
                case 16:
                    {
                        strminTlsVersion = Tls13;
                        strmaxTlsVersion = Tls13;
                        break;
                    }
                case 6:
                    {
                        strminTlsVersion = Tls10;
                        strmaxTlsVersion = Tls11;
                        break;
                    }
                case 10:
                case 14:
                    {
                        strminTlsVersion = Tls10;
                        strmaxTlsVersion = Tls12;
                        break;
                    }
                case 12:
                    {
                        strminTlsVersion = Tls11;
                        strmaxTlsVersion = Tls12;
                        break;
                    }
                // Every mask containing both the 2 bit and the 16 bit lands here, whichever middle
                // bits are set.
                case 18:
                case 22:
                case 26:
                case 30:
                    {
                        strminTlsVersion = Tls10;
                        strmaxTlsVersion = Tls13;
                        break;
                    }
                case 20:
                case 28:
                    {
                        strminTlsVersion = Tls11;
                        strmaxTlsVersion = Tls13;
                        break;
                    }
                case 24:
                    {
                        strminTlsVersion = Tls12;
                        strmaxTlsVersion = Tls13;
                        break;
                    }
            }

            // An Operand other than these two leaves stepResult null, as does any mask value not
            // listed in the switch.
            if (Operand.Equals("MinTlsVersion"))
            {
                stepResult = strminTlsVersion;
            }
            else if (Operand.Equals("MaxTlsVersion"))
            {
                stepResult = strmaxTlsVersion;
            }
            return true;
        }
    }
}
