/*
 * Recognizes and rewrites device address strings. Raw USB addresses (usb.<pc>.<port>.<16-char id>)
 * and raw WPP addresses (wpp.<pc>.<port>.<cloud id>) are matched with anchored regexes built from
 * the shared pattern constants. The Convert methods turn them into localhost:<port>/usb/<id> or
 * localhost:<port>/wpp/<id>. Setting HostAddress runs only the USB conversion, so the property
 * holds the converted form of a raw USB address and any other input unchanged. Pipe-delimited
 * cloud addresses are only recognized, never converted.
 */
using System;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace EapNetworkLib
{
  public class DeviceAddress
  {
    private const string PortPattern = "[0-9]{1,5}";

    private const string DeviceIdPattern = "[a-zA-Z0-9]{16}";

    private const string CloudDeviceIdPattern = "[a-zA-Z0-9]{1}[a-zA-Z0-9_-]+";


    //An underscore is a valid character in the host name of a PC.
    //An underscore is not allowed as a valid character in the first or last position.
    private const string PcHostPattern = "([a-zA-Z0-9]|[a-zA-Z0-9]{1}[a-zA-Z0-9_-]*[a-zA-Z0-9]{1})";

    private const string UsbUrlPart = "/usb/";
    private const string WppUrlPart = "/wpp/";
    private const string CloudDelimiter = "\\|";
    private const string CloudPattern = "(cloud)";

    private string hostAddress;

    public string HostAddress
    {
      get { return hostAddress; }
      // A raw address such as usb.pc1.8080.ABCDEF0123456789 is stored as
      // localhost:8080/usb/ABCDEF0123456789, while WPP and other addresses are stored as given.
      set { hostAddress = ConvertAddressIfNeeded(value); }
    }

    public static bool IsSmartDevice(string address)
    {
      return !String.IsNullOrEmpty(address) && (IsConvertedSmartDeviceAddress(address) || IsRawSmartDeviceAddress(address));
    }

    public static bool IsWppDevice(string address)
    {
      return !String.IsNullOrEmpty(address) && (IsConvertedWppDeviceAddress(address) || IsRawWppDeviceAddress(address));
    }

    /// <summary>
    /// Only the raw pipe-delimited form counts, because there is no converted cloud form.
    /// </summary>
    public static bool IsCloudConnected(string address)
    {
      return !String.IsNullOrEmpty(address) && IsRawCloudDeviceAddress(address);
    }

    public static string GetCloudId(string address)
    {
      var cloudId = "";
      string lTempAddress = address;
      try
      {
        Uri lUrl = new Uri(address);
        Regex lCleanUpRegex = new Regex("^" + lUrl.Scheme + "://(?<hostname>[^:/]*).*$");//get the hostname out from the url so it becomes the raw address
        if (lCleanUpRegex.IsMatch(address))
        {
          lTempAddress = lCleanUpRegex.Matches(address)[0].Groups["hostname"].Value;
        }
      }
      catch (UriFormatException)
      {
        lTempAddress = address;
      }

      // Only the raw WPP form yields an id: for example, wpp.pc1.8080.abc_1 gives abc_1. Converted
      // localhost addresses and everything else give an empty string.
      if (!String.IsNullOrWhiteSpace(lTempAddress) && IsRawWppDeviceAddress(lTempAddress))
      {
        string[] addressUrlParts = lTempAddress?.Split('.');
        //should only have 4 parts
        if (addressUrlParts != null && addressUrlParts.Length == 4)
        {
          cloudId = addressUrlParts[3];
        }
      }

      return cloudId;
    }

    public AddressFamily AddressFamily {
      get {
        var addressFamily = AddressFamily.Unknown;
        // Judged on the stored HostAddress: only literal IPv4 or IPv6 hosts map to a family, and
        // host names give Unknown.
        UriHostNameType uriHostNameType = Uri.CheckHostName(HostAddress);
        if (uriHostNameType == UriHostNameType.IPv4)
        {
          addressFamily = AddressFamily.InterNetwork;
        }
        else if (uriHostNameType == UriHostNameType.IPv6)
        {
          addressFamily = AddressFamily.InterNetworkV6;
        }
        return addressFamily;
      }
      
    }

    public override string ToString()
    {
      return "[" + HostAddress + "]";
    }

    public static string ConvertAddressIfNeeded(string address)
    {
      return ConvertAddressToSmartDeviceAddress(address);
    }

    public static string ConvertAddressToSmartDeviceAddress(string address)
    {
      if (IsRawSmartDeviceAddress(address))
      {
        string[] addressUrlParts = address?.Split('.');

        // The host, port and id patterns admit no dots, so a matching raw address always splits
        // into exactly four parts: prefix, PC host, port and id.
        if (addressUrlParts != null && addressUrlParts.Length == 4)
        {
          return "localhost:" + addressUrlParts[2] + UsbUrlPart + addressUrlParts[3];
        }
      }

      return address;
    }

    public static string ConvertAddressToWppDeviceAddress(string address)
    {
      if (IsRawWppDeviceAddress(address))
      {
        string[] addressUrlParts = address?.Split('.');

        if (addressUrlParts != null && addressUrlParts.Length == 4)
        {
          return "localhost:" + addressUrlParts[2] + WppUrlPart + addressUrlParts[3];
        }
      }

      return address;
    }

    /// <summary>
    /// The converted-form checks are anchored only at the start, so text after the id is ignored,
    /// and case is ignored throughout.
    /// </summary>
    private static bool IsConvertedSmartDeviceAddress(string address)
    {
      // Compares the address to `localhost:<port>/usb/<16 character device id>`
      return Regex.IsMatch(address, "^localhost:" + PortPattern + UsbUrlPart + DeviceIdPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    }

    private static bool IsConvertedWppDeviceAddress(string address)
    {
      // Compares the address to `localhost:<port>/wpp/<cloud id>`
      //the first value is [a-zA-Z0-9]{1} and then subsequent values can include _ and - and any alphanumeric
      return Regex.IsMatch(address, "^localhost:" + PortPattern + WppUrlPart + CloudDeviceIdPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    }

    private static bool IsRawSmartDeviceAddress(string address)
    {
      // Matches the whole string. The PC host may contain '_' and '-', but not at either end, and
      // the port is 1 to 5 digits with no range check.
      return !String.IsNullOrEmpty(address) && Regex.IsMatch(address, "^usb\\." + PcHostPattern + "\\." + PortPattern + "\\." + DeviceIdPattern + "$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }

    private static bool IsRawWppDeviceAddress(string address)
    {
      return !String.IsNullOrEmpty(address) && Regex.IsMatch(address, "^wpp\\." + PcHostPattern + "\\." + PortPattern + "\\." + CloudDeviceIdPattern + "$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }

    private static bool IsRawCloudDeviceAddress(string address)
    {
      bool lIsMatch = false;
      // A five-second regex timeout bounds the nested quantifiers in the URL patterns, and a
      // timeout is swallowed and reported as no match.
      try
      {
        /*
         * Cloud device raw addresses look like
         * cloud|<url>|v1|<cloud id>|<optional proxy url>
         */
        lIsMatch = Regex.IsMatch(address, "^" + CloudPattern + CloudDelimiter + UrlPattern + CloudDelimiter + VersionPattern + CloudDelimiter + CloudIdPattern + "(" + CloudDelimiter + ProxyUrlPattern + ")?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant, new TimeSpan(0, 0, 5));
      }
      catch (RegexMatchTimeoutException)
      {

      }
      return lIsMatch;

    }

    /// <summary>
    /// None of the field patterns admit '|', so each delimiter in a cloud address separates fields
    /// unambiguously.
    /// </summary>
    private const string UrlPattern = @"((ht|f)tp(s?)\:\/\/[0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*(:(0-9)*)*(\/?)([a-zA-Z0-9\-\.\?\,\'\/\\\+&amp;%\$#_]*)?)";

    private const string VersionPattern = @"((v|V)[0-9]+)";

    private const string CloudIdPattern = @"(([0-9a-zA-Z:_-])+)";

    /// <summary>
    /// Same as the URL pattern except that the scheme is optional, so a bare host with an optional
    /// path also matches.
    /// </summary>
    private const string ProxyUrlPattern = @"(((ht|f)tp(s?)\:\/\/)?[0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*(:(0-9)*)*(\/?)([a-zA-Z0-9\-\.\?\,\'\/\\\+&amp;%\$#_]*)?)";
  }
}
