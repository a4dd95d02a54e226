/*
 * Describes one device item to act on: a name, an operation, an expected value and named
 * parameters. It defines value equality over all of these. Parameters are compared by name, not by
 * list order, so two items whose parameter lists are in a different order still compare equal.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using IXVEVO.Ralvidor.Common.Utility;

    public class DeviceItem
    {
        public string Name { get; set; }

        public DeviceItemOperation Operation { get; set; } 

        public DeviceItemValue ExpectedValue { get; set; }

        /// <summary>
        /// The list is created once and exposed only as IList, so callers add to this same list and
        /// cannot replace it.
        /// </summary>
        private readonly List<DeviceItemParameter> parameters = new List<DeviceItemParameter>();

        public IList<DeviceItemParameter> Parameters { get { return this.parameters; } }

        /// <summary>
        /// Appends in the order given and allows duplicates. A duplicate name later makes Equals
        /// throw, because CompareParameters builds a dictionary keyed by name.
        /// </summary>
        public void AddParameters(IEnumerable<DeviceItemParameter> parametersToAdd)
        {
            Guard.ArgumentNotNull(parametersToAdd, "parametersToAdd");

            foreach (DeviceItemParameter parameterToAdd in parametersToAdd)
            {
                this.Parameters.Add(parameterToAdd);
            }
        }

        public override bool Equals(object obj)
        {
            DeviceItem other = obj as DeviceItem;

            return this.Equals(other);
        }

        public bool Equals(DeviceItem item)
        {
            if ((object)item == null)
            {
                return false;
            }

            if ((object)this == item)
            {
                return true;
            }

            if (this.Name != item.Name)
            {
                return false;
            }

            if (this.Operation != item.Operation)
            {
                return false;
            }

            // Uses the DeviceItemValue operator, so two expected values that are different objects
            // but hold the same Value and ValueType count as equal.
            if (this.ExpectedValue != item.ExpectedValue)
            {
                return false;
            }

            // Checking the counts first lets CompareParameters check in one direction only: same
            // count and every name of the first found in the second means the two name sets match.
            if (this.Parameters.Count() != item.Parameters.Count)
            {
                return false;
            }

            return CompareParameters(this.Parameters, item.Parameters);            
        }

        /// <summary>
        /// Matches parameters by Name and compares Value and ValueType, ignoring order. For
        /// example, [a=1, b=2] and [b=2, a=1] are equal. ToDictionary throws on a duplicate or null
        /// name.
        /// </summary>
        private static bool CompareParameters(IEnumerable<DeviceItemParameter> parameters1, IEnumerable<DeviceItemParameter> parameters2)
        {
            var dictParameters1 = parameters1.ToDictionary(item => item.Name);

            var dictParameters2 = parameters2.ToDictionary(item => item.Name);

            foreach (string key in dictParameters1.Keys)
            {
                if (dictParameters2.ContainsKey(key))
                {
                    DeviceItemParameter parameter1 = dictParameters1[key];

                    DeviceItemParameter parameter2 = dictParameters2[key];

                    if (!parameter1.Value.Equals(parameter2.Value))
                    {
                        return false;
                    }

                    if (parameter1.ValueType != parameter2.ValueType)
                    {
                        return false;
                    }

                    continue;
                }

                // A name in the first set that is missing from the second makes the items unequal.
                return false;
            }

            return true;
        }

        public static bool operator ==(DeviceItem item1, DeviceItem item2)
        {
            return EqualityOperator.Equal(item1, item2);
        }

        public static bool operator != (DeviceItem item1, DeviceItem item2)
        {
            return EqualityOperator.NotEqual(item1, item2);
        }

        /// <summary>
        /// Uses only Name and the parameter count, both of which can change. So an item's hash
        /// changes if it is edited while it sits in a hashed collection. Equal items still hash
        /// alike, because Equals requires the same name and count.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = this.Name == null ? 0 : this.Name.GetHashCode();
                return (hash * 397) ^ this.parameters.Count;
            }
        }
    }            
}
