namespace McoTranslation
{
    /// <summary>
    /// Names of the MCOs that custom processors look up in requests and responses.
    /// </summary>
    public static class McoName
    {
        public const string ImpressionsCountsByMediaSize = "ImpressionsCountsByMediaSize";

        public const string McmImpressionsCountsByMediaSize = "McmImpressionsCountsByMediaSize";

        public const string ScannerSubunitCountsByMediaSize = "ScannerSubunitCountsByMediaSize";

        public const string SheetCountsByMediaSize = "SheetCountsByMediaSize";

        public const string SheetCountsByMediaType = "SheetCountsByMediaType";
    }
}
