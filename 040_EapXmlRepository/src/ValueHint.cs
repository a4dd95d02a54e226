namespace EapXmlRepository
{
    /// <summary>
    /// A placeholder of a package document: its name, its type (for example StringType, StringListType,
    /// ItemReference, XFormReference) and the value that replaces it (a string or a list of strings).
    /// </summary>
    public class ValueHint
    {
        public ValueHint(string hintName, string hintType)
        {
            HintName = hintName;
            HintType = hintType;
        }

        public string HintName { get; private set; }

        public string HintType { get; private set; }

        public object HintValue { get; set; }
    }
}
