namespace Com.Sage.AllaRix.Reusable.SessionManagement
{
    /// <summary>
    /// SessionEvent Delegate to Handle appwide events.
    /// </summary>
    public delegate void SessionEvent();
}
