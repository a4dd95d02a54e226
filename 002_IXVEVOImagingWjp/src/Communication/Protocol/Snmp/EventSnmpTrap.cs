namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    /// <summary>
    /// A class that is used for all snmp trap events.
    /// </summary>
    public abstract class EventBaseSnmpTrap : IXVEVO.Imaging.Wjp.Sdk.Core.Framework.Event
    {
        /// <summary>
        /// Stores the variables of the trap.
        /// </summary>
        private SnmpResults variables;

        /// <summary>
        /// Stores the address of the trap source.
        /// </summary>
        private AbstractAddress address;

        /// <summary>
        /// Stores the port of the trap source.
        /// </summary>
        private int port;

        /// <summary>
        /// Prevents a default instance of the <see cref="EventBaseSnmpTrap"/> class from being created.
        /// </summary>
        private EventBaseSnmpTrap()
            : base()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="EventBaseSnmpTrap"/>.
        /// </summary>
        /// <param name="address">The source of the trap.</param>
        /// <param name="port">The port the request was received on.</param>
        public EventBaseSnmpTrap(AbstractAddress address, int port)
        {
            // The variable collection always starts empty and has no setter; callers fill it
            // through the Variables getter.
            this.variables = new SnmpResults();
            this.address = address;
            this.port = port;
        }

        /// <summary>
        /// Gets the oid, value pairs for the event.
        /// </summary>
        public SnmpResults Variables
        {
            get
            {
                return this.variables;
            }
        }

        /// <summary>
        /// Gets or sets the sender of the trap.
        /// </summary>
        public AbstractAddress Address
        {
            get
            {
                return this.address;
            }

            set
            {
                this.address = value;
            }
        }

        /// <summary>
        /// Gets or sets the port used to receive the trap.
        /// </summary>
        public int Port
        {
            get
            {
                return this.port;
            }

            set
            {
                this.port = value;
            }
        }
    }

    /// <summary>
    /// A class that is used to represent an Snmp V1 Trap.
    /// </summary>
    public class EventSnmpV1Trap : EventBaseSnmpTrap
    {
        /// <summary>
        /// Stores the enterprise oid for the trap.
        /// </summary>
        private string enterprise;

        /// <summary>
        /// Stores the generic trap code for the trap.
        /// </summary>
        private SnmpGenericTrapType genericTrap;

        /// <summary>
        /// Stores the specific trap code for the trap.
        /// </summary>
        private int specificTrap;

        /// <summary>
        /// Stores the time of the trap.
        /// </summary>
        private long timestamp;

        /// <summary>
        /// Creates a new instance of <see cref="EventSnmpV1Trap"/>.
        /// </summary>
        /// <param name="address">The source of the trap.</param>
        /// <param name="port">The port the request was received on.</param>
        public EventSnmpV1Trap(AbstractAddress address, int port)
            : base(address, port)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="EventSnmpV1Trap"/>.
        /// </summary>
        /// <param name="address">The source of the trap.</param>
        /// <param name="port">The port the request was received on.</param>
        /// <param name="enterprise">The enterprise oid of the trap.</param>
        /// <param name="generic">The generic trap code.</param>
        /// <param name="specific">The specific trap code.</param>
        /// <param name="time">The time of the trap.</param>
        public EventSnmpV1Trap(AbstractAddress address, int port, string enterprise, SnmpGenericTrapType generic, int specific, long time)
            : base(address, port)
        {
            this.enterprise = enterprise;
            this.genericTrap = generic;
            this.specificTrap = specific;
            this.timestamp = time;
        }

        /// <summary>
        /// Gets or sets the enterprise oid this trap is for.
        /// </summary>
        public string EnterpriseOid
        {
            get
            {
                return this.enterprise;
            }

            set
            {
                this.enterprise = value;
            }
        }

        /// <summary>
        /// Gets or sets the generic trap code for this trap.
        /// </summary>
        public SnmpGenericTrapType GenericTrap
        {
            get
            {
                return this.genericTrap;
            }

            set
            {
                this.genericTrap = value;
            }
        }

        /// <summary>
        /// Gets or sets the specific trap code for this trap.
        /// </summary>
        public int SpecificTrap
        {
            get
            {
                return this.specificTrap;
            }

            set
            {
                this.specificTrap = value;
            }
        }

        /// <summary>
        /// Gets or sets the time of this trap.
        /// </summary>
        public long TimeStamp
        {
            get
            {
                return this.timestamp;
            }

            set
            {
                this.timestamp = value;
            }
        }
    }

    /// <summary>
    /// A class that is used to represent an Snmp V3 Trap.
    /// </summary>
    public class EventSnmpV3Trap : EventBaseSnmpTrap
    {
        /// <summary>
        /// Stores the error index.
        /// </summary>
        private int errorIndex;

        /// <summary>
        /// Stores the request id.
        /// </summary>
        private int requestID;

        /// <summary>
        /// Stores the error status.
        /// </summary>
        private SnmpErrorType errorStatus;

        /// <summary>
        /// Creates a new instance of <see cref="EventSnmpV3Trap"/>.
        /// </summary>
        /// <param name="address">The source of the trap.</param>
        /// <param name="port">The port the trap was received on.</param>
        /// <param name="errorIndex">The index of the error that occurred in indexing the Variable Bindings</param>
        /// <param name="error">The error code.  0 if no error.</param>
        /// <param name="requestID">The request id.</param>
        public EventSnmpV3Trap(AbstractAddress address, int port, int errorIndex, SnmpErrorType error, int requestID)
            : base(address, port)
        {
            this.errorIndex = errorIndex;
            this.errorStatus = error;
            this.requestID = requestID;
        }

        /// <summary>
        /// Gets or sets the error index this trap is for.
        /// </summary>
        public int ErrorIndex
        {
            get
            {
                return this.errorIndex;
            }

            set
            {
                this.errorIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the error status.
        /// </summary>
        public SnmpErrorType ErrorStatus
        {
            get
            {
                return this.errorStatus;
            }

            set
            {
                this.errorStatus = value;
            }
        }

        /// <summary>
        /// Gets or sets the request id.
        /// </summary>
        public int RequestID
        {
            get
            {
                return this.requestID;
            }

            set
            {
                this.requestID = value;
            }
        }
    }
}
