/*
 * Models hosts found during network discovery: a NetworkNode holds one host's IPv4 address, IPv6
 * addresses sorted by kind, MAC, hostname, the discovery and resolver method names that reported
 * it, ids, first and last timestamps, Active Directory objects and a probe reply as XML. Nodes are
 * built from an address or host string, filled through properties and the Add methods, and
 * compared field by field. NetworkNodeCollection keeps an ordered list plus a dictionary from one
 * address per node to that node. Every insert, remove, replace and clear updates that dictionary,
 * so NodeOfIPAddress can find an existing node by address without scanning the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Text;
using System.Xml;

using IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
  /// <summary>
  /// Marked serializable, but probeMatch is NonSerialized, so a node read back from a serialized
  /// stream has a null ProbeMatch while every other field survives.
  /// </summary>
  [Serializable]
	public class NetworkNode
  {
    /// <summary>
    /// Leaves field defaults: all addresses, MAC and hostname null, both method lists empty, both
    /// ids Guid.Empty and all four times equal to BASE_TIME.
    /// </summary>
    public NetworkNode()
    {
    }

    public NetworkNode(String addrOrHost)
    {
      if (addrOrHost == null)
      { 
        throw new DiscoveryException("String cannot be NULL");
      }
      UriHostNameType hnt = Uri.CheckHostName(addrOrHost);
      switch (hnt)
      {
        case UriHostNameType.IPv4:
          addressIpv4 = IPAddress.Parse(addrOrHost);
          break;
        case UriHostNameType.IPv6:
          IPAddress ipv6 = IPAddress.Parse(addrOrHost);
          // Only the five categories below are stored; a result that matches none of them is
          // dropped, leaving the node with no address at all.
          switch (IPTypes.QueryIPv6Type(ipv6))
          {
            case IPTypes.IPType.IPv6UniqueLocal:
              this.addressIpv6UniqueLocal = ipv6;
              break;
            case IPTypes.IPType.IPv6SiteLocal:
              this.addressIpv6SiteLocal = ipv6;
              break;
            case IPTypes.IPType.IPv6LinkLocal:
              this.addressIpv6LinkLocal = ipv6;
              break;
            case IPTypes.IPType.IPv6GlobalUnicast:
              this.addressIpv6GlobalUnicast = ipv6;
              break;
            case IPTypes.IPType.Ipv6Other:
              this.addressIpv6Other = ipv6;
              break;
            default:
              break;
          }
          break;
        case UriHostNameType.Dns:
          // Stored exactly as given, with no case change, unlike the MAC setter.
          this.hostname = addrOrHost;
          break;
        default:
          throw new DiscoveryException("Invalid Address or Hostname format: " + hnt.ToString());
      }
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    public NetworkNode(NetworkNode node)
    {
      // Lists, the ADObjectCollection and the XmlDocument are assigned by reference, so the copy
      // and the source share them. A method added to one node's list also shows up in the other. A
      // null node throws NullReferenceException on the first read.
      this.addressIpv4 = node.AddressIpv4;
      this.addressIpv6GlobalUnicast = node.AddressIpv6GlobalUnicast;
      this.addressIpv6LinkLocal = node.AddressIpv6LinkLocal;
      this.addressIpv6SiteLocal = node.AddressIpv6SiteLocal;
      this.addressIpv6UniqueLocal = node.AddressIpv6UniqueLocal;
      this.AddressIpv6Other = node.AddressIpv6Other;
      this.addressMac = node.AddressMac;

      this.discoveryMethods = node.DiscoveryMethods;
      this.lastDiscoveryMethod = node.LastDiscoveryMethod;
      this.guidNetworkNode = node.guidNetworkNode;
      this.guidDiscovery = node.GuidDiscovery;

      this.managedUnitType = node.ManagedUnitType;

      this.resolverMethods = node.ResolverMethods;

      this.protocol = node.Protocol;
      this.hostname = node.Hostname;
      this.timeDiscoveredFirst = node.TimeDiscoveredFirst;
      this.timeDiscoveredLast = node.TimeDiscoveredLast;
      this.timeResolvedFirst = node.TimeResolvedFirst;
      this.timeResolvedLast = node.TimeResolvedLast;
      this.data = node.Data;
      this.adObjects = node.AdObjects;
      this.probeMatch = node.ProbeMatch;
    }

    /// <summary>
    /// Prints IPv4, hostname, MAC, last method, protocol and data, with an empty string for each
    /// null. IPv6 addresses, ids and times are not printed.
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();

      sb.AppendFormat("IP Address: {0}\n", this.addressIpv4 == null ? "" : this.addressIpv4.ToString());
      sb.AppendFormat("Hostname: {0}\n", this.hostname == null ? "" : this.hostname);
      sb.AppendFormat("MAC Address: {0}\n", this.addressMac == null ? "" : this.addressMac);
      sb.AppendFormat("Last Discovery Method: {0}\n", this.lastDiscoveryMethod == null ? "" : this.lastDiscoveryMethod);	
      sb.AppendFormat("Protocol: {0}\n", this.protocol == null ? "" : this.protocol);
      sb.AppendFormat("Data: {0}\n", this.data == null ? "" : this.data);

      // The list starts out empty rather than null, so the heading is printed even for a node with
      // no methods unless the list was set to null.
      if (this.discoveryMethods != null)
      {
        sb.Append("\nDiscovery Methods:\n");
        foreach (String s in this.discoveryMethods)
        {
          sb.AppendFormat("\t{0}\n", s);
        }
      }

      if (this.adObjects != null)
      {
        sb.Append("\nActive Directory Objects (only display 10 or less):\n");

        int i = 0;
        foreach (ADObject aDo in this.adObjects)
        {
          sb.Append(aDo.ToString());
          if (++i > 10)
          {
            break;
          }
        }
      }

      return sb.ToString();
    }

    /// <summary>
    /// Overwrites this existing instance with the other node's values, sharing the same references
    /// exactly as the copy constructor does.
    /// </summary>
    public void Copy(NetworkNode node)
    {
      this.addressIpv4 = node.AddressIpv4;
      this.addressIpv6GlobalUnicast = node.AddressIpv6GlobalUnicast;
      this.addressIpv6LinkLocal = node.AddressIpv6LinkLocal;
      this.addressIpv6SiteLocal = node.AddressIpv6SiteLocal;
      this.addressIpv6UniqueLocal = node.AddressIpv6UniqueLocal;
      this.AddressIpv6Other = node.AddressIpv6Other;
      this.addressMac = node.AddressMac;
      this.discoveryMethods = node.DiscoveryMethods;
      this.lastDiscoveryMethod = node.LastDiscoveryMethod;
      this.guidNetworkNode = node.guidNetworkNode;
      this.guidDiscovery = node.GuidDiscovery;
      this.managedUnitType = node.ManagedUnitType;
      this.resolverMethods = node.ResolverMethods;
      this.protocol = node.Protocol;
      this.hostname = node.Hostname;
      this.timeDiscoveredFirst = node.TimeDiscoveredFirst;
      this.timeDiscoveredLast = node.TimeDiscoveredLast;
      this.timeResolvedFirst = node.TimeResolvedFirst;
      this.timeResolvedLast = node.TimeResolvedLast;
      this.data = node.Data;
      this.adObjects = node.AdObjects;
      this.probeMatch = node.ProbeMatch;
    }

    /// <summary>
    /// A null list is ignored. Each entry passes through AddDiscoveryMethod, so null entries and
    /// duplicates are skipped and the first occurrence keeps its place.
    /// </summary>
    public void AddDiscoveryMethods(List<String> methods)
    {
      if (methods == null)
      {
        return;
      }
      foreach (String method in methods)
      {
        AddDiscoveryMethod(method);
      }
    }

    /// <summary>
    /// Same rules as AddDiscoveryMethods, applied to the resolver list.
    /// </summary>
    public void AddResolverMethods(List<String> methods)
    {
      if (methods == null)
      {
        return;
      }
      foreach (String method in methods)
      {
        AddResolverMethod(method);
      }
    }

    /// <summary>
    /// Appends only if no equal entry exists, using a linear, case-sensitive ordinal scan, so "ARP"
    /// and "arp" are both kept. If the list was set to null through the property, a new list is
    /// created.
    /// </summary>
    public void AddDiscoveryMethod(String method)
    {
      if (method == null)
      {
        return;
      }
      if (this.discoveryMethods == null)
      {
        this.discoveryMethods = new List<String>();
        this.discoveryMethods.Add(method);
      }
      else
      {
        Boolean found = false;
        foreach (String s in this.discoveryMethods)
        {
          if (s.Equals(method))
          {
            found = true;
            break;
          }
        }
        if (!found)
        {
          this.discoveryMethods.Add(method);
        }
      }
    }

    /// <summary>
    /// Mirrors AddDiscoveryMethod for resolverMethods: nulls are ignored, the list is recreated if
    /// null and duplicates are skipped.
    /// </summary>
    public void AddResolverMethod(String method)
    {
      if (method == null)
      {
        return;
      }
      if (this.resolverMethods == null)
      {
        this.resolverMethods = new List<String>();
        this.resolverMethods.Add(method);
      }
      else
      {
        Boolean found = false;
        foreach (String s in this.resolverMethods)
        {
          if (s.Equals(method))
          {
            found = true;
            break;
          }
        }
        if (!found)
        {
          this.resolverMethods.Add(method);
        }
      }
    }

    /// <summary>
    /// True only if every field matches, including ids, all four timestamps, data, AD objects and
    /// the probe XML, so two records of the same host taken at different times are unequal. Each
    /// pair is routed to the typed overload below that treats two nulls as equal. A null argument
    /// throws on the first access.
    /// </summary>
    public Boolean Equals(NetworkNode node)
    {
      if (this.Equals(node.AddressIpv4, this.AddressIpv4) &&
          this.Equals(node.AddressIpv6GlobalUnicast, this.AddressIpv6GlobalUnicast) &&
          this.Equals(node.AddressIpv6LinkLocal, this.AddressIpv6LinkLocal) &&
          this.Equals(node.AddressIpv6SiteLocal, this.AddressIpv6SiteLocal) &&
          this.Equals(node.AddressIpv6UniqueLocal, this.AddressIpv6UniqueLocal) &&
          this.Equals(node.AddressIpv6Other, this.AddressIpv6Other) &&
          this.Equals(node.AddressMac, this.AddressMac) &&
          this.Equals(node.DiscoveryMethods, this.DiscoveryMethods) &&
          node.GuidDiscovery.Equals(this.GuidDiscovery) &&
          node.GuidNetworkNode.Equals(this.GuidNetworkNode) &&
          this.Equals(node.Hostname, this.Hostname) &&
          this.Equals(node.LastDiscoveryMethod, this.LastDiscoveryMethod) &&
          this.Equals(node.ManagedUnitType, this.ManagedUnitType) &&
          this.Equals(node.Protocol, this.Protocol) &&
          this.Equals(node.ResolverMethods, this.ResolverMethods) &&
          node.TimeDiscoveredFirst.Equals(this.TimeDiscoveredFirst) &&
          node.TimeDiscoveredLast.Equals(this.TimeDiscoveredLast) &&
          node.TimeResolvedFirst.Equals(this.TimeResolvedFirst) &&
          node.TimeResolvedLast.Equals(this.TimeResolvedLast) &&
          this.Equals(node.Data, this.Data)&&
          this.Equals(node.AdObjects, this.adObjects) &&
          this.Equals(node.ProbeMatch, this.probeMatch))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Compares lists element by element in order: ["ARP","DNS"] against ["DNS","ARP"] is false
    /// although they hold the same names.
    /// </summary>
    protected Boolean Equals(List<String> sc1, List<String> sc2)
    {
      if (sc1 == null || sc2 == null)
      {
        return (sc1 == null && sc2 == null);
      }

      if (sc1.Count != sc2.Count)
      {
        return false;
      }

      int index = 0;
      Boolean ret = true;
      foreach (string s1 in sc1)
      {
        if (!s1.Equals(sc2[index]))
        {
          ret = false;
          break;
        }
        index++;
      }
      return ret;
    }

    /// <summary>
    /// Treats two nulls as equal; otherwise the result is whatever ADObjectCollection.Equals
    /// returns.
    /// </summary>
    protected Boolean Equals(ADObjectCollection adoc1, ADObjectCollection adoc2)
    {
      if (adoc1 == null || adoc2 == null)
      {
        return (adoc1 == null && adoc2 == null);
      }
      return adoc1.Equals(adoc2);
    }

    /// <summary>
    /// Compares the serialized text of the two documents, so any textual difference, such as
    /// attribute order, makes them unequal even when the content is the same.
    /// </summary>
    protected Boolean Equals(XmlDocument xml1, XmlDocument xml2)
    {
      if (xml1 == null || xml2 == null)
      {
        return (xml1 == null && xml2 == null);
      }
      return this.Equals(xml1.OuterXml, xml2.OuterXml);
    }

    protected Boolean Equals(IPAddress addr1, IPAddress addr2)
    {
      if (addr1 == null || addr2 == null)
      {
        return (addr1 == null && addr2 == null);
      }
      return addr1.Equals(addr2);
    }

    protected Boolean Equals(Type t1, Type t2)
    {
      if (t1 == null || t2 == null)
      {
        return (t1 == null && t2 == null);
      }
      return t1.Equals(t2);
    }

    protected Boolean Equals(String str1, String str2)
    {
      if (str1 == null || str2 == null)
      {
        return (str1 == null && str2 == null);
      }
      return str1.Equals(str2);
    }

    /// <summary>
    /// Marks a time that was never set. It is a public, writable static, so assigning it changes
    /// only the defaults of nodes created afterwards.
    /// </summary>
    public static DateTime BASE_TIME = new DateTime(1969, 4, 15);

    #region Properties
    public IPAddress AddressIpv4
    {
      get { return addressIpv4; }
      set { addressIpv4 = value; }
    }

    public IPAddress AddressIpv6GlobalUnicast
    {
      get { return addressIpv6GlobalUnicast; }
      set { addressIpv6GlobalUnicast = value; }
    }

    public IPAddress AddressIpv6LinkLocal
    {
      get { return addressIpv6LinkLocal; }
      set { addressIpv6LinkLocal = value; }
    }

    public IPAddress AddressIpv6SiteLocal
    {
      get { return addressIpv6SiteLocal; }
      set { addressIpv6SiteLocal = value; }
    }

    public IPAddress AddressIpv6UniqueLocal
    {
      get { return addressIpv6UniqueLocal; }
      set { addressIpv6UniqueLocal = value; }
    }

    public IPAddress AddressIpv6Other
    {
      get { return addressIpv6Other; }
      set { addressIpv6Other = value; }
    }

    public String AddressMac
    {
      get { return addressMac; }
      // Uppercases on set, so "aa:bb:cc" is stored as "AA:BB:CC" and MAC comparison in Equals
      // ignores the case of the input.
      set { addressMac = value == null ? value : value.ToUpper(); }
    }

    public List<String> DiscoveryMethods
    {
      get { return discoveryMethods; }
      set { discoveryMethods = value; }
    }

    public String LastDiscoveryMethod
    {
      get { return lastDiscoveryMethod; }
      set { lastDiscoveryMethod = value; }
    }

    public Guid GuidDiscovery
    {
      get { return guidDiscovery; }
      set { guidDiscovery = value; }
    }

    public Guid GuidNetworkNode
    {
      get { return guidNetworkNode; }
      set { guidNetworkNode = value; }
    }

    public Type ManagedUnitType
    {
      get { return managedUnitType; }
      set { managedUnitType = value; }
    }

    public List<String> ResolverMethods
    {
      get { return resolverMethods; }
      set { resolverMethods = value; }
    }

    public String Protocol
    {
      get { return protocol; }
      set { protocol = value; }
    }

    public String Hostname
    {
      get { return hostname; }
      set { hostname = value; }
    }

    public DateTime TimeDiscoveredFirst
    {
      get { return timeDiscoveredFirst; }
      set { timeDiscoveredFirst = value; }
    }

    public DateTime TimeDiscoveredLast
    {
      get { return timeDiscoveredLast; }
      set { timeDiscoveredLast = value; }
    }

    public DateTime TimeResolvedFirst
    {
      get { return timeResolvedFirst; }
      set { timeResolvedFirst = value; }
    }

    public DateTime TimeResolvedLast
    {
      get { return timeResolvedLast; }
      set { timeResolvedLast = value; }
    }

    public String Data
    {
      get { return data; }
      set { data = value; }
    }

    public ADObjectCollection AdObjects
    {
      get { return adObjects; }
      set { adObjects = value; }
    }

    public XmlDocument ProbeMatch
    {
      get { return probeMatch; }
      set { probeMatch = value; }
    }
    #endregion

    #region Private Members
    private IPAddress addressIpv4;
    private IPAddress addressIpv6GlobalUnicast;
    private IPAddress addressIpv6LinkLocal;
    private IPAddress addressIpv6SiteLocal;
    private IPAddress addressIpv6UniqueLocal;
    private IPAddress addressIpv6Other;
    private String addressMac;
    /// <summary>
    /// Starts as an empty list so the Add methods and ToString work on a fresh node; the setter can
    /// still put null here.
    /// </summary>
    private List<String> discoveryMethods = new List<String>();
    private String lastDiscoveryMethod;
    private Guid guidNetworkNode = Guid.Empty;
    private Guid guidDiscovery = Guid.Empty;
    private Type managedUnitType;
    private List<String> resolverMethods = new List<string>();
    private String protocol;
    private String hostname;
    private DateTime timeDiscoveredFirst = BASE_TIME;
    private DateTime timeDiscoveredLast = BASE_TIME;
    private DateTime timeResolvedFirst = BASE_TIME;
    private DateTime timeResolvedLast = BASE_TIME;
    private String data;
    private ADObjectCollection adObjects;
    /// <summary>
    /// Excluded from binary serialization.
    /// </summary>
    [NonSerialized]
    private XmlDocument probeMatch;
    #endregion
  }

  #region NetworkNode Collection
  /// <summary>
  /// The index maps each node under at most one key: its first non-null address in the order IPv4,
  /// global unicast, link-local, site-local, unique-local, other. If that key is already taken, the
  /// new node is kept in the list but is not indexed, so the node added first wins. The key is
  /// taken at insert time; changing a node's addresses later leaves it indexed under the old one.
  /// </summary>
  [Serializable]
  public class NetworkNodeCollection : Collection<NetworkNode>
  {
    protected override void InsertItem(int index, NetworkNode item)
    {
      // The list insert happens first. A null item is allowed in the list but is never indexed.
      base.InsertItem(index, item);

      if (item != null && item.AddressIpv4 != null)
      {
        if (!ipVHash.ContainsKey(item.AddressIpv4))
        {
          ipVHash.Add(item.AddressIpv4, item);
        }
      }
      else if (item != null && item.AddressIpv6GlobalUnicast != null)
      {
        if (!ipVHash.ContainsKey(item.AddressIpv6GlobalUnicast))
        {
          ipVHash.Add(item.AddressIpv6GlobalUnicast, item);
        }
      }
      else if (item != null && item.AddressIpv6LinkLocal != null)
      {
        if (!ipVHash.ContainsKey(item.AddressIpv6LinkLocal))
        {
          ipVHash.Add(item.AddressIpv6LinkLocal, item);
        }
      }
      else if (item != null && item.AddressIpv6SiteLocal != null)
      {
        if (!ipVHash.ContainsKey(item.AddressIpv6SiteLocal))
        {
          ipVHash.Add(item.AddressIpv6SiteLocal, item);
        }
      }
      else if (item != null && item.AddressIpv6UniqueLocal != null)
      {
        if (!ipVHash.ContainsKey(item.AddressIpv6UniqueLocal))
        {
          ipVHash.Add(item.AddressIpv6UniqueLocal, item);
        }
      }
      else if (item != null && item.AddressIpv6Other != null)
      {
        if (!ipVHash.ContainsKey(item.AddressIpv6Other))
        {
          ipVHash.Add(item.AddressIpv6Other, item);
        }
      }
    }

    /// <summary>
    /// Clears the index along with the list so no lookup can return a node that is gone.
    /// </summary>
    protected override void ClearItems()
    {
      base.ClearItems();
      ipVHash.Clear();
    }

    /// <summary>
    /// Done as remove then insert so the old node's key is dropped and the new node is indexed
    /// through the same rules as Add.
    /// </summary>
    protected override void SetItem(int index, NetworkNode item)
    {
      RemoveItem(index);
      InsertItem(index, item);
    }

    /// <summary>
    /// Removal tries the same address order as insertion but skips an address that is not a key.
    /// A key is dropped only when it points to the node being removed.
    /// </summary>
    protected override void RemoveItem(int index)
    {
      // Read before base.RemoveItem, since afterwards this index holds the next element. When the
      // indexed node is removed, another node sharing that address is not moved into the index, so
      // a later lookup by that address returns null.
      NetworkNode item = this[index];
      if (item == null)
      {
      }
      else if (item.AddressIpv4 != null && ipVHash.ContainsKey(item.AddressIpv4) && Object.ReferenceEquals(ipVHash[item.AddressIpv4], item))
      {
        ipVHash.Remove(item.AddressIpv4);
      }
      else if (item.AddressIpv6GlobalUnicast != null && ipVHash.ContainsKey(item.AddressIpv6GlobalUnicast) && Object.ReferenceEquals(ipVHash[item.AddressIpv6GlobalUnicast], item))
      {
        ipVHash.Remove(item.AddressIpv6GlobalUnicast);
      }
      else if (item.AddressIpv6LinkLocal != null && ipVHash.ContainsKey(item.AddressIpv6LinkLocal) && Object.ReferenceEquals(ipVHash[item.AddressIpv6LinkLocal], item))
      {
        ipVHash.Remove(item.AddressIpv6LinkLocal);
      }
      else if (item.AddressIpv6SiteLocal != null && ipVHash.ContainsKey(item.AddressIpv6SiteLocal) && Object.ReferenceEquals(ipVHash[item.AddressIpv6SiteLocal], item))
      {
        ipVHash.Remove(item.AddressIpv6SiteLocal);
      }
      else if (item.AddressIpv6UniqueLocal != null && ipVHash.ContainsKey(item.AddressIpv6UniqueLocal) && Object.ReferenceEquals(ipVHash[item.AddressIpv6UniqueLocal], item))
      {
        ipVHash.Remove(item.AddressIpv6UniqueLocal);
      }
      else if (item.AddressIpv6Other != null && ipVHash.ContainsKey(item.AddressIpv6Other) && Object.ReferenceEquals(ipVHash[item.AddressIpv6Other], item))
      {
        ipVHash.Remove(item.AddressIpv6Other);
      }
      
      base.RemoveItem(index);
    }

    /// <summary>
    /// Equal when both are NetworkNodeCollections of the same length whose nodes match pairwise in
    /// order under NetworkNode.Equals(NetworkNode). The index is not compared.
    /// </summary>
    public override Boolean Equals(Object obj)
    {
      Boolean equals = true;

      NetworkNodeCollection nnc = obj as NetworkNodeCollection;
      if (nnc == null)
      {
        return false;
      }

      if (this.Count != nnc.Count)
      {
        return false;
      }

      for (int i = 0; i < this.Count; i++)
      {
        if (!this[i].Equals((nnc)[i]))
        {
          equals = false;
          break;
        }
      }
      return equals;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Tries the probe node's addresses in the same priority order as insertion and falls through
    /// on a miss. For example, if the probe's IPv4 address is not a key but its link-local address
    /// is, the node stored under the link-local address is returned. Returns null when nothing
    /// matches or the probe is null.
    /// </summary>
    public NetworkNode NodeOfIPAddress(NetworkNode node)
    {
      if (node == null)
      {
        return null;
      }
      if (node.AddressIpv4 != null && ipVHash.ContainsKey(node.AddressIpv4))
      {
        return ipVHash[node.AddressIpv4];
      }
      else if (node.AddressIpv6GlobalUnicast != null && ipVHash.ContainsKey(node.AddressIpv6GlobalUnicast))
      {
        return ipVHash[node.AddressIpv6GlobalUnicast];
      }
      else if (node.AddressIpv6LinkLocal != null && ipVHash.ContainsKey(node.AddressIpv6LinkLocal))
      {
        return ipVHash[node.AddressIpv6LinkLocal];
      }
      else if (node.AddressIpv6SiteLocal != null && ipVHash.ContainsKey(node.AddressIpv6SiteLocal))
      {
        return ipVHash[node.AddressIpv6SiteLocal];
      }
      else if (node.AddressIpv6UniqueLocal != null && ipVHash.ContainsKey(node.AddressIpv6UniqueLocal))
      {
        return ipVHash[node.AddressIpv6UniqueLocal];
      }
      else if (node.AddressIpv6Other != null && ipVHash.ContainsKey(node.AddressIpv6Other))
      {
        return ipVHash[node.AddressIpv6Other];
      }
      return null;
    }

    /// <summary>
    /// Keys use IPAddress value equality, so a separately parsed IPAddress with the same address
    /// finds the entry. The index is serialized together with the collection.
    /// </summary>
    private Dictionary<IPAddress, NetworkNode> ipVHash = new Dictionary<IPAddress, NetworkNode>();
  }
  #endregion

  #region Resolver Settings
  /// <summary>
  /// Abstract base that carries no state; subclasses only report their method name through the
  /// read-only ResolverMethod.
  /// </summary>
  [Serializable]
  public abstract class ResolverSettings
  {
    public abstract String ResolverMethod { get; }
  }

  #endregion
}
