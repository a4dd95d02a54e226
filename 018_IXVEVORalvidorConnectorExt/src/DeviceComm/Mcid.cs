using System;
using MelteRo.Binding;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Utility;

#pragma warning disable 1591  // disable warning CS1591. Do not require user documentation in comments
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Parsed form of a management contract id such as "MCT:VL1|MCL:AD0|MCV:1000000.1". Fields are
    /// separated by '|' in the fixed order type, level, version, and each field is "key:value".
    /// </summary>
    public class Mcid
    {
        public string MCType { get; set; }

        public string MCLevel { get; set; }

        public Version MCVersion { get; set; }

        /// <summary>
        /// Create an object from given MCID string
        /// </summary>
        /// <param name="mcid">MCID string: MCT:VL1|MCL:AD0|MCV:1000000.1</param>
        public Mcid(string mcid)
        {
            // Every failure after this point surfaces as ArgumentOutOfRangeException, including
            // too few '|' or ':' pieces, which become IndexOutOfRangeException and are wrapped
            // below.
            Guard.ArgumentNotNullOrEmpty(mcid, "mcid");

            try
            {
                // MCType
                if (mcid.Split(new char[] { '|' })[0].Split(new char[] { ':' })[0].Trim().ToUpperInvariant().StartsWith("MCT", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Only the second ':' piece is used, so any text after a further ':' in the
                    // field is ignored.
                    MCType = mcid.Split(new char[] { '|' })[0].Split(new char[] { ':' })[1].Trim();
                    // Enum.IsDefined is case-sensitive and also accepts numeric strings only if
                    // they match by name, so the value must be spelled exactly like a member name.
                    if (string.IsNullOrEmpty(MCType) || !Enum.IsDefined(typeof(ManagementContractType), MCType))
                    {
                        throw new ArgumentOutOfRangeException("mcid", "MCID " + mcid + " does not contain with valid MCType.");
                    }
                }
                else
                {
                    throw new ArgumentOutOfRangeException("mcid", "MCID " + mcid + " does not start with valid MCType.");
                }

                //MCLevel
                if (mcid.Split(new char[] { '|' })[1].Split(new char[] { ':' })[0].Trim().ToUpperInvariant().StartsWith("MCL", StringComparison.CurrentCultureIgnoreCase))
                {
                    MCLevel = mcid.Split(new char[] { '|' })[1].Split(new char[] { ':' })[1].Trim();
                    if (string.IsNullOrEmpty(MCLevel) || !Enum.IsDefined(typeof(ManagementContractLevel), MCLevel))
                    {
                        throw new ArgumentOutOfRangeException("mcid", "MCID " + mcid + " does not contain with valid MCLevel.");
                    }
                }
                else
                {
                    throw new ArgumentOutOfRangeException("mcid", "MCID " + mcid + " does not contain valid MCLevel.");
                }

                //MCVersion
                if (mcid.Split(new char[] { '|' })[2].Split(new char[] { ':' })[0].Trim().ToUpperInvariant().StartsWith("MCV", StringComparison.CurrentCultureIgnoreCase))
                {
                    var version = mcid.Split(new char[] { '|' })[2].Split(new char[] { ':' })[1].Trim();
                    // An unparsable version does not throw here; it becomes 0.0. For example
                    // "MCV:abc" parses with MCVersion 0.0.
                    MCVersion = GetMcidVersion(version, useNullAsDefault: false);
                }
                else
                {
                    throw new ArgumentOutOfRangeException("mcid", "MCID " + mcid + " does not contain valid MCVersion.");
                }
            }
            catch (IndexOutOfRangeException exception)
            {
                throw new ArgumentOutOfRangeException("mcid", "MCID " + mcid + " parsing error: " + exception.Message);
            }
        }

        public override string ToString()
        {
            return string.Format("MCType:{0}|MCLevel:{1}|MCVersion:{2}", MCType, MCLevel, MCVersion);
        }

        /// <summary>
        /// The lenient overload returns null instead of 0.0 for bad input.
        /// </summary>
        public static Version GetMcidVersion(string version)
        {
            return GetMcidVersion(version, useNullAsDefault: true);
        }

        /// <summary>
        /// Accepts "major" or "major.minor" only. "5" gives 5.0, "1000000.1" gives 1000000.1, and
        /// "1.1.1" or any non-integer part gives the fallback. Negative parts pass TryParse, but
        /// the Version constructor then throws ArgumentOutOfRangeException.
        /// </summary>
        public static Version GetMcidVersion(string version, bool useNullAsDefault)
        {
            if (string.IsNullOrEmpty(version))
            {
                // empty or null version
                return useNullAsDefault ? default(Version) : new Version(0, 0);
            }

            var minorVersionPart = 0;
            var parts = version.Split('.');
            if (parts.Length > 2)
            {
                // like 1.1.1
                return useNullAsDefault ? default(Version) : new Version(0, 0);
            }

            int majorVersionPart;
            if (!int.TryParse(parts[0], out majorVersionPart))
            {
                // invalid version
                return useNullAsDefault ? default(Version) : new Version(0, 0);
            }

            if (parts.Length > 1 && !int.TryParse(parts[1], out minorVersionPart))
            {
                //invalid version
                return useNullAsDefault ? default(Version) : new Version(0, 0);
            }

            return new Version(majorVersionPart, minorVersionPart);
        }

        /// <summary>
        /// Try parse a candidate MCID. Given a valid MCID the instance will be created.
        /// If MCID is null or candidate is invalid, it will not throw an exception. Returns false, and the output mcid will be null.
        /// </summary>
        /// <param name="candidateMcid">Mcid as string</param>
        /// <param name="mcid">created mcid object</param>
        /// <returns>tried parse successfully - completed without exception</returns>
        public static bool TryParse(string candidateMcid, out Mcid mcid)
        {
            mcid = null;
            try
            {
                mcid = new Mcid(candidateMcid);
                return true;
            }
            catch (Exception)
            {
                // Every exception is turned into false, not only parse errors; mcid stays null.
                return false;
            }
        }
    }
}
