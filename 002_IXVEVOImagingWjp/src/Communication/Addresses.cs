/*
 * Models a device's network location as an IP address paired with a JetDirectPort value.
 * AbstractAddress holds only the port value. AbstractIPAddress adds the IP address, converts to a
 * string or an IPAddress, builds an IPEndPoint for a given port, and compares instances by both
 * the port value and the address. Concrete subclasses decide which address family they accept.
 */
using System;
using System.Net.Sockets;
using System.Net;

namespace IXVEVO.Imaging.Wjp.Communication
{
    public abstract class AbstractAddress
    {
        public AbstractAddress()
        {
            jdExPortNumber = JetDirectPort.NO_PORT;
        }

        public AbstractAddress(JetDirectPort port)
        {
            this.jdExPortNumber = port;
        }

        public AbstractAddress(int jetDirectExPortNumber)
        {
            // Enum.ToObject does not check that the number is a defined JetDirectPort member, so
            // any int is stored as given.
            this.jdExPortNumber = (JetDirectPort)Enum.ToObject(typeof(JetDirectPort), jetDirectExPortNumber);
        }

        public JetDirectPort JDExPortNumber
        {
            get { return this.jdExPortNumber; }
            set { this.jdExPortNumber = value; }
        }

        private JetDirectPort jdExPortNumber;
    }

    public abstract class AbstractIPAddress : AbstractAddress, IEquatable<AbstractIPAddress>
    {
        public AbstractIPAddress()
        {
            // With no address given, the field holds IPAddress.None rather than null.
            this.ipAddress = IPAddress.None;
        }

        public AbstractIPAddress(IPAddress address)
            : this(address, JetDirectPort.NO_PORT)
        {
        }

        public AbstractIPAddress(IPAddress ipAddress, JetDirectPort jetDirectPort)
            : base(jetDirectPort)
        {
            this.ipAddress = ipAddress;
        }      

        public IPEndPoint GetEndpoint(int port)
        {
            IPEndPoint newEndPoint;
            try
            {
                // Only FormatException is turned into a null result; any other exception from the
                // IPEndPoint constructor reaches the caller.
                newEndPoint = new IPEndPoint(this.ipAddress, port);
            }
            catch (FormatException)
            {
                return null;
            }
            return newEndPoint;
        }

        public static implicit operator string(AbstractIPAddress address)
        {
            return address.ipAddress.ToString();
        }

        public static explicit operator IPAddress(AbstractIPAddress address)
        {
            return address.ipAddress;
        }

        #region IEquatable<AbstractIPAddress> Members

        public bool Equals(AbstractIPAddress other)
        {
            if (other == null)
                return false;

            if (other.JDExPortNumber != this.JDExPortNumber)
                return false;

            // The same IP address with a different JetDirectPort value compares unequal, because
            // the port check above returns first.
            return other.ipAddress.Equals(this.ipAddress);
        }

        #endregion

        private IPAddress ipAddress;
    }
}
