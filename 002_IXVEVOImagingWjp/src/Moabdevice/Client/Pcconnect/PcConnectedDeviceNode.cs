/*
 * Models a PC-connected device node and what hangs off it. A PcConnectedDeviceNode may carry one
 * Port. A Port holds an optional Device (an id and a name) and a Hashtable of PrintQueue objects
 * keyed by queue name, and each PrintQueue points back to its Port. SetPrintQueue adds or updates
 * queues by name. Enumerating a Port yields its PrintQueue objects, and PrintQueues copies them
 * into a new PrintQueueCollection. The Equals overloads compare by value down this chain: node,
 * then port, then queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using IXVEVO.Imaging.Wjp.Discovery.Client;

namespace IXVEVO.Imaging.Wjp.Moabdevice.Client.Pcconnect
{
    /// <summary>
    /// Holds an id and a name, both fixed at construction.
    /// </summary>
    [Serializable()]
    public class Device
    {
        #region FIELDS
        private String id;
        private String name;
        #endregion FIELDS

        #region CONSTRUCTORS
        public Device(String id, String name)
        {
            this.id = id;
            this.name = name;
        }
        #endregion CONSTRUCTORS

        #region PROPERTIES
        public String Id
        {
            get { return id; }
        }

        public String Name
        {
            get { return name; }
        }
        #endregion PROPERTIES

        #region METHODS
        public override string ToString()
        {
            // Null fields print as empty text, so the output always has both labelled lines.
            return "ID: " + ((id == null) ? "" : id) + "\n" +
                "Device Name: " + ((name == null) ? "" : name) + "\n";
        }
        #endregion METHODS
    }

    /// <summary>
    /// Adds a direct-connect port to DeviceNode; none of the constructors set it, so it starts
    /// null.
    /// </summary>
    [Serializable()]
    public class PcConnectedDeviceNode : DeviceNode
    {
        #region FIELDS
        private Port port;
        #endregion FIELDS

        #region PROPERTIES
        public Port DirectConnectPort
        {
            get { return port; }
            set { port = value; }
        }
        #endregion PROPERTIES

        #region CONSTRUCTORS
        public PcConnectedDeviceNode(DeviceNode deviceNode) : base(deviceNode) { }

        public PcConnectedDeviceNode(NetworkNode node) : base(node) { }

        public PcConnectedDeviceNode() : base() { }
        #endregion CONSTRUCTORS

        #region METHODS
        public override string ToString()
        {
            return ((port == null) ? "" : port.ToString()) +
                base.ToString();
        }

        /// <summary>
        /// A null argument leaves this node unchanged. The Port is assigned by reference, so
        /// afterwards both nodes share one Port object.
        /// </summary>
        public void Copy(PcConnectedDeviceNode pcNode)
        {
            if (pcNode == null)
            {
                return;
            }

            port = pcNode.DirectConnectPort;

            base.Copy(pcNode);
        }

        /// <summary>
        /// If both ports are null, the result comes from base.Equals. If only one side has a port,
        /// the result is false. If both have ports, they must be equal under Port.Equals before the
        /// base fields are compared.
        /// </summary>
        public Boolean Equals(PcConnectedDeviceNode pcNode)
        {
            if (pcNode == null)
            {
                return false;
            }

            Boolean eq = false;
            // When this node has no port, the other node must also lack one. The base fields are
            // then compared.
            if (port == null)
            {
                if (pcNode.DirectConnectPort == null)
                {
                    return base.Equals(pcNode);
                }
                else
                {
                    return false;
                }
            }

            // This calls the Port.Equals(Port) overload, which returns false when the other node's
            // port is null.
            if (port.Equals(pcNode.DirectConnectPort))
            {
                eq = true;
            }
            else
            {
                eq = false;
            }

            if (!eq)
            {
                return eq;
            }

            // Base fields are compared when both ports are present and equal, or both absent.
            eq = base.Equals(pcNode);

            return eq;
        }
        #endregion METHODS
    }

    /// <summary>
    /// Queues live in a Hashtable keyed by name, so enumeration order follows the table, not
    /// insertion order.
    /// </summary>
    [Serializable()]
    public class Port : IEnumerable
    {
        #region FIELDS
        private String name;
        private PortType portType;
        private Device device;
        private Hashtable printQueueList;
        #endregion FIELDS

        #region PROPERTIES
        public String Name
        {
            get
            {
                return name;
            }
        }

        public string DeviceId
        {
            get
            {
                // A port with no device reads as empty text, so two device-less ports match on
                // this field in Equals.
                if (device == null)
                {
                    return "";
                }
                else
                {
                    return device.Id;
                }
            }
        }

        public string DeviceName
        {
            get
            {
                if (device == null)
                {
                    return "";
                }
                else
                {
                    return device.Name;
                }
            }
        }

        public Int32 PrinterCount
        {
            get
            {
                // This is the number of distinct queue names, since SetPrintQueue never stores two
                // queues under the same name.
                return printQueueList.Count;
            }
        }

        public PrintQueueCollection PrintQueues
        {
            get
            {
                // A new collection is built on each call, so adding to it or removing from it does
                // not change the port.
                PrintQueueCollection pc = new PrintQueueCollection();
                foreach (PrintQueue p in this)
                {
                    pc.Add(p);
                }
                return pc;
            }
        }

        public PortType PortType
        {
            get { return portType; }
            set { portType = value; }
        }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        public Port(String name, PortType portType)
        {
            this.name = name;
            this.portType = portType;
            this.printQueueList = new Hashtable();
        }

        public Port(String name, PortType portType, String pnpId, String deviceName)
            : this(name, portType)
        {
            this.device = new Device(pnpId, deviceName);
        }

        #endregion CONSTRUCTORS

        #region METHODS

        /// <summary>
        /// This adds or updates a queue. For example, calling ("A","d1") and then ("A","d2") leaves
        /// one queue A whose driver is d2, and it is the same PrintQueue object as before. The name
        /// must not be null, because a Hashtable rejects null keys.
        /// </summary>
        public void SetPrintQueue(String name, String driver)
        {
            PrintQueue printQueue = (PrintQueue)printQueueList[name];
            if (printQueue == null)
            {
                printQueue = new PrintQueue(this, name, driver);
                printQueueList[name] = printQueue;
            }
            else
            {
                printQueue.Driver = driver;
            }
        }

        /// <summary>
        /// Only the name and driver are copied. The stored queue is a separate object owned by this
        /// port, not pq itself.
        /// </summary>
        public void SetPrintQueue(PrintQueue pq)
        {
            if (pq == null)
            {
                return;
            }

            this.SetPrintQueue(pq.Name, pq.Driver);
        }

        private PrintQueue GetPrintQueue(String name)
        {
            return (PrintQueue)printQueueList[name];
        }

        public void SetDevice(String id, String name)
        {
            this.device = new Device(id, name);
        }

        /// <summary>
        /// Returns null when no queue has this name.
        /// </summary>
        public PrintQueue this[String name]
        {
            get
            {
                return GetPrintQueue(name);
            }
        }

        /// <summary>
        /// Walks a snapshot of the queue names taken at Reset. The index starts at -1, so the first
        /// MoveNext moves to position 0 and returns false when the table is empty.
        /// </summary>
        private class PortEnumerator : IEnumerator
        {
            private readonly Port port;
            private Int32 index;
            private ArrayList keys;
            public PortEnumerator(Port port)
            {
                this.port = port;
                Reset();
            }

            public Boolean MoveNext()
            {
                index++;

                return index < this.keys.Count;
            }

            public void Reset()
            {
                index = -1;
                this.keys = new ArrayList(port.printQueueList.Keys);
            }

            public object Current
            {
                get
                {
                    // Looks up the live table with the snapshotted key. It is only valid after
                    // MoveNext has returned true.
                    return port.printQueueList[keys[index]];
                }
            }
        }

        /// <summary>
        /// Lists the port name, type and device, followed by one tab-indented line for each queue
        /// name.
        /// </summary>
        public override string ToString()
        {
            String port = "Port Name: " + ((name == null) ? "" : name) + "\n";

            port += "Port Type: " + portType.ToString() + "\n";

            port += "Device: " + ((device == null) ? "" : device.ToString()) + "\n";

            foreach (PrintQueue printQueue in this.PrintQueues)
            {
                port += "\tPrintQueue: " + printQueue.Name + "\n";
            }

            return port;
        }

        /// <summary>
        /// Checks device id, device name, type, queue count and port name, in that order. Queue
        /// names and drivers are not compared, so a port with queues A and B equals one with queues
        /// C and D when everything else matches.
        /// </summary>
        public Boolean Equals(Port p)
        {
            if (p == null)
            {
                return false;
            }

            if (!(this.DeviceId.Equals(p.DeviceId)))
            {
                return false;
            }

            if (!(this.DeviceName.Equals(p.DeviceName)))
            {
                return false;
            }

            if (this.PortType != p.PortType)
            {
                return false;
            }

            if (this.PrinterCount != p.PrinterCount)
            {
                return false;
            }

            if (!this.Name.Equals(p.Name))
            {
                return false;
            }

            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return new PortEnumerator(this);
        }
        #endregion METHODS
    }

    [Serializable()]
    public class PortCollection : System.Collections.ObjectModel.Collection<Port>
    {
    }

    /// <summary>
    /// A named print queue with its driver and a back reference to the Port that owns it.
    /// </summary>
    [Serializable()]
    public class PrintQueue
    {
        #region FIELDS
        private Port port;
        private String name;
        private String driver;
        #endregion FIELDS

        #region PROPERTIES
        public String Driver
        {
            get
            {
                return driver;
            }
            set
            {
                driver = value;
            }
        }

        public String Name
        {
            get { return name; }
        }

        public Port Port
        {
            get { return port; }
            set { port = value; }
        }
        #endregion PROPERTIES

        #region CONSTRUCTORS

        public PrintQueue(Port port, String name, String driver)
        {
            this.port = port;
            this.name = name;
            this.driver = driver;
        }

        #endregion CONSTRUCTORS

        public override string ToString()
        {
            // Embeds the whole port text, which itself lists every queue on that port.
            return "Port: " + port.ToString() + "\n" +
                "Print Queue Name: " + ((name == null) ? "" : name) + "\n" +
                "Driver: " + ((driver == null) ? "" : driver) + "\n";
        }

        public Boolean Equals(PrintQueue pq)
        {
            if (pq == null)
            {
                return false;
            }

            // Uses Port.Equals, so queues on two different Port objects count as matching when
            // those ports are equal by value.
            if (!(this.Port.Equals(pq.Port)))
            {
                return false;
            }

            if (!(this.Name.Equals(pq.Name)))
            {
                return false;
            }

            if (!(this.Driver.Equals(pq.Driver)))
            {
                return false;
            }

            return true;
        }
    }

    [Serializable()]
    public class PrintQueueCollection : Collection<PrintQueue>
    {
        /// <summary>
        /// Compares element by element in order, so a collection [A, B] is not equal to [B, A].
        /// </summary>
        public Boolean Equals(PrintQueueCollection pqc)
        {
            if (pqc == null)
            {
                return false;
            }
            if (this.Count != pqc.Count)
            {
                return false;
            }

            for (Int32 i = 0; i < this.Count; i++)
            {
                if (!this[i].Equals(pqc[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
