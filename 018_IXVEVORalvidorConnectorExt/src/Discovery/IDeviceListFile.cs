/*
 * A disposable device list file exposing its IP addresses and an event for their changes, created
 * per path through the factory.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    public interface IDeviceListFile : IDisposable
    {
        string FileName { get; }

        event EventHandler IPAddressCollectionChanged;

        IReadOnlyCollection<string> IPAddressCollection { get; }
    }

    public interface IDeviceListFileFactory
    {
        IDeviceListFile Create(string path);
    }
}
