/*
 * Abstract serializable identifier made of an ordered list of GUIDs. It can be built from a string
 * of the form "TypeName,guid;guid", which is also what ToString produces. Instances compare by
 * runtime type and the exact GUID sequence. The == and != operators settle null cases and then
 * defer to the virtual Equals, and Equals(object) routes through ==, so all three agree.
 */
using System.Collections.Generic;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework 
{ 
    #region Class : MuiID                       
    [System.Serializable]
    public abstract class MuiID
    {
        /// <summary>
        /// Order matters, because equality compares entries position by position.
        /// </summary>
        private List<System.Guid> itsGuids = new List<System.Guid>(); 

        #region ctors
        protected MuiID() { }

        /// <summary>
        ///	Constructor.
        /// </summary>
        protected MuiID(string guids)
        {
            // Null or empty text leaves the list empty.
            if (string.IsNullOrEmpty(guids))
                return;

            // Remove the assembly qualified name (and the comma)
            int assemQMarkerIndex = guids.IndexOf(',');
            // Drops everything up to and including the first comma, so "Ns.Type,a;b" becomes
            // "a;b"; a comma at index 0 is not stripped.
            if (assemQMarkerIndex > 0) guids = guids.Substring(assemQMarkerIndex + 1);

            // Create a guid from each string delimited by ';'
            string[] desc = guids.Split(new string[] {";"}, System.StringSplitOptions.RemoveEmptyEntries );
                
            // Each piece goes to the Guid constructor, which throws FormatException for invalid
            // text; empty pieces were already removed by the split.
            foreach( string guidString in desc )
                itsGuids.Add(new System.Guid(guidString));
        }
        #endregion ctors

        /// <summary>
        /// Property to get managed uint ids.
        /// </summary>
        public virtual System.Guid[] ManagedUnitIDArray 
        { 
            // ToArray hands out a copy, so changing the returned array does not change this
            // identifier.
            get { return itsGuids.ToArray(); }

            set 
            {
                // A null assignment is ignored and the current list is kept.
                if (value != null)
                {
                    itsGuids = new List<System.Guid>(value);
                }
            }
        }
		
        #region Equals
        public override bool Equals(object obj) 
        {
            MuiID m = obj as MuiID;
            // A non-MuiID argument casts to null, and == then returns false because this instance
            // is not null.
            return (this == m);
        }

        public virtual bool Equals(MuiID m)
        {
            // Easy base cases
            if (object.ReferenceEquals(this, m))
                return true;

            if (object.ReferenceEquals(m, null))
                return false;

            // Two different subclasses holding identical GUIDs are still unequal.
            if (this.GetType() != m.GetType())
                return false;

            System.Guid[] guids1 = this.ManagedUnitIDArray;
            System.Guid[] guids2  = (m).ManagedUnitIDArray;

            // For example, {a,b} and {b,a} have equal length but differ at index 0, so they are
            // unequal.
            if (guids1.Length != guids2.Length)
                return false;

            for (int i = 0; i < guids1.Length; i++)
            {
                if (guids1[i] != guids2[i])
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// Operator == to check for value equality (as opposed to ref equality)
        /// </summary>
        public static bool operator == (MuiID m1, MuiID m2)
        {
            if (object.ReferenceEquals(m1, m2))
                return true;

            if (object.ReferenceEquals(m1, null) ||
                object.ReferenceEquals(m2, null))
                return false;

            return m1.Equals(m2);
        }

        /// <summary>
        /// Operator != to check for value inequality
        /// </summary>
        public static bool operator != (MuiID m1, MuiID m2)
        {
            if (object.ReferenceEquals(m1, m2))
                return false;

            if (object.ReferenceEquals(m1, null) ||
                object.ReferenceEquals(m2, null))
                return true;

            return ! m1.Equals(m2);
        }

        public override int GetHashCode() 
        {
            int result = 1;

            // Only the first GUID feeds the hash, which equal instances always share; an empty
            // list hashes to 1.
            if (ManagedUnitIDArray.Length > 0)
                result = ManagedUnitIDArray[0].GetHashCode();

            return result;
        }
        #endregion Equals

        public override string ToString()
        {
            // The output matches the format the string constructor reads back, since that
            // constructor strips the text before the first comma.
            return 
                string.Format("{0},{1}",
                    this.TypeName,
                    this.ManagedUnitIdentifiersString);
        }

        public string TypeName
        {
            get { return this.GetType().FullName; }
        }

        public string ManagedUnitIdentifiersString
        {
            get
            {
                int count = 0;

                string guidStr = string.Empty;
                System.Guid[] guids = this.ManagedUnitIDArray;
                // The one- and two-element branches give the same result as the loop: the
                // non-empty GUIDs joined by ';', with Guid.Empty entries omitted.
                if (1 == guids.Length)
                {
                    if (System.Guid.Empty != guids[0])
                        guidStr = guids[0].ToString();
                }
                else if (2 == guids.Length)
                {
                    if (System.Guid.Empty != guids[0])
                    {
                        if (System.Guid.Empty != guids[1])
                        {
                            guidStr = guids[0].ToString() + ";" + guids[1].ToString();
                        }
                        else
                        {
                            guidStr = guids[0].ToString();
                        }
                    }
                    else
                    {
                        if (System.Guid.Empty != guids[1])
                        {
                            guidStr = guids[1].ToString();
                        }
                    }
                }
                else
                {
                    foreach( System.Guid g in guids )
                    {
                        if( System.Guid.Empty != g )
                        {
                            // count++ > 0 writes the separator before every GUID after the first
                            // one written. For example, {a, Empty, b} yields "a;b", and parsing
                            // that text gives two GUIDs, not three.
                            if (count++ > 0)
                                guidStr += ";";

                            guidStr += g.ToString();
                        }
                    }
                }
                return guidStr;
            }
        }
    }
    #endregion Class : MuiID
}
