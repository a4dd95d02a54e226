#region Namespaces
using System;
using System.Collections.ObjectModel;

using NetToolWorks.Snmp;

using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
#endregion

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    /// <summary>
    /// The BaseSnmpArgs class provides a base implementation for encapsulating the parameter list of an SNMP
    /// address, port, OID(s), and timeout/retry parameters.
    /// </summary>
    /// <remarks>
    /// The purpose of having an SnmpArgs class is to encapsulate all of the arguments necessary to perform a
    /// complete SNMP request for a given device. The BaseSnmpArgs extends a
    /// Collections.ObjectModel.KeyedCollection of type <see cref="SnmpVar"/>, keyed by OID.
    /// </remarks>
    /// <seealso cref="SnmpVar"/>
    public abstract class BaseSnmpArgs : KeyedCollection<string, SnmpVar>
    {
        /// <summary>
        /// The IP address of the device to be queried.
        /// </summary>
        private AbstractAddress address;

        /// <summary>
        /// The UDP port upon which the device will be listen for SNMP
        /// commands; 161 is the standard SNMP port.
        /// </summary>
        private int port;

        /// <summary>
        /// The type of SNMP PDU to use, either Get or GetNext.
        /// </summary>
        private SnmpRequestType pduType;

        /// <summary>
        /// The timeout period for conversing with the device.
        /// </summary>
        private int timeout;

        /// <summary>
        /// The number of time to attempt the SNMP transaction against the device.
        /// </summary>
        private int retries;

        /// <summary>
        /// The argument indicating whether or not to stop on SNMP errors.
        /// </summary>
        private bool stopOnError;

        #region Constructors & Helper Methods
        /// <summary>
        /// Constructor for the default implementation of the <see cref="BaseSnmpArgs"/> class.
        /// </summary>
        public BaseSnmpArgs()
        {
            // Port, timeout and retries all start at 0 and the address at null; callers must set
            // them before a request is sent.
            this.address = null;
            this.pduType = SnmpRequestType.Get;
            this.port = 0;
            this.timeout = 0;
            this.retries = 0;
            this.stopOnError = false;
        }

        /// <summary>
        /// Utility method for adding a <see cref="SnmpVar"/> object to the BaseSnmpArgs definition.
        /// </summary>
        /// <param name="key">
        /// A OID value to be added to the SNMP request.
        /// </param>
        public void Add(String key)
        {
            // Keyed by OID, so adding an OID already in the collection throws ArgumentException
            // from KeyedCollection.
            this.Add( new SnmpVar(key) );
        }

        /// <summary>
        /// Gets or sets the target IP Address for the SNMP request.
        /// </summary>
        public AbstractAddress Address 
        { 
            set { this.address = value; }
            get { return this.address; }
        }

        /// <summary>
        /// Gets or sets the UDP port for the SNMP request.  This port number will override the port number defined
        /// on the <see cref="Address"/> property
        /// </summary>
        public int Port 
        {
            set { this.port = value; }
            get { return this.port; }
        }

        /// <summary>
        /// Gets or sets the SNMP request type, either Get or GetNext.  Defaults to Get if not set.
        /// </summary>
        public SnmpRequestType Type
        {
            set { this.pduType = value; }
            get { return this.pduType; }
        }

        /// <summary>
        /// Gets or sets the SNMP timeout value measured in milliseconds.
        /// </summary>
        public int Timeout 
        {
            set { this.timeout = value; }
            get { return this.timeout; }
        }

        /// <summary>
        /// Gets or sets the number of times to resend the SNMP query to the device, should the device be busy
        /// or have dropped the connection.  Defaults to 0, if not set.
        /// </summary>
        public int Retries 
        {
            set { this.retries = value; }
            get { return this.retries; }
        }

        /// <summary>
        /// Gets or sets the flag indicating whether or not to Stop or Continue on SNMP Error Exceptions.
        /// </summary>
        public Boolean StopOnError 
        {
            set { this.stopOnError = value; }
            get { return this.stopOnError; } 
        }

        #region Plumbing
        /// <summary>
        /// Clones the current object into a new instance of the derived type, seeded with the given item.
        /// </summary>
        public abstract BaseSnmpArgs Clone( SnmpVar item ); 
        #endregion
        #endregion

       /// <summary>
        /// Gets the index key from an <see cref="SnmpVar"/> object.
        /// </summary>
        /// <param name="item">The SnmpVar whose Oid is to be used as the key.</param>
        /// <returns>The key.</returns>
        protected override string GetKeyForItem(SnmpVar item)
        {
            // The OID is the key, so two variables with the same OID cannot coexist in one args
            // object.
            return item.Oid;
        }

        /// <summary>
        /// Copies the settings of this object into the given clone and adds a copy of the given item to it.
        /// </summary>
        /// <param name="clone">The locally created clone object from which the base class will reference.</param>
        /// <param name="item">The first SnmpVar into the Key/Item pair into which the base classes will initialize.</param>
        protected BaseSnmpArgs Clone(BaseSnmpArgs clone, SnmpVar item)
        {
            // Settings are copied field by field; the address is shared by reference, not
            // duplicated.
            clone.address = this.address;
            clone.pduType = this.pduType;
            clone.port = this.port;
            clone.retries = this.retries;
            clone.stopOnError = this.stopOnError;
            clone.timeout = this.timeout;
            // The clone gets a fresh SnmpVar built from the item's OID, type and value, so the
            // clone never holds the caller's item instance.
            clone.Add( new SnmpVar(item.Oid, item.Type, item.Value) );

            return clone;
        }

        /// <summary>
        /// Returns the SnmpVar for the given OID.
        /// </summary>
        /// <param name="key">
        /// The string id of the SnmpVar object.
        /// </param>
        /// <returns>
        /// The SnmpVar object at the given string id.
        /// </returns>
        public new SnmpVar this[string key]
        {
            // The key is passed through SnmpVar, so lookup uses the same OID form the collection
            // stored under GetKeyForItem. A missing OID throws KeyNotFoundException.
            get { return base[new SnmpVar(key).Oid]; }
        }
    }
}
