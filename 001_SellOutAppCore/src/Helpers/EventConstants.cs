/*
 * Holds the analytics event names as string constants, covering scans and their timing or cancel,
 * manual entry, uploads, edits of watch data and failed watch image requests.
 */
namespace SellOutApp.Core.Helpers
{
    /// <summary>
    /// Names of the analytics events and their properties.
    /// </summary>
    public static class EventConstants
    {
        public const string ScanSuccessEvent = "ScanSuccess";
        public const string ScanTimeEvent = "ScanTime";
        public const string ScanCancelEvent = "ScanCancel";
        public const string EnterManuallyEvent = "EnterManually";
        public const string UploadSuccessEvent = "UploadSuccess";
        /// <summary>
        /// One modification event for each watch field: reference, number and card id.
        /// </summary>
        public const string WatchReferenceModificationEvent = "WatchReferenceModification";
        public const string WatchNumberModificationEvent = "WatchNumberModification";
        public const string WatchCardIdModificationEvent = "WatchCardIdModification";
        public const string WatchImageRequestFailedEvent = "WatchImageRequestFailed";
    }
}
