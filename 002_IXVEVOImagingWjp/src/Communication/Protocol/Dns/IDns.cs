using System;
using System.Net;
using System.Net.Sockets;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Dns
{
    //======================================================================================
    // IDns
    //
    /// <summary>
    /// An interface definition for handling Dns queries.
    /// </summary>
    //======================================================================================
    public interface IDns
    {
        //--------------------------------------------------------------------------------------
        // Enabled 
        //
        /// <summary>
        /// Whether or not DNS is enabled.
        /// </summary>
        //--------------------------------------------------------------------------------------
        bool Enabled
        {
            // Enabled is both readable and writable, so DNS use can be switched on a live
            // instance. Unlike the static System.Net.Dns methods this interface mirrors, an IDns
            // can be replaced with another implementation.
            get;
            set;
        }

        //--------------------------------------------------------------------------------------
        // GetHostName
        //
        /// <summary>
        /// Gets the host name of the local computer
        /// </summary>
        // <returns>
        //    A System.string containing the name of the host computer.
        // </returns>
        /// <exception cref="System.Exception">
        ///    A failure occurs when resolving the local host name.
        /// </exception>
        /// <remarks>
        ///    This method can also be called with no parameters to get the host lame of the local computer.
        /// </remarks>
        //---------------------------------------------------------------------------------------
        string GetHostName();

        //--------------------------------------------------------------------------------------
        // GetHostEntry
        //
        /// <summary>
        /// Calls DNS to resolve an IP address to an System.Net.IPHostEntry instance.
        /// </summary>
        ///
        /// <params name="ipAddr">
        ///    An IP host address.
        /// </params>
        ///
        /// <returns>
        ///   An instance of a System.Net.IPHostEntry containing address information about the host
        ///   specified by ipAddress.
        /// </returns>
        /// 
        /// <exception cref="System.ArgumentOutOfRangeException">
        ///    The length of ipAddress is too long.
        /// </exception>
        ///
        /// <exception cref="System.Net.Sockets.SocketException">
        ///    An error is encountered when resolving the hostName.
        /// </exception>
        ///
        /// <remarks>
        ///    The GetHostEntry method resolves an System.Net.IPAddress to a System.Net.IPHostEntry instance.
        ///    The method then returns the properties of the System.Net.IPHostEntry in an System.Net.IPHostEntry
        ///    instance. If no DNS entry exists for the host, Domain Name System (DNS) returns the specified IP address
        ///    in the AddressList property. GetHostEntry calls the GetHostByName method.
        /// </remarks>
        //---------------------------------------------------------------------------------------
        IPHostEntry GetHostEntry(IPAddress ipAddr);

        //--------------------------------------------------------------------------------------
        // GetHostEntry
        //
        /// <summary>
        /// Calls DNS to resolve an IP address to an System.Net.IPHostEntry instance.
        /// </summary>
        ///
        /// <params name="hostNameOrAddress">
        ///    A System.String containing the host name or an IP address.
        /// </params>
        ///
        /// <returns>
        ///   An instance of a System.Net.IPHostEntry containing address information about the host
        ///   specified by ipAddress.
        /// </returns>
        /// 
        /// <exception cref="System.ArgumentException">
        ///    The host name is invalid or is an empty string;
        ///    The string contains an invalid IP address;
        ///    The length of hostNameOrAddress is too long.
        /// </exception>
        ///
        /// <exception cref="System.Net.Sockets.SocketException">
        ///    An error is encountered when resolving the hostName.
        /// </exception>
        ///
        /// <remarks>
        ///    The GetHostEntry method resolves a host name or IP address to an System.Net.IPHostEntry instance.
        ///    The method then returns the properties of the System.Net.IPHostEntry in an System.Net.IPHostEntry
        ///    instance. If no DNS entry exists for the host, DNS returns the specified IP address in
        ///    the AddressList property. GetHostEntry calls the GetHostByName method.
        /// </remarks>
        //---------------------------------------------------------------------------------------
        IPHostEntry GetHostEntry(String hostNameOrAddress);

        //--------------------------------------------------------------------------------------
        // GetHostAddresses
        //
        /// <summary>
        /// Returns the Internet Protocol (IP) addresses for the specified host.
        /// </summary>
        ///
        /// <params name="hostNameOrAddress">
        ///    The host name or IP address to resolve.
        /// </params>
        ///
        /// <returns>
        ///    An array of type System.Net.IPAddress containing IP addresses that resolve
        ///    to the host names contained in the hostname parameter.
        /// </returns>
        ///
        /// <exception cref="System.ArgumentNullException">
        ///    The length of hostname property is zero.
        /// </exception>
        /// 
        /// <remarks>
        ///    In networking, an address does not identify a particular host. Instead, 
        ///    each physical interface on a host has a unique address. A host that has more 
        ///    than one physical interface, and therefore more than one address, is called 
        ///    multi-homed. Multi-homed hosts are connected to more than one network, and can 
        ///    forward IP packets from one network to another. A host name is what humans 
        ///    use as an easy way to designate a particular computer on a network, and what 
        ///    application programs use to help get IP network traffic to and from the 
        ///    correct host. All hosts are identified by a host name. This host name can 
        ///    be a single name (for example, "host11") or a fully qualified name 
        ///    (for example, "host.domain.com"). GetHostEntry queries a Domain Name System (DNS) 
        ///    name server to get the mapping between host name and IP address. 
        ///    If no name server was found, or the name server does not support the request GetHostEntry
        ///    throws a System.Net.Sockets.SocketException with error code WSNO_RECOVERY.
        /// </remarks>
        //---------------------------------------------------------------------------------------
        IPAddress[] GetHostAddresses(String hostNameOrAddress);
    }
}
