namespace Facebook.Unity
{
    public enum ShareDialogMode
    {
        /// <summary>
        /// AUTOMATIC leaves the choice of dialog to the SDK.
        /// </summary>
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED
    }
}
