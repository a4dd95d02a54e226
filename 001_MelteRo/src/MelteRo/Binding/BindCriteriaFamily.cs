namespace MelteRo.Binding
{
    /// <summary>
    /// Family-based binding criteria, identified only by the family name it was built with.
    /// </summary>
    public class BindCriteriaFamily : BindCriteria
    {
        public BindCriteriaFamily(string familyName) 
        {
            FamilyName = familyName;
        }

        public string FamilyName { get; }

        
        /// <summary>
        /// Determines if this criteria matches more specifically than the input criteria
        /// </summary>
        /// <param name="compCriteria">criteria being compared with.</param>
        /// <returns>true if this criteria is more specific than the compared criteria.</returns>
        public override bool IsMoreSpecific(BindCriteria compCriteria)
        {
            // A family criteria never outranks another criteria, so any attribute criteria it is
            // compared with wins or ties.
            return false;
        }
    }
}
