using System;

/// <summary>
/// Enum for StoreHooks
/// eHelpButtonDialog = How to get chips clicked on
/// ePostPurchaseDialog = After recieving a purchase from the store popup
/// eNone = Unset value
/// </summary>
public enum StoreHookKey
{
    /// <summary>
    /// Values are fixed explicitly, so existing numbers must stay put if they are stored or sent.
    /// </summary>
    eHelpButtonDialog = 0,
    ePostPurchaseDialog = 1,
    eNone = 2
}
