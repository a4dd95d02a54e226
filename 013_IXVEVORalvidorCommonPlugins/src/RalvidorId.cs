namespace IXVEVO.Ralvidor.Common.Plugins
{
    using System;
    using System.Globalization;

    /// <summary>
    /// ralvidor id(int)
    /// </summary>
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("{Value}")]
    public abstract class RalvidorId
    {
        #region Fields

        private int id;
        #endregion

        #region Constructors

        protected RalvidorId()
        {
        }

        protected RalvidorId(int id)
        {
            this.id = id;
        }
        #endregion

        /// <summary>
        /// The setter allows change, so an id changes its hash code if its value is changed while
        /// it is a dictionary key or set member.
        /// </summary>
        public int Value
        {
            get
            {
                return this.id;
            }
            
            set
            {
                this.id = value;
            }
        }
            
        /// <summary>
        /// Uses the invariant culture so the text is the same on every machine; 1234567 gives
        /// "1234567" with no group separators.
        /// </summary>
        public override string ToString()
        {
            return this.id.ToString(CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            RalvidorId other = obj as RalvidorId;

            return this.Equals(other);
        }

        public bool Equals(RalvidorId ralvidorId)
        {
            if (ralvidorId == null)
            {
                return false;
            }

            if (this == ralvidorId)
            {
                return true;
            }

            if (this.id != ralvidorId.id)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Based only on the value, so equal ids hash alike.
        /// </summary>
        public override int GetHashCode()
        {            
            return this.id.GetHashCode();
        }

        /// <summary>
        /// Shared by the derived == operators. Two nulls are equal, exactly one null is unequal,
        /// and otherwise the values are compared.
        /// </summary>
        protected static bool OperatorEqual(RalvidorId id1, RalvidorId id2)
        {
            if (id1 == id2)
            {
                return true;
            }

            if (id1 == null || id2 == null)
            {
                return false;
            }

            return id1.Equals(id2);
        }

        /// <summary>
        /// Mirrors OperatorEqual: two nulls are not unequal, exactly one null is unequal, and
        /// otherwise the values are compared.
        /// </summary>
        protected static bool OperatorNotEqual(RalvidorId id1, RalvidorId id2)
        {
            if (id1 == null && id2 == null)
            {
                return false;
            }

            if (id1 == null ^ id2 == null)
            {
                return true;
            }

            return !id1.Equals(id2);
        }
    }
}
