namespace IXVEVO.Ralvidor.Common.Utility {
    /// <summary>
    /// This class employs C# extensions in order to extend the == operator.
    /// </summary>
    public static class EqualityOperator {
        /// <summary>
        /// This method compares two objects of type T to determine if they are equal to being with.
        /// </summary>
        /// <param name="obj1">the first object to compare</param>
        /// <param name="obj2">the second object to compare</param>
        /// <returns>true if obj1 equals obj2</returns>
        public static bool Equal<T>(T obj1, T obj2) {
            // The same reference, or both null, gives true before any Equals call.
            if (ReferenceEquals(obj1, obj2)) {
                return true;
            }
            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null)) {
                return false;
            }
            // Both are non-null here, so Equals is never called on null.
            return obj1.Equals(obj2);
        }

        /// <summary>
        /// This method compares to objects of type T to determine if they are unequal.
        /// </summary>
        /// <param name="obj1">the first object to compare</param>
        /// <param name="obj2">the second object to compare</param>
        /// <returns>true if obj1 is not equal to obj2</returns>
        public static bool NotEqual<T>(T obj1, T obj2) {
            // Mirrors Equal: both null means not unequal, exactly one null means unequal, and
            // otherwise obj1.Equals decides.
            if  ( ReferenceEquals(obj1,null) &&  ReferenceEquals(obj2,null) ) return false;
            if  ( ReferenceEquals(obj1,null) ^   ReferenceEquals(obj2,null) ) return true;
            return !obj1.Equals(obj2);
        }
    }
}
