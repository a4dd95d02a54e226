/*
 * Base for the adapter variables: it holds the settable ObjectIdentifier and leaves the
 * SnmpOidType tag and typed Value storage to each subclass.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public abstract class NtwSnmpVariable : ISnmpVariable
    {
        protected NtwSnmpVariable()
        {
        }
        public string ObjectIdentifier
        {
            get;
            set;
        }
        public abstract SnmpOidType SnmpOidType
        {
            get;
        }
        public abstract object Value
        {
            get;
            set;
        }
    }
}
