namespace SellOutApp.Core.Model
{
    /// <summary>
    /// Where a stored sell-out stands. Everything but Sent is listed as pending.
    /// </summary>
    public enum SyncStatus
    {
        /// <summary>Ready to send.</summary>
        Pending,
        /// <summary>Waits for the card or serial check before it may be sent.</summary>
        PendingValidation,
        /// <summary>The check found a difference the user has to confirm.</summary>
        PendingConfirmation,
        Syncing,
        Sent,
        ErrorNotAuthorized,
        ErrorNotResolvable,
        ErrorConflict,
        ErrorGeneric
    }
}
