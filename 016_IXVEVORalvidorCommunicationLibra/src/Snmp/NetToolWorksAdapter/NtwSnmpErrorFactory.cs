namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal class NtwSnmpErrorFactory : ISnmpErrorFactory 
    {
        /// <summary>
        /// Builds an error from an index and status with no validation of either.
        /// </summary>
        public ISnmpError Create(int index, SnmpErrorStatus status)
        {
            return new NtwError
                                    {
                Index = index,
                Status = status
            };
        }
    }
}
