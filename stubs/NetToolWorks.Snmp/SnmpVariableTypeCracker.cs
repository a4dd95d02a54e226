// Stand-in for NetToolWorks.Snmp: gives a variable as its derived class.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Casts a variable to its concrete variable class.
    /// </summary>
    public static class SnmpVariableTypeCracker
    {
        public static T GetDerivedInstance<T>(SnmpVariable variable) where T : SnmpVariable
        {
            var derived = variable as T;
            if (derived == null)
            {
                throw new SnmpException(string.Format("Variable {0} of type {1} is not a {2}.", variable?.ObjectIdentifier, variable?.Type, typeof(T).Name));
            }

            return derived;
        }
    }
}
