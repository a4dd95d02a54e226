using System.Runtime.InteropServices;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.NetApi
{
    public class NetApiComponent : AbstractProtocolComponent, INetApi
    {
        #region NetApiComponent

        public NetApiComponent()
        {
            // Uses NetApiComponent's own tracer, since the new static field hides the base one.
            tracer.Info("NetApiComponent() - Constructor");
        }

        #endregion NetApiComponent


        #region INetApi Methods

        /// <summary>
        /// Enumerate the servers in the browse list.
        /// Exceptions are thrown which must be handled with some fallback mechanism.
        ///   System supplied exceptions are thrown
        ///   NetApiException if there is no other candidate to raise.
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public ServerInfo101[] NetServerEnum(ServerType serverType, string domain)
        {
            // Only COMException is wrapped as NetApiException. Every other exception from the
            // wrapper propagates unchanged.
            ServerInfo101[] servers = null;

            try
            {
                NetServerEnumWrapper enumDevices = new
                    NetServerEnumWrapper(domain, serverType);
                servers = enumDevices.GetServers();
            }
            catch (COMException ce)
            {
                throw new NetApiException("COMException in NetServerEnum()," +
                    "ErrorCode : " + ce.ErrorCode.ToString(), ce);
            }
            return servers;
        }

        #endregion

        /// <summary>
        /// Hides the base tracer so that entries from this class are logged under its own type.
        /// </summary>
        protected static new ITracer tracer = InstrumentationFactory.CreateTracer(typeof(NetApiComponent));
    }
}
