namespace MelteRo.Binding
{
    /// <summary>
    /// The result of binding a package item: the package (and document) to create.
    /// </summary>
    public class EapBindingPackage
    {
        public EapBindingPackage(RequestOperationType requestOperation)
        {
            RequestOperation = requestOperation;
            BindStatus = ItemBindStatusType.ItemUnbound;
        }

        public RequestOperationType RequestOperation { get; set; }

        public ItemBindStatusType BindStatus { get; set; }

        public string PackageId { get; set; }

        public string DocumentId { get; set; }

        public bool HasDocumentId
        {
            get { return !string.IsNullOrEmpty(DocumentId); }
        }
    }
}
