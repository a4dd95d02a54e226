namespace MelteRo.Binding
{
    /// <summary>
    /// The result of binding a configuration item to a device for one operation: the status, the transform
    /// to run, the device identity it bound on and the item's behaviour.
    /// </summary>
    public class DatBindResult
    {
        public DatBindResult(RequestOperationType requestOperation)
            : this(requestOperation, null)
        {
        }

        public DatBindResult(RequestOperationType requestOperation, BindCriteria criteria)
        {
            RequestOperation = requestOperation;
            Criteria = criteria;
            BindStatus = ItemBindStatusType.ItemUnbound;
            BoundIdentity = string.Empty;
        }

        public RequestOperationType RequestOperation { get; private set; }

        public BindCriteria Criteria { get; private set; }

        public ItemBindStatusType BindStatus { get; set; }

        /// <summary>
        /// Gets whether binding reached a result for the device: the item is bound, or the device excludes it.
        /// </summary>
        public bool IsBound
        {
            get
            {
                return BindStatus == ItemBindStatusType.ItemBindSucceeded
                       || BindStatus == ItemBindStatusType.ItemBindSucceededItemExcludedOnDevice;
            }
        }

        public string XFormId { get; set; }

        public string BoundIdentity { get; set; }

        public bool ChangeCausesReboot { get; set; }

        public bool CausesSnmpV1V2ReadAccessChange { get; set; }

        public bool IsManagedByDss { get; set; }

        public ValueTypeType ResponseType { get; set; }

        public ValueContentsType ResponseContents { get; set; }

        /// <summary>
        /// Determines whether this failed binding tells more than a binding with the other status: an unknown item
        /// tells more than no binding, an item not supported on the device more than that, and a missing transform
        /// for the operation the most.
        /// </summary>
        public bool IsMoreSpecificError(ItemBindStatusType otherStatus)
        {
            return !IsBound && Rank(BindStatus) > Rank(otherStatus);
        }

        private static int Rank(ItemBindStatusType status)
        {
            switch (status)
            {
                case ItemBindStatusType.ItemBindFailedItemUnknown:
                    return 1;
                case ItemBindStatusType.ItemBindFailedNotSupportedOnDevice:
                    return 2;
                case ItemBindStatusType.ItemBindFailedXformTypeNotSupported:
                    return 3;
                case ItemBindStatusType.ItemBindSucceeded:
                case ItemBindStatusType.ItemBindSucceededItemExcludedOnDevice:
                    return 4;
                default:
                    return 0;
            }
        }
    }
}
