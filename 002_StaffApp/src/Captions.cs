namespace StaffApp
{
    /// <summary>
    /// Text ids of message captions and texts, for Language.GetTextById and messages.
    /// </summary>
    public enum Captions
    {
        Ok = 24,
        Error = 25,
        ConnectionError = 31,
        CurrentlyNoConnectionToServerPleaseTryAgainLater = 32
    }
}
