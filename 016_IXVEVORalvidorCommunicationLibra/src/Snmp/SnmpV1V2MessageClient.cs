using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter;
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Exposes the factories for building errors, messages and variables, each created on first use
    /// unless set internally, for example by tests.
    /// </summary>
    public class SnmpV1V2MessageClient
    {
        public ISnmpErrorFactory ErrorFactory
        {
            get
            {
                // The lazy creation is not synchronized, so concurrent first reads may create
                // separate instances.
                if (errorFactory == null)
                {
                    errorFactory = new NtwSnmpErrorFactory();
                }

                return errorFactory;
            }
            internal set { errorFactory = value;  }
        }

        public IV1V2CMessageFactory MessageFactory
        {
            get
            {
                if (messageFactory == null)
                {
                    messageFactory = new NtwV1V2CMessageFactory();
                }

                return messageFactory;
            }
            internal set
            {
                messageFactory = value;
            }
        }

        public ISnmpVariableFactory VariableFactory
        {
            get
            {
                if (variableFactory == null)
                {
                    variableFactory = new NtwSnmpVariableFactory();
                }

                return variableFactory;
            }
            internal set { variableFactory = value; }
        }

        private ISnmpErrorFactory errorFactory;
        private IV1V2CMessageFactory messageFactory;
        private ISnmpVariableFactory variableFactory;
    }
}
