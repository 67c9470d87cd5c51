namespace StaffApp
{
    /// <summary>
    /// What a time booking button of the board does when tapped.
    /// </summary>
    public delegate void TimeBookingButtonAction();
}
