namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Asset Info Protocol Native C# version
    /// </summary>
    public interface IAssetInfo
    {
        /// <summary>
        /// Attributes are string key/value pairs; elements are TrackedInfo entries under a key.
        /// </summary>
        string getAttribute(string key);
        void setAttribute(string key, string value);
        TrackedInfo getElement(string key);
        void setElement(string key, object value);
        string Value { get; set; }
    }
}
