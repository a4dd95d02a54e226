/*
 * Builds a snapshot of the local machine's network and proxy settings for the management console.
 * NetworkConfiguration is the entry point. It creates a fresh NetworkInfo and fills the host,
 * domain and instance id from the OS and the registry. The private helpers then supply the subnet
 * mask, gateway, DNS servers, proxy type and time zone. Proxy details come from an encrypted Proxy
 * registry value, which GetData decrypts with the Encryption object the constructor builds from
 * the hashed EncodeVal app setting. Each step logs entry and exit, and failures are logged and
 * rethrown, except a failed read of the Proxy registry value, which is logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using IXVEVO.NordaVo.ManagementConsole.Security;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// Networkinfo class.
    /// </summary>
    public class NetworkInfo
    {
        /// <summary>
        /// Encryption member
        /// </summary>
        private Encryption encryption;

        /// <summary>
        /// Initializes a new instance of the NetworkInfo class.
        /// </summary>
        public NetworkInfo()
        {
            // The key stays empty unless the EncodeVal app setting exists. When it does, the raw
            // setting is passed through Security.Common.Hash, so Encryption receives the hashed
            // form rather than the setting itself.
            var key = string.Empty;
            if (ConfigurationManager.AppSettings["EncodeVal"] != null)
            {
                key = ConfigurationManager.AppSettings["EncodeVal"].ToString();
                key = Security.Common.Hash(key);
            }

            // Built once per instance. GetData depends on this object to decrypt the Proxy
            // registry value read in NetworkConfiguration.
            this.encryption = new Encryption(key);
        }

        /// <summary>
        /// Gets or sets network configuration - id
        /// </summary>
        public int InstanceID { get; set; }

        /// <summary>
        /// Gets or sets Hostname
        /// </summary>
        public string Hostname { get; set; }

        /// <summary>
        /// Gets or sets appliance Ip
        /// </summary>
        public string ApplianceIP { get; set; }

        /// <summary>
        /// Gets or sets fully qualified domain name
        /// </summary>
        public string FullyQualifiedDomainName { get; set; }

        /// <summary>
        /// Gets or sets sub net mask
        /// </summary>
        public string SubnetMask { get; set; }

        /// <summary>
        /// Gets or sets default gate way
        /// </summary>
        public string DefaultGateway { get; set; }

        /// <summary>
        /// Gets or sets search domain
        /// </summary>
        public string SearchDomains { get; set; }

        /// <summary>
        /// Gets or sets primary DNSip address
        /// </summary>
        public string PrimaryDNSIP { get; set; }

        /// <summary>
        /// Gets or sets secondary DNSip address
        /// </summary>
        public string SecondaryDNSIP { get; set; }

        /// <summary>
        /// Gets or sets tertiary DNSip address
        /// </summary>
        public string TertiaryDNSIP { get; set; }

        /// <summary>
        /// Gets or sets web proxy name
        /// </summary>
        public string WebProxyName { get; set; }

        /// <summary>
        /// Gets or sets web proxy port
        /// </summary>
        public string WebProxyPort { get; set; }

        /// <summary>
        /// Gets or sets web proxy user name
        /// </summary>
        public string WebProxyUserName { get; set; }

        /// <summary>
        /// Gets or sets web proxy password
        /// </summary>
        public System.Security.SecureString WebProxyPassword { get; set; }

        /// <summary>
        /// Gets or sets use proxy credentials 
        /// </summary>
        public string UseProxyCred { get; set; }

        /// <summary>
        /// Gets or sets domain user
        /// </summary>
        public string DomainUser { get; set; }

        /// <summary>
        /// Gets or sets proxy type
        /// </summary>
        public string ProxyType { get; set; }

        /// <summary>
        /// Gets or sets MAC Address
        /// </summary>
        public string MACAddress { get; set; }

        /// <summary>
        /// Gets or sets SID
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// Gets or sets timezone
        /// </summary>
        public string Timezone { get; set; }

        /// <summary>
        /// Method to get network configuration.
        /// </summary>
        /// <returns>network configuration object</returns>
        public NetworkInfo NetworkConfiguration()
        {
            // Everything below runs in one try block. Any exception not handled locally is logged
            // under the Error category and rethrown with a bare throw, so callers get either a
            // complete object or the original exception.
            try
            {
                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.FunctionEntryExit,
                    "Begin::NetworkInfo:NetworkConfiguration()");
                // Results go into a new NetworkInfo, not into this instance. This instance only
                // lends its encryption object to GetData, and the new object's constructor reads
                // and hashes EncodeVal again.
                NetworkInfo objNetwork = new NetworkInfo();
                IPAddress ipactive = null, SubnetMask;

                string strDomainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;

                // InstanceID comes from the registry. A blank or whitespace-only value yields 0,
                // while a non-numeric value makes Convert.ToInt32 throw, which fails the whole
                // call.
                string applianceIDValue = RegistryClass.RegClassInstance.GetRegistryFieldValue("InstanceID").Trim();
                if (applianceIDValue != null && applianceIDValue != string.Empty)
                {
                    objNetwork.InstanceID = Convert.ToInt32(applianceIDValue);
                }
                else
                {
                    objNetwork.InstanceID = 0;
                }
                // DomainName is the machine's DNS domain as reported by IPGlobalProperties. When
                // it is empty, SearchDomains is stored as empty.
                if (strDomainName != string.Empty)
                {
                    objNetwork.SearchDomains = strDomainName.Trim();
                }
                else
                {
                    objNetwork.SearchDomains = string.Empty;
                }

                string strHostName = Dns.GetHostName();
                if (strHostName != string.Empty)
                {
                    objNetwork.Hostname = strHostName;
                }
                else
                {
                    objNetwork.Hostname = string.Empty;
                }

                // The FQDN is built only when the host name does not already contain the domain.
                // For example, host srv01 with domain corp.local gives srv01.corp.local. An empty
                // domain is contained in every string, so in that case FullyQualifiedDomainName
                // stays null.
                if (!strHostName.Contains(strDomainName))
                {
                    objNetwork.FullyQualifiedDomainName = strHostName + "." + strDomainName;
                }

                // When no network is available, the address lookup is skipped and only logged,
                // which leaves ipactive null. Execution still continues so the remaining fields
                // get filled.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    NordaVoExceptionAndLogger.Log(
                                     NordavoLogCategory.FunctionEntryExit,
                   "::NetworkInfo:NetworkConfiguration()" + "Network is not available.");
                }
                else
                {
                    IPHostEntry host;
                    // Resolves the local host name and keeps the first IPv4 (InterNetwork) address
                    // in the returned list, passing over IPv6 entries. If there is none, ipactive
                    // stays null.
                    host = Dns.GetHostEntry(Dns.GetHostName());
                    foreach (IPAddress ip in host.AddressList)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ipactive = ip;
                            break;
                        }
                    }
                }

                // ApplianceIP is null, not empty, when no IPv4 address was found.
                if (ipactive != null)
                {
                    objNetwork.ApplianceIP = ipactive.ToString().Trim();
                }
                else
                {
                    objNetwork.ApplianceIP = null;
                }

                // Get Subnet Mask
                SubnetMask = GetSubnetMask(ipactive);
                // GetSubnetMask returns the very IPAddress object it was given when no adapter
                // owns that address. Comparing against ipactive therefore detects the not-found
                // case. That case, and a null input, both leave SubnetMask empty.
                if ((SubnetMask != null) && (SubnetMask != ipactive))
                {
                    objNetwork.SubnetMask = SubnetMask.ToString().Trim();
                }
                else
                {
                    objNetwork.SubnetMask = string.Empty;
                }

                // Get GateWay Address
                IPAddress getway = DisplayGatewayAddresses();
                // DefaultGateway is left null when no adapter reports a gateway.
                if (getway != null)
                {
                    objNetwork.DefaultGateway = getway.ToString().Trim();
                }

                // Get Primary and Secondary,Tertiary DNS Address
                List<string> dnsadress = GetDnsAdress();
                if (dnsadress.Count > 0)
                {
                    objNetwork.PrimaryDNSIP = string.Empty;
                    objNetwork.SecondaryDNSIP = string.Empty;
                    objNetwork.TertiaryDNSIP = string.Empty;
                    if (dnsadress.Count == 1)
                    {
                        if (dnsadress[0] != null)
                        {
                            objNetwork.PrimaryDNSIP = dnsadress[0];
                        }
                    }
                    else if (dnsadress.Count == 2)
                    {
                        if (dnsadress[0] != null)
                        {
                            objNetwork.PrimaryDNSIP = dnsadress[0];
                        }

                        if (dnsadress[1] != null)
                        {
                            objNetwork.SecondaryDNSIP = dnsadress[1];
                        }
                    }
                    else if (dnsadress.Count >= 3)
                    {
                        if (dnsadress[0] != null)
                        {
                            objNetwork.PrimaryDNSIP = dnsadress[0];
                        }

                        if (dnsadress[1] != null)
                        {
                            objNetwork.SecondaryDNSIP = dnsadress[1];
                        }

                        if (dnsadress[2] != null)
                        {
                            objNetwork.TertiaryDNSIP = dnsadress[2];
                        }
                    }
                }

                // A failure reading the Proxy registry value is logged and swallowed. The proxy
                // fields then stay unset instead of aborting the snapshot.
                var result = string.Empty;
                try
                {
                    result = RegistryClass.RegClassInstance.GetRegistryFieldValue("Proxy");
                }
                catch (Exception ex)
                {
                    NordaVoExceptionAndLogger.Log(
                                        NordavoLogCategory.Error,
                        "Exception::NetworkInfo:AddProxyCredentials():" + ex.Message);
                }

                if (!string.IsNullOrEmpty(result))
                {
                    if (!string.IsNullOrEmpty(result))
                    {
                        // The stored value is encrypted, so GetData decrypts it first, and CRLF
                        // pairs are stripped before the text is parsed as XML.
                        result = GetData(result);
                        result = result.Replace("\r\n", string.Empty);
                    }

                    string proxyAddress = string.Empty;
                    string proxyPort = string.Empty;
                    string useProxyCred = "N";
                    string Userid = string.Empty;

                    // Each query collects element values by tag name anywhere in the document.
                    // Only the first match of each is used below. A missing element falls back to
                    // empty, or to N for USECRED.
                    var doc = XDocument.Parse(result.Trim());
                    var getDefaultProxy = from Default in doc.Descendants("USEDEFAULT")
                                          select Default.Value.ToString();

                    var address = from add in doc.Descendants("ADDRESS")
                                  select add.Value.ToString();

                    var port = from add in doc.Descendants("PORT")
                               select add.Value.ToString();

                    var credentials = from add in doc.Descendants("USECRED")
                                      select add.Value.ToString();

                    var userid = from add in doc.Descendants("USER")
                                 select add.Value.ToString();

                    if (getDefaultProxy.Count() > 0)
                    {
                        string get = getDefaultProxy.First().ToString();
                    }

                    proxyAddress = address.Count() > 0 ? address.First().ToString() : string.Empty;

                    proxyPort = port.Count() > 0 ? port.First().ToString() : string.Empty;

                    useProxyCred = credentials.Count() > 0 ? credentials.First().ToString() : "N";

                    Userid = userid.Count() > 0 ? userid.First().ToString() : string.Empty;

                    // An empty or missing ADDRESS is reported as the proxy name Default.
                    if (proxyAddress == string.Empty)
                    {
                        objNetwork.WebProxyName = "Default";
                    }
                    else
                    {
                        objNetwork.WebProxyName = proxyAddress;
                    }

                    // The port is copied as text, with no numeric check, and is empty when PORT is
                    // missing.
                    objNetwork.WebProxyPort = proxyPort;

                    // Only Y, in either case, maps to Yes. Any other USECRED value, including the
                    // N fallback, maps to No.
                    switch (useProxyCred.ToUpper())
                    {
                        case "Y":
                            objNetwork.UseProxyCred = "Yes";
                            break;
                        default:
                            objNetwork.UseProxyCred = "No";
                            break;
                    }
                    // ProxyType comes from bitsadmin output, not from the registry XML. It is only
                    // looked up when a Proxy registry value exists.
                    objNetwork.ProxyType = GetProxyType();

                    if (Userid.Contains("\\") && !Userid.Contains(".\\"))
                    {
                        objNetwork.DomainUser = "Yes";
                    }
                    else
                    {
                        objNetwork.DomainUser = "No";
                    }
                }

                // The time zone is filled whether or not proxy data was present.
                objNetwork.Timezone = TimeZone();

                NordaVoExceptionAndLogger.Log(
                   NordavoLogCategory.FunctionEntryExit,
                   "End::NetworkInfo:NetworkConfiguration()");
                return objNetwork;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(
                   NordavoLogCategory.Error,
                   "Error::NetworkInfo:NetworkConfiguration()" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Decrypts value
        /// </summary>
        /// <param name="input">string input parameter</param>
        /// <returns>returns get data</returns>
        private string GetData(string input)
        {
            var result = string.Empty;
            try
            {
                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.FunctionEntryExit,
                    "Begin::NetworkInfo:GetData()");
                // Without an Encryption object the method returns an empty string, not the input.
                // Otherwise Unprotect does the decryption, and its exceptions pass straight
                // through the rethrowing catch.
                if (this.encryption != null)
                {
                    result = this.encryption.Unprotect(input);
                }

                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.FunctionEntryExit,
                    "End::NetworkInfo:GetData()");
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Method to get sub net mask
        /// </summary>
        /// <param name="address">IP address</param>
        /// <returns>returns IP address</returns>
        private IPAddress GetSubnetMask(IPAddress address)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.FunctionEntryExit,
                    "Begin::NetworkInfo:GetSubnetMask(IPAddress address)");
                // Walks every IPv4 unicast address of every adapter, whatever the adapter's
                // status. It returns the IPv4Mask of the first address equal to the given one.
                foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (UnicastIPAddressInformation unicastIPAddressInformation in
                        adapter.GetIPProperties().UnicastAddresses)
                    {
                        if (unicastIPAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            if (address != null && address.Equals(unicastIPAddressInformation.Address))
                            {
                                NordaVoExceptionAndLogger.Log(
                                    NordavoLogCategory.FunctionEntryExit,
                                    "End::NetworkInfo:GetSubnetMask(IPAddress address)");
                                return unicastIPAddressInformation.IPv4Mask;
                            }
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.Error,
                    "End::NetworkInfo:GetSubnetMask(IPAddress address)" + " ::Can't find subnetmask for IP address");
                // In the not-found case the input address itself is returned rather than null, and
                // NetworkConfiguration relies on that object identity to tell the case apart. A
                // null input always ends here and returns null.
                return address;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(
                                    NordavoLogCategory.Error,
                                    "Error::NetworkInfo:GetSubnetMask(IPAddress address)" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Method to get gate way address
        /// </summary>
        /// <returns>returns IP address</returns>
        private IPAddress DisplayGatewayAddresses()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.FunctionEntryExit,
                    "Begin::NetworkInfo:DisplayGatewayAddresses()");
                IPAddress _gw = null;
                // Every adapter's gateways are visited and each one overwrites _gw. The result is
                // therefore the last gateway of the last adapter that has any, in enumeration
                // order, or null if none. The description of each adapter that has gateways is
                // also written to the console.
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    GatewayIPAddressInformationCollection gateways = adapter.GetIPProperties().GatewayAddresses;
                    if (gateways.Count > 0)
                    {
                        Console.WriteLine(adapter.Description);
                        foreach (GatewayIPAddressInformation gateway in gateways)
                        {
                            _gw = gateway.Address;
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.FunctionEntryExit,
                    "End::NetworkInfo:DisplayGatewayAddresses()");
                return _gw;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(
                                       NordavoLogCategory.Error,
                                       "Error::NetworkInfo:DisplayGatewayAddresses()" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Method to get Dns address.
        /// </summary>
        /// <returns>returns IP address</returns>
        private List<string> GetDnsAdress()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.FunctionEntryExit,
                    "Begin::NetworkInfo:GetDnsAdress()");
                NetworkInterface[] niArray = NetworkInterface.GetAllNetworkInterfaces();
                List<string> dnsA = new List<string>();

                // Only the first adapter whose OperationalStatus is Up is used. All of its DNS
                // server addresses are returned as strings in adapter order, and later adapters
                // are never examined. The list can be empty if that adapter has no DNS servers.
                foreach (NetworkInterface item in niArray)
                {
                    if (item.OperationalStatus == OperationalStatus.Up)
                    {
                        foreach (var onedns in item.GetIPProperties().DnsAddresses)
                        {
                            dnsA.Add(onedns.ToString());
                        }

                        NordaVoExceptionAndLogger.Log(
                            NordavoLogCategory.FunctionEntryExit,
                            "End::NetworkInfo:GetDnsAdress()");
                        return dnsA;
                    }
                }

                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.FunctionEntryExit,
                    "End::NetworkInfo:GetDnsAdress()");
                // Reached only when no adapter is Up. The exception is logged by the catch and
                // rethrown, which in turn fails NetworkConfiguration.
                throw new InvalidOperationException("Unable to find DNS Address");
            }
            catch (Exception ex)
            {

                NordaVoExceptionAndLogger.Log(
                                      NordavoLogCategory.Error,
                                      "Error::NetworkInfo:DisplayGatewayAddresses()" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Method to get proxy type - proxy property.
        /// </summary>
        /// <returns>returns proxy type</returns>
        private string GetProxyType()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.FunctionEntryExit,
                    "Begin::NetworkInfo:GetProxyType()");
                var proxytype = string.Empty;
                // Asks bitsadmin for the proxy settings of the NetworkService account. It runs
                // with no window, and standard output is redirected so the text can be parsed;
                // redirection requires UseShellExecute to be false.
                string fileName = "bitsadmin";
                string arguments = " /util /getieproxy networkservice";

                Process externalProcess = new Process
                {
                    StartInfo =
                    {
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        FileName = fileName,
                        Arguments = arguments,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        CreateNoWindow = true,
                    }
                };
                externalProcess.Start();
                // Standard output is read to the end before WaitForExit. Waiting first could block
                // if the child process fills the output pipe while nothing is reading it.
                string result = externalProcess.StandardOutput.ReadToEnd();

                externalProcess.WaitForExit();
                externalProcess.Close();

                proxytype = result;

                if (!string.IsNullOrEmpty(proxytype))
                {
                    // Keeps the text after the "Proxy usage:" marker, drops CRLF pairs, trims
                    // leading spaces and returns the first space-delimited word. Example: output
                    // ending "Proxy usage: NO_PROXY\r\n" gives " NO_PROXY", then "NO_PROXY". When
                    // the marker is absent the result is empty, and empty output is returned
                    // unchanged.
                    string[] find = Regex.Split(proxytype, "Proxy usage:");
                    if (find.Length > 1)
                    {
                        if (!string.IsNullOrEmpty(find[1]))
                        {
                            proxytype = find[1].Replace("\r\n", string.Empty);
                            string[] strProxyAddress = Regex.Split(proxytype.TrimStart(), " ");
                            if (!string.IsNullOrEmpty(strProxyAddress[0]))
                            {
                                proxytype = strProxyAddress[0].Trim();
                            }
                            else
                            {
                                proxytype = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        proxytype = string.Empty;
                    }
                }

                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.FunctionEntryExit,
                    "End::NetworkInfo:GetProxyType()");
                return proxytype;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.Error,
                    "Error::NetworkInfo:GetProxyType()" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Method to get time zone.
        /// </summary>
        /// <returns>returns time zone</returns>
        private string TimeZone()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.FunctionEntryExit,
                    "Begin::NetworkInfo:TimeZone()");
                TimeZoneInfo zoneInfo = null;
                // Looks up the local zone by its Id among the system time zones and returns that
                // entry's human-readable DisplayName.
                TimeZoneInfo local = TimeZoneInfo.Local;
                if (local != null)
                {
                    zoneInfo = TimeZoneInfo.FindSystemTimeZoneById(local.Id);
                }

                NordaVoExceptionAndLogger.Log(
                    NordavoLogCategory.FunctionEntryExit,
                    "End::NetworkInfo:TimeZone()");
                return zoneInfo.DisplayName;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(
                             NordavoLogCategory.Error,
                             "Error::NetworkInfo:TimeZone()" + ex.Message);
                // The error is logged here before being rethrown to NetworkConfiguration, whose
                // own catch logs it again.
                throw ex;
            }
        }
    }
}
