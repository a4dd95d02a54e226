namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    /// <summary>
    /// Arguments needed to be passed for listen.
    /// </summary>
    public class SnmpListenArgs
    {
        #region Fields

        /// <summary>
        /// Instance of cancel id.
        /// </summary>
        private string listenID;

        /// <summary>
        /// Instance of port.
        /// </summary>
        private int port;
        #endregion

        /// <summary>
        /// Initializes a new instance of the SnmpListenArgs class.
        /// </summary>
        /// <param name="listenID">Unique Cancel ID</param>
        /// <param name="port">port for snmp request</param>
        public SnmpListenArgs(string listenID, int port)
        {
            // No validation is done: a null ID or an out-of-range port is kept unchanged.
            this.listenID = listenID;
            this.port = port;
        }

        #region Properties

        /// <summary>
        /// Gets or sets unique Cancel ID.
        /// </summary>
        public string ListenID
        {
            get
            {
                return listenID;
            }

            set
            {
                listenID = value;
            }
        }

        /// <summary>
        /// Gets or sets port for SNMP request.
        /// </summary>
        public int Port
        {
            get
            {
                return port;
            }

            set
            {
                port = value;
            }
        }
        #endregion
    }
}
