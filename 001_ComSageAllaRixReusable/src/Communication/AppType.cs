namespace Com.Sage.AllaRix.Reusable.Communication
{
    /// <summary>
    /// The AppType representing EmployeeApp and ManagerApp
    /// </summary>
    public enum AppType
    {
        /// <summary>
        /// Employee App.
        /// </summary>
        EMPLOYEE,

        /// <summary>
        /// Manager App.
        /// </summary>
        MANAGER
    }
}
