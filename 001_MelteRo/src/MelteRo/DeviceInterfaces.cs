/*
 * Abstractions for narrowing config item requests using a device instance and response, a keyed
 * store with an expiry argument, and a layered ping.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using MelteRo.Binding;

namespace MelteRo
{
    public interface IConfigItemRequestOptimizer
    {
        IList<string> OptimizeFromDeviceInstance(DeviceInstance deviceInstance, IEnumerable<ConfigItemRequest> configItemRequests, DeviceResponse deviceResponse);
    }

    public interface IDevicePersistence<TKey, TValue, TExpirationTime>
    {
        TValue Get(TKey key);

        void Set(TKey key, TValue value, TExpirationTime duration);
    }

    internal interface IPing
    {
        /// <summary>
        /// IPing returns a PingStatus and takes whether pinging is allowed; IProtocolPinger gives a
        /// plain bool; ISystemNetPing wraps a send whose reply carries an IPStatus from
        /// System.Net.NetworkInformation.
        /// </summary>
        PingStatus GetPingStatus(string address, bool pingAllowed);
    }

    internal interface IProtocolPinger
    {
        bool Ping(string address);
    }

    internal interface ISystemNetPing
    {
        ISystemNetPingReply Send(string address);
    }

    internal interface ISystemNetPingReply
    {
        IPStatus Status { get; }
    }
}
